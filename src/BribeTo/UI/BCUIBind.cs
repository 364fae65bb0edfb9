/*
 * Points BCUIPage's synchronous UI loader at Resources.Load once; the static isBind flag turns any
 * later Bind call into a no-op.
 */
using UnityEngine;

namespace BribeTo.UI
{
    public class BCUIBind : MonoBehaviour
    {
        private static bool isBind;
        public static void Bind()
        {
            if (isBind) return;
            isBind = true;
            BCUIPage.delegateSyncLoadUI = Resources.Load;
        }
    }
}
