using UnityEngine;
using BribeTo.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Scene entry point. TopView is shown before StartView, and StartView calls GameUtil.ShowTop
/// during its load.
/// </summary>
public class ViewRoot : MonoBehaviour
{
    private void Start()
    {
        BCUIPage.ShowPage<TopViewLogic>();
        BCUIPage.ShowPage<StartViewLogic>();
    }

    // Update is called once per frame
    private void Update()
    {

    }
}
