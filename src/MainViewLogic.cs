/*
 * Main hub page: Awake finds six buttons under node_Main and binds each one to a handler. Each
 * handler plays the click sound first. It then either opens another page through ShowPage or shows
 * a message. Explore, black market and material shop share the same GameUtil.CheckUnlock(50) gate.
 * Factory and power open with no check, and business only ever shows a message.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class MainViewLogic : BCUIPage
{
    private Transform node_Main;
    private Button btn_Explore;
    private Button btn_Business;
    private Button btn_Factory;
    private Button btn_Power;
    private Button btn_BlackMarket;
    private Button btn_MaterialShop;
    /// <summary>
    /// uiPath names the prefab this page is built from, and every child name looked up in Awake has
    /// to exist in it.
    /// </summary>
    public MainViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/MainView";
    }

    public override void Awake(GameObject go)
    {
        // All six buttons are found under node_Main. If a child is renamed or moved,
        // Transform.Find returns null and the chained GetComponent call throws.
        node_Main = transform.Find("node_Main");
        btn_Explore = node_Main.Find("btn_Explore").GetComponent<Button>();
        btn_Business = node_Main.Find("btn_Business").GetComponent<Button>();
        btn_Factory = node_Main.Find("btn_Factory").GetComponent<Button>();
        btn_Power = node_Main.Find("btn_Power").GetComponent<Button>();
        btn_BlackMarket = node_Main.Find("btn_BlackMarket").GetComponent<Button>();
        btn_MaterialShop = node_Main.Find("btn_MaterialShop").GetComponent<Button>();

        btn_Explore.onClick.AddListener(onExploreClick);
        btn_Business.onClick.AddListener(onBusinessClick);
        btn_Factory.onClick.AddListener(onFactoryClick);
        btn_Power.onClick.AddListener(onPowerClick);
        btn_BlackMarket.onClick.AddListener(onBlackMarketClick);
        btn_MaterialShop.onClick.AddListener(onMaterialShopClick);
    }

    private void onExploreClick()
    {
        // The click sound plays before the unlock check, so a locked button still gives audio
        // feedback along with its message.
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // This threshold of 50 and its message are repeated in the black market and material shop
        // handlers, so changing the gate means editing all three.
        if (!GameUtil.CheckUnlock(50)) {
            GameUtil.ShowMessage("需通关电站第50关");
            return;
        }
        ShowPage<ExploreViewLogic>();
    }

    private void onBusinessClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Business has no page to open, so the handler stops after the message.
        GameUtil.ShowMessage("暂未开放");
    }

    private void onFactoryClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ShowPage<FactoryViewLogic>();
    }

    private void onPowerClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ShowPage<PowerSelectViewLogic>();
    }

    private void onBlackMarketClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if (!GameUtil.CheckUnlock(50)) {
            GameUtil.ShowMessage("需通关电站第50关");
            return;
        }
        ShowPage<BlackMarketViewLogic>();
    }

    private void onMaterialShopClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if (!GameUtil.CheckUnlock(50)) {
            GameUtil.ShowMessage("需通关电站第50关");
            return;
        }
        ShowPage<MaterialShopViewLogic>();
    }
}
