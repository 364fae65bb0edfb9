/*
 * Shows the character's six body parts with their levels, and totals of health and attack computed
 * from upgrade data. Each part's button opens UpgradeViewLogic for that part. An UpdateRole
 * notification, subscribed in Awake and removed in Close, makes onLoadPage recompute levels and
 * totals.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;
using System.Collections.Generic;

public class RoleViewLogic : BCUIPage
{
    private Transform[] comp_Bodys = new Transform[6];
    private Transform node_Role;
    private Transform node_Attr;
    private Image img_Role;
    private Text txt_Hp;
    private Text txt_Atk;
    private Button btn_More;

    private CacheRole cacheRole;
    private List<MRole> mRoles;
    private DalUpgrade dalUpgrade;
    public RoleViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/RoleView";
    }

    public override void Awake(GameObject go)
    {
        cacheRole = Singleton<CacheManager>.Instance.GetCache("CacheRole") as CacheRole;
        dalUpgrade = Singleton<DataManager>.Instance.GetDal("DalUpgrade") as DalUpgrade;

        node_Role = transform.Find("node_Role");
        for (int i = 0; i < comp_Bodys.Length; i++)
        {
            var t = node_Role.Find("comp_Body_" + (i + 1));
            // Copied so each click handler keeps its own slot index instead of the shared loop
            // variable.
            var tempIndex = i;
            t.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                onUpgradeClick(tempIndex);
            });
            comp_Bodys[i] = t;
        }
        node_Attr = transform.Find("node_Attr");
        txt_Hp = node_Attr.Find("txt_Hp").GetComponent<Text>();
        txt_Atk = node_Attr.Find("txt_Atk").GetComponent<Text>();

        btn_More = node_Role.Find("btn_More").GetComponent<Button>();
        btn_More.onClick.AddListener(onMoreClick);
        img_Role = node_Role.Find("img_Role").GetComponent<Image>();
        Singleton<NotifacitionCenter>.Instance.AddListener(EventDefine.UpdateRole, onUpdateRole);

        onLoadPage();
    }

    public override void Close()
    {
        base.Close();
        // Unsubscribing here pairs with the AddListener in Awake, so notifications do not reach a
        // closed page.
        Singleton<NotifacitionCenter>.Instance.RemoveListener(EventDefine.UpdateRole, onUpdateRole);
    }

    private void onLoadPage()
    {
        mRoles = cacheRole.GetAllBodys();
        //1. 计算角色的总等级
        int count = 0;
        int hp = 0;
        int atk = 0;
        // Loops over the cached roles but indexes the six-slot array, so the cache must not return
        // more than six parts.
        for (int i = 0; i < mRoles.Count; i++)
        {
            var comp = comp_Bodys[i];
            updateComp(comp, mRoles[i]);
            var mdata = dalUpgrade.GetDataById(mRoles[i].Id);
            // Level 1 gives the initial value, and each level above adds one increment; e.g. level
            // 3 with InitHp 100 and AddHp 20 gives 100 + 2*20 = 140.
            hp += mdata.InitHp + (mRoles[i].Level - 1) * mdata.AddHp;
            atk += mdata.InitAtk + (mRoles[i].Level - 1) * mdata.AddAtk;
            count += mRoles[i].Level;
        }

        txt_Hp.text = "生命: " + hp;
        txt_Atk.text = "攻击: " + atk;
    }

    private void onUpdateRole(object o)
    {
        onLoadPage();
    }

    private void updateComp(Transform comp, MRole mRole)
    {
        var txt_Level = comp.Find("txt_Level").GetComponent<Text>();
        txt_Level.text = "等级:" + mRole.Level;
    }

    private void onUpgradeClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // The page receives the part number counted from 1, while index is 0-based.
        BCUIPage.ShowPage<UpgradeViewLogic>(index + 1);
    }

    private void onMoreClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
    }
}
