/*
 * A page that levels one body part by spending stored materials as experience. Awake fetches the
 * material and role caches and the two data tables, finds the UI nodes and wires the buttons, then
 * onLoadPage reads the body id from the page data and shows the level, stat and experience still
 * needed. The selection is a list of material guids in selectGuids. UpdateSelect sets it from
 * outside, and the add-one and add-all buttons fill it directly, each rebuilding the cost grid.
 * onUpgradeClick turns the selection into experience, deletes those materials and hands the sum to
 * addExp, which raises the level and reloads the page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class UpgradeViewLogic : BCUIPage
{
    private Transform node_Upgrade;
    private Transform node_Cost;
    private Transform node_Grid;
    private Text txt_Body;
    private Text txt_CurLevel;
    private Text txt_NextLevel;
    private Text txt_CurAttack;
    private Text txt_NextAttack;
    private Text txt_NeedExp;
    private Text txt_AddExp;
    private Button node_Close;
    private Button btn_AddOne;
    private Button btn_AddAll;
    private Button btn_Upgrade;
    private Button btn_Close;

    private CacheRole cacheRole;
    private DalMaterial dalMaterial;
    private DalUpgrade dalUpgrade;
    private CacheMaterial cacheMaterial;
    /// <summary>
    /// Filled in Awake and again by createThreeComp. The other grid rebuilds create slots without
    /// storing them here.
    /// </summary>
    private Transform[] comp_Costs = new Transform[3];

    /// <summary>
    /// Stays -1 until onLoadPage reads it from the page data, and every later lookup is keyed by
    /// it.
    /// </summary>
    private int bodyId = -1;
    /// <summary>
    /// These guids index into cacheMaterial, and onUpgradeClick consumes and then clears them.
    /// </summary>
    private List<string> selectGuids = new List<string>();
    public UpgradeViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg) { uiPath = "Prefabs/UIView/UpgradeView"; }
    public override void Awake(GameObject go)
    {
        cacheMaterial = (CacheMaterial)Singleton<CacheManager>.Instance.GetCache("CacheMaterial");
        cacheRole = (CacheRole)Singleton<CacheManager>.Instance.GetCache("CacheRole");
        dalMaterial = (DalMaterial)Singleton<DataManager>.Instance.GetDal("DalMaterial");
        dalUpgrade = (DalUpgrade)Singleton<DataManager>.Instance.GetDal("DalUpgrade");
        selectGuids = new List<string>();

        node_Upgrade = transform.Find("node_Upgrade");
        node_Cost = node_Upgrade.Find("node_Cost");
        node_Grid = node_Cost.Find("node_Grid");
        txt_Body = node_Upgrade.Find("txt_Body").GetComponent<Text>();
        txt_CurLevel = node_Upgrade.Find("txt_CurLevel").GetComponent<Text>();
        txt_NextLevel = node_Upgrade.Find("txt_NextLevel").GetComponent<Text>();
        txt_CurAttack = node_Upgrade.Find("txt_CurAttack").GetComponent<Text>();
        txt_NextAttack = node_Upgrade.Find("txt_NextAttack").GetComponent<Text>();
        txt_NeedExp = node_Upgrade.Find("txt_NeedExp").GetComponent<Text>();
        txt_AddExp = node_Upgrade.Find("txt_AddExp").GetComponent<Text>();
        // The prefab must already hold slots named comp_Cost_1 to comp_Cost_3. The index is copied
        // into a local because a for-loop variable is shared by all lambdas, so without the copy
        // every slot would report the final value.
        for (int i = 0; i < comp_Costs.Length; i++)
        {
            Transform obj = node_Grid.Find("comp_Cost_" + (i + 1));
            int index = i;
            Button btn = obj.GetComponent<Button>();
            btn.onClick.AddListener(() => { onCostAddClick(index); });
            comp_Costs[i] = obj;
        }

        node_Close = transform.Find("node_Close").GetComponent<Button>();
        btn_AddOne = node_Upgrade.Find("btn_AddOne").GetComponent<Button>();
        btn_AddAll = node_Upgrade.Find("btn_AddAll").GetComponent<Button>();
        btn_Close = node_Upgrade.Find("btn_Close").GetComponent<Button>();
        btn_Upgrade = node_Upgrade.Find("btn_Upgrade").GetComponent<Button>();

        node_Close.onClick.AddListener(onCloseClick);
        btn_AddOne.onClick.AddListener(onAddOneClick);
        btn_AddAll.onClick.AddListener(onAddAllClick);
        btn_Upgrade.onClick.AddListener(onUpgradeClick);
        btn_Close.onClick.AddListener(onCloseClick);

        // The page data must already be set when Awake runs, because onLoadPage casts it to the
        // body id.
        onLoadPage();
    }

    private void onLoadPage()
    {
        bodyId = (int)data;
        MRole mRole = cacheRole.GetBodyData(bodyId);
        txt_Body.text = "升级部位: " + ConstDefine.BodyNames[bodyId];
        txt_CurLevel.text = "当前等级: " + mRole.Level;
        txt_NextLevel.text = "下一等级: " + (mRole.Level + 1);

        DataUpgrade dataUpgrade = dalUpgrade.GetDataById(bodyId);
        // A part whose InitAtk is 0 shows health instead of attack. The stat at level L is Init +
        // (L-1) * Add, so InitAtk 10, AddAtk 3 and level 4 show 19 now and 22 next.
        if (dataUpgrade.InitAtk == 0)
        {
            int curAtk = dataUpgrade.InitHp + (mRole.Level - 1) * dataUpgrade.AddHp;
            txt_CurAttack.text = "生命: " + curAtk;
            int nextAtk = curAtk + dataUpgrade.AddHp;
            txt_NextAttack.text = "生命: " + nextAtk;
        }
        else
        {
            int curAtk = dataUpgrade.InitAtk + (mRole.Level - 1) * dataUpgrade.AddAtk;
            txt_CurAttack.text = "攻击: " + curAtk;
            int nextAtk = curAtk + dataUpgrade.AddAtk;
            txt_NextAttack.text = "攻击: " + nextAtk;
        }

        // The requirement for the current level is InitExp + Level * AddExp, minus what is already
        // stored. With InitExp 100, AddExp 50, level 2 and Exp 120, the page shows 80.
        int needExp = dataUpgrade.InitExp + mRole.Level * dataUpgrade.AddExp - mRole.Exp;
        // When stored experience already meets the requirement, addExp(0) levels up and calls
        // onLoadPage again. This repeats until a requirement is left unmet, and the message
        // reports a gain of 0.
        if (needExp <= 0)
        {
            int gainExp = 0;
            int lvup = addExp(gainExp);
            if (lvup == 0)
                GameUtil.ShowMessage(ConstDefine.BodyNames[bodyId] + "经验增加" + gainExp);
            else GameUtil.ShowMessage("恭喜升级！" + ConstDefine.BodyNames[bodyId] + "等级+" + lvup);
        }
        else
        {
            txt_NeedExp.text = "升级需要经验: " + needExp;
            txt_AddExp.text = "请选择升级材料";
            // Only this branch blanks the slots held in comp_Costs.
            for (int i = 0; i < comp_Costs.Length; i++)
            {
                Transform obj = comp_Costs[i];
                updateComp(obj, 0);
            }
        }
    }

    /// <summary>
    /// An id of 0 means an empty slot showing the add icon. Any other id shows that material's name
    /// coloured by its quality with a count of x1, one slot per material.
    /// </summary>
    private void updateComp(Transform comp, int id)
    {
        Text txt_Name = comp.Find("txt_Name").GetComponent<Text>();
        Text txt_Count = comp.Find("txt_Count").GetComponent<Text>();
        Image img_Add = comp.Find("img_Add").GetComponent<Image>();

        if (id == 0)
        {
            txt_Name.text = "";
            txt_Count.text = "";
            img_Add.gameObject.SetActive(true);
        }
        else
        {
            img_Add.gameObject.SetActive(false);
            DataMaterial dataMaterial = dalMaterial.GetDataById(id);
            txt_Name.text = GameUtil.TextToRichText(dataMaterial.Name, dataMaterial.Quality);
            txt_Count.text = "x1";
        }
    }

    /// <summary>
    /// Every slot opens the material page with the current selection list, whichever slot was
    /// clicked.
    /// </summary>
    private void onCostAddClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ShowPage<MaterialViewLogic>(selectGuids);
    }

    /// <summary>
    /// An empty selection rebuilds the three empty slots and asks for materials again.
    /// </summary>
    public void UpdateSelect(List<string> selectGuids)
    {
        if (selectGuids.Count <= 0)
        {
            this.selectGuids = selectGuids;
            createThreeComp();
            txt_AddExp.text = "请选择升级材料";
            return;
        }

        // The caller's list object itself is kept, not a copy.
        this.selectGuids = selectGuids;
        int total = 0;
        // The child count is read once, and the loop can index children while destroying them
        // because Object.Destroy only takes effect at the end of the frame.
        int count = node_Grid.childCount;
        for (int i = 0; i < count; i++)
            UnityEngine.Object.Destroy(node_Grid.GetChild(i).gameObject);

        for (int i = 0; i < this.selectGuids.Count; i++)
        {
            MMaterial mMaterial = cacheMaterial.GetMaterial(this.selectGuids[i]);
            Transform obj = GameUtil.CreateComp("comp_Cost", node_Grid).transform;
            obj.name = "comp_Cost_" + (i + 1);
            updateComp(obj, mMaterial.Id);
            int index = i;
            Button btn = obj.GetComponent<Button>();
            btn.onClick.AddListener(() => { onCostAddClick(index); });

            DataMaterial dataMaterial = dalMaterial.GetDataById(mMaterial.Id);
            total += dataMaterial.Exp;
        }
        // The total shown here is only a preview, since onUpgradeClick sums the experience again
        // from the cache.
        txt_AddExp.text = "增加经验: " + total;
    }

    private void onUpgradeClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        int total = 0;
        // Each selected material is removed from the cache as its experience is added.
        for (int i = 0; i < selectGuids.Count; i++)
        {
            MMaterial mMaterial = cacheMaterial.GetMaterial(selectGuids[i]);
            DataMaterial dataMaterial = dalMaterial.GetDataById(mMaterial.Id);
            total += dataMaterial.Exp;
            cacheMaterial.DeleteObj(mMaterial.Guid);
        }
        // An empty selection gives 0 and stops here with a prompt.
        if (total <= 0)
        {
            GameUtil.ShowMessage("请先选择升级材料");
            return;
        }
        // The deletions are persisted and the selection and grid reset before experience is
        // granted, so the consumed guids cannot be chosen again from this page.
        cacheMaterial.FastPersist<MMaterial>();
        selectGuids = new List<string>();
        createThreeComp();
        int lvup = addExp(total);
        if (lvup == 0)
            GameUtil.ShowMessage(ConstDefine.BodyNames[bodyId] + "经验增加" + total);
        else GameUtil.ShowMessage("恭喜升级！" + ConstDefine.BodyNames[bodyId] + "等级+" + lvup);
        // The UpdateRole event lets listeners refresh what they show of the role.
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.UpdateRole));
    }

    private int addExp(int addExp)
    {
        DataUpgrade dataUpgrade = dalUpgrade.GetDataById(bodyId);
        MRole mRole = cacheRole.GetBodyData(bodyId);
        int initExp = dataUpgrade.InitExp;
        int level = mRole.Level;
        int expPerLevel = dataUpgrade.AddExp;
        int exp = mRole.Exp;

        // count divides all available experience by the current level's requirement. When AddExp
        // is not negative, later levels need at least as much, so count is an upper bound on
        // level-ups and the loop below may stop early.
        int need = initExp + level * expPerLevel;
        int count = (addExp + exp) / need;
        if (count == 0)
        {
            // Not enough for one level, so the experience is only accumulated.
            cacheRole.SetExp(bodyId, exp + addExp);
            cacheRole.FastPersist<MRole>();
            onLoadPage();
            return count;
        }
        else
        {
            int total = 0;
            // Traced with InitExp 100, AddExp 50, level 1, Exp 0 and addExp 400: need is 150 and
            // count is 2. In the first pass the part reaches level 2 with 250 left. In the second
            // pass need is 200, the part reaches level 3 with 50 left, and the method returns 2.
            for (int i = 0; i < count; i++)
            {
                // The role is re-read on every pass because SetLevel and SetExp have just changed
                // it, which makes the requirement grow with the level.
                mRole = cacheRole.GetBodyData(bodyId);
                initExp = dataUpgrade.InitExp;
                level = mRole.Level;
                expPerLevel = dataUpgrade.AddExp;
                exp = mRole.Exp;
                need = initExp + level * expPerLevel;

                if (addExp + exp < need) break;
                total += 1;
                cacheRole.SetLevel(bodyId, level + 1);
                addExp = addExp + exp - need;
                // Stored experience is zeroed after each level-up, while the remainder is carried
                // in addExp and added back in the next pass.
                cacheRole.SetExp(bodyId, 0);
            }
            // The remainder becomes the new stored experience. onLoadPage then redraws the page,
            // and if the remainder still covers a level it calls addExp again.
            cacheRole.SetExp(bodyId, addExp);
            cacheRole.FastPersist<MRole>();
            onLoadPage();
            return total;
        }
    }

    /// <summary>
    /// Destroys every slot in the grid and creates three fresh ones from the comp_Cost template,
    /// storing them back into comp_Costs.
    /// </summary>
    private void createThreeComp()
    {
        int count = node_Grid.childCount;
        for (int i = 0; i < count; i++)
            UnityEngine.Object.Destroy(node_Grid.GetChild(i).gameObject);

        for (int i = 0; i < 3; i++)
        {
            Transform obj = GameUtil.CreateComp("comp_Cost", node_Grid).transform;
            obj.name = "comp_Cost_" + (i + 1);
            comp_Costs[i] = obj;
            int index = i;
            Button btn = obj.GetComponent<Button>();
            btn.onClick.AddListener(() => { onCostAddClick(index); });
        }
    }

    private void onAddOneClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        selectGuids = new List<string>();
        List<MMaterial> list = cacheMaterial.GetAllMaterials();
        if (list.Count <= 0)
        {
            GameUtil.ShowMessage("升级材料库存不足");
            return;
        }

        int total = 0;
        int count = node_Grid.childCount;
        for (int i = 0; i < count; i++)
            UnityEngine.Object.Destroy(node_Grid.GetChild(i).gameObject);

        DataUpgrade dataUpgrade = dalUpgrade.GetDataById(bodyId);
        MRole mRole = cacheRole.GetBodyData(bodyId);
        int initExp = dataUpgrade.InitExp;
        int level = mRole.Level;
        int expPerLevel = dataUpgrade.AddExp;
        int exp = mRole.Exp;
        // lvExp is the experience still missing for the next level, for example 80 in the earlier
        // case of level 2 with 120 stored.
        int lvExp = initExp + level * expPerLevel - exp;
        // Materials are taken in the cache's order, stopping as soon as the total reaches lvExp.
        // With lvExp 80 and materials worth 50 each, two are chosen for a total of 100.
        for (int i = 0; i < list.Count; i++)
        {
            MMaterial mMaterial = list[i];
            Transform obj = GameUtil.CreateComp("comp_Cost", node_Grid).transform;
            obj.name = "comp_Cost_" + (i + 1);
            updateComp(obj, mMaterial.Id);
            int index = i;
            Button btn = obj.GetComponent<Button>();
            btn.onClick.AddListener(() => { onCostAddClick(index); });

            DataMaterial dataMaterial = dalMaterial.GetDataById(mMaterial.Id);
            total += dataMaterial.Exp;
            selectGuids.Add(mMaterial.Guid);
            if (total >= lvExp)
                break;
        }
        txt_AddExp.text = "增加经验: " + total;
    }

    private void onAddAllClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        selectGuids = new List<string>();
        List<MMaterial> list = cacheMaterial.GetAllMaterials();
        if (list.Count <= 0)
        {
            GameUtil.ShowMessage("升级材料库存不足");
            return;
        }

        int total = 0;
        int count = node_Grid.childCount;
        for (int i = 0; i < count; i++)
            UnityEngine.Object.Destroy(node_Grid.GetChild(i).gameObject);

        // Unlike add-one, every stored material is selected, however much experience the next
        // level needs.
        for (int i = 0; i < list.Count; i++)
        {
            MMaterial mMaterial = list[i];
            Transform obj = GameUtil.CreateComp("comp_Cost", node_Grid).transform;
            obj.name = "comp_Cost_" + (i + 1);
            updateComp(obj, mMaterial.Id);
            int index = i;
            Button btn = obj.GetComponent<Button>();
            btn.onClick.AddListener(() => { onCostAddClick(index); });

            DataMaterial dataMaterial = dalMaterial.GetDataById(mMaterial.Id);
            total += dataMaterial.Exp;
            selectGuids.Add(mMaterial.Guid);
        }
        txt_AddExp.text = "增加经验: " + total;
    }

    private void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }
}
