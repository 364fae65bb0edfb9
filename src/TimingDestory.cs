/*
 * Every Timer seconds, 0.5 by default, destroys every object with a RectTransform below this one,
 * nested ones included, while keeping this object.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class TimingDestory : MonoBehaviour
{
    [FormerlySerializedAs("Timer")] public float Timer = 0.5F;
    //计时器
    float _timer = 0;

    private void Update()
    {
        _timer += Time.deltaTime;
        // Subtracting Timer afterwards keeps leftover time, but a long frame still clears only
        // once.
        if (_timer >= Timer)
        {
            //通过循环删掉多余的对象
            foreach (RectTransform tr in transform.GetComponentsInChildren<RectTransform>())
            {
                //跳过当前对象
                if (tr.gameObject == this.gameObject)
                {
                    continue;
                }
                
                Destroy(tr.gameObject);
            }

            //重置时间
            _timer -= Timer;
        }
    }
}
