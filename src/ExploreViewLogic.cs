/*
 * Shows nine explore entries and opens the map page for the one clicked, passing its one-based id,
 * after checking the entry's unlock rule against power-station progress from CachePower. Awake
 * resolves the data and cache objects and wires every button, so it must run before any click
 * handler. The help button shows fixed rules text and the back button closes the page.
 */
using BribeTo;
using BribeTo.UI;
using UnityEngine;
using UnityEngine.UI;

public class ExploreViewLogic : BCUIPage
{
    private Transform node_Explore;
    private Button btn_Help;
    private Button btn_Back;
    /// <summary>
    /// Fixed at nine slots; Awake fills each one from a child named comp_Explore_1 through
    /// comp_Explore_9.
    /// </summary>
    private Transform[] comp_Explores = new Transform[9];

    private DalExplore dalExplore;
    private CachePower cachePower;

    public ExploreViewLogic() : base
    (
        UIType.Normal,
        UIMode.DoNothing,
        UICollider.WithBg
    )
    {
        uiPath = "Prefabs/UIView/ExploreView";
    }

    public override void Awake(GameObject go)
    {
        dalExplore = (DalExplore)Singleton<DataManager>.Instance.GetDal("DalExplore");
        cachePower = (CachePower)Singleton<CacheManager>.Instance.GetCache("CachePower");

        node_Explore = transform.Find("node_Explore");

        for (int i = 0; i < comp_Explores.Length; i++)
        {
            var comp = node_Explore.Find("comp_Explore_" + (i + 1));
            comp_Explores[i] = comp;

            // Copy of the loop counter so each listener keeps its own slot; capturing i directly
            // would give every closure the value it has after the loop.
            int index = i;
            comp.GetComponent<Button>().onClick.AddListener(() =>
            {
                onCompClick(index);
            });
        }

        btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        btn_Back = transform.Find("btn_Back").GetComponent<Button>();

        btn_Help.onClick.AddListener(onHelpClick);
        btn_Back.onClick.AddListener(onBackClick);
    }

    private void onCompClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Slot index is zero-based while DalExplore ids start at 1, so slot 0 reads id 1.
        DataExplore dataExplore = dalExplore.GetDataById(index + 1);
        // An Unlock of "-1" means no requirement. Otherwise it is split on '_'. For "1_3", the
        // leading 1 selects the power-station rule and 3 is the stage that must report INUSE; if
        // it does not, a message is shown and the page stays closed. Other leading values fall
        // through and open the map.
        if (dataExplore.Unlock != "-1")
        {
            string[] strs = dataExplore.Unlock.Split('_');
            if (strs[0] == "1")
            {
                int unLock = int.Parse(strs[1]);
                if (cachePower.GetUnlock(unLock) != (int)POWERSTATE.INUSE)
                {
                    GameUtil.ShowMessage("需通过电站第" + unLock + "关",false);
                    return;
                }
            }
        }

        ShowPage<MapViewLogic>(index + 1);
    }

    private void onHelpClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        string str = string.Empty;
        str += "每一局都会读取拥有的齿轮数量作为你的初始部队。\r\n\r\n";
        str += "玩法介绍:\r\n";
        str += "上方蓝色为敌方势力，下方绿色为己方势力。";
        str += "派遣部队至圆圈，当数量大于敌方时，开始占领。";
        str += "每占领一个圆圈，势力数量会获得增长。";
        str += "此次增长的齿轮数量只会在本局生效。";
        str += "\r\n\r\n";
        str += "操作讲解:\r\n";
        str += "点击己方占领的圆圈，可将部队派遣至相邻的圆圈内。在次点击该圆圈则取消本次派遣。";
        str += "\r\n\r\n";
        str += "胜利条件:\r\n";
        str += "占领所有的圆圈，即可获得胜利。反之所有的圆圈被对方占领，即失败。";
        ShowPage<HelpViewLogic>(new Message(null, str));
    }

    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        Close();
    }
}
