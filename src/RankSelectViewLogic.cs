/*
 * Rank category page. The gear button opens RankViewLogic, and factory and role show the same
 * message without opening a page.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class RankSelectViewLogic : BCUIPage
{
    private Button btn_Gear;
    private Button btn_Factory;
    private Button btn_Role;
    public RankSelectViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/RankSelectView";
    }

    public override void Awake(GameObject go)
    {
        // All three buttons are found directly under the page root.
        btn_Gear = transform.Find("btn_Gear").GetComponent<Button>();
        btn_Factory = transform.Find("btn_Factory").GetComponent<Button>();
        btn_Role = transform.Find("btn_Role").GetComponent<Button>();
        btn_Gear.onClick.AddListener(onGearClick);
        btn_Factory.onClick.AddListener(onFactoryClick);
        btn_Role.onClick.AddListener(onRoleClick);
    }

    private void onGearClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ShowPage<RankViewLogic>();
    }

    private void onFactoryClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Factory and role share this message text, so changing it means editing both handlers.
        GameUtil.ShowMessage("即将开启，敬请期待！");
    }

    private void onRoleClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        GameUtil.ShowMessage("即将开启，敬请期待！");
    }
}
