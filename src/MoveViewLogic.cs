/*
 * Base page for MultiViewLogic tabs. Init runs once, on first display, and does nothing here.
 */
using UnityEngine;

public class MoveViewLogic : MonoBehaviour
{
    protected int maxCompCount;
    
    public virtual void SetMaxCompCount(int maxCompCount)
    {
        this.maxCompCount = maxCompCount;
    }

    public virtual void Init()
    {
        
    }
}
