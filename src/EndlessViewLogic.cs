/*
 * Main screen of endless mode. Awake binds every widget, wires five skill panels by index and
 * registers EndlessManager.onUpdate with a Timer. onLoadPage then hands this page to
 * EndlessManager.Init before it draws the skills, pass, energy, gear and speed labels. The public
 * Update, Create and Play methods refresh labels and spawn falling stars, diamond stars, a flying
 * wing and floating "+N" texts. Click handlers call into EndlessManager and then redraw only the
 * skill panel they affect. Back clears the manager and cancels the timer before the page closes.
 */
using System.Collections.Generic;
using BribeTo.Timer;
using BribeTo.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EndlessViewLogic : BCUIPage
{
    public EndlessViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/EndlessView";
    }


    //UI
    Text txt_GearAdd;
    Text txt_EnergyAdd;

    Button btn_Speed;
    Button btn_Double;
    Button node_Touch;

    Transform comp_Gear;

    /// <summary>
    /// Holds the five skill panels. Slot i holds comp_Skill_(i+1) and matches skill id i + 1 and
    /// mSkills[i].
    /// </summary>
    Transform[] comp_Skills = new Transform[5];

    Text txt_CurPass;
    Text txt_NextPass;
    Button btn_Reset;

    Text txt_Energy;

    Button btn_Ads;
    Button btn_Help;
    Button btn_Back;

    /// <summary>
    /// Kept so that onBackClick can cancel the registered update callback.
    /// </summary>
    Timer timer;
    List<MSkill> mSkills;
    /// <summary>
    /// Counter shared by both kinds of star. Each spawn increments it, so every star gets a unique
    /// name that its click handler can look up.
    /// </summary>
    int serial;
    List<DataSkill> skillConfs = new List<DataSkill>();

    public override void Awake(GameObject go)
    {
        txt_GearAdd = transform.Find("txt_GearAdd").GetComponent<Text>();
        txt_EnergyAdd = transform.Find("txt_EnergyAdd").GetComponent<Text>();

        btn_Speed = transform.Find("btn_Speed").GetComponent<Button>();
        btn_Double = transform.Find("btn_Double").GetComponent<Button>();
        node_Touch = transform.Find("node_Touch").GetComponent<Button>();

        btn_Speed.onClick.AddListener(onSpeedClick);
        // Both speed buttons open the same double-speed page. UpdateDoubleSpeed decides which of
        // the two is visible.
        btn_Double.onClick.AddListener(onSpeedClick);
        // Tapping the open area recruits, which is the same action as skill 4.
        node_Touch.onClick.AddListener(nodeTouchClick);

        comp_Gear = transform.Find("comp_Gear");

        btn_Ads = transform.Find("btn_Ads").GetComponent<Button>();
        btn_Ads.onClick.AddListener(onAdsClick);

        //skill
        for (int i = 0; i < comp_Skills.Length; i++)
        {
            Transform skill = transform.Find("comp_Skill_" + (i + 1));

            // Copied on each iteration because a for-loop variable is shared, so lambdas that
            // captured it directly would all see 5.
            int index = i;
            skill.Find("btn_Skill").GetComponent<Button>().onClick.AddListener(() =>
            {
                onSkillClick(index);
            });

            skill.Find("btn_Upgrade").GetComponent<Button>().onClick.AddListener(() =>
            {
                onUpgradeClick(index);
            });

            // Learning and upgrading use the same handler, and updateSkillComp shows only one of
            // the two buttons.
            skill.Find("btn_Study").GetComponent<Button>().onClick.AddListener(() =>
            {
                onUpgradeClick(index);
            });

            skill.Find("btn_Max").GetComponent<Button>().onClick.AddListener(() =>
            {
                onMaxClick(index);
            });

            comp_Skills[i] = skill;
        }

        txt_CurPass = transform.Find("txt_CurPass").GetComponent<Text>();
        txt_NextPass = transform.Find("txt_NextPass").GetComponent<Text>();

        txt_Energy = transform.Find("txt_Energy").GetComponent<Text>();

        btn_Reset = transform.Find("btn_Reset").GetComponent<Button>();

        btn_Reset.onClick.AddListener(onResetClick);

        btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        btn_Back = transform.Find("btn_Back").GetComponent<Button>();

        btn_Help.onClick.AddListener(onHelpClick);
        btn_Back.onClick.AddListener(onBackClick);

        //timer
        startTimer();

        // Runs after every widget is bound, because it writes to all of them.
        onLoadPage();
    }

    void onLoadPage()
    {
        // The manager receives this page first, and the skill list and data read below come from
        // it after that.
        EndlessManager.Instance.Init(this);

        // mSkills must hold at least five entries, because UpdateSkills indexes it for every
        // panel.
        mSkills = EndlessManager.Instance.GetAllSkillDatas();
        UpdateSkills();

        MEndless mEndless = EndlessManager.Instance.GetEndlessData();
        UpdatePass(mEndless);
        UpdateEnergy(mEndless);
        UpdateGear(mEndless);
        UpdateAddSpeed();
        UpdateDoubleSpeed();
    }

    public void UpdateSkills()
    {
        for (int i = 0; i < comp_Skills.Length; i++)
        {
            Transform skill = comp_Skills[i];
            updateSkillComp(skill, mSkills[i].Id);
        }
    }

    /// <summary>
    /// Redraws one panel from the manager's skill state and config: the effect text, the upgrade
    /// cost, a timer, and either the learn button or the upgrade button.
    /// </summary>
    void updateSkillComp(Transform comp,int skillId)
    {
        Text txt_Effect = comp.Find("txt_Effect").GetComponent<Text>();
        Text txt_Cost = comp.Find("txt_Cost").GetComponent<Text>();
        Text txt_Timer = comp.Find("txt_Timer").GetComponent<Text>();

        Button btn_Upgrade = comp.Find("btn_Upgrade").GetComponent<Button>();
        Button btn_Skill = comp.Find("btn_Skill").GetComponent<Button>();
        Button btn_Study = comp.Find("btn_Study").GetComponent<Button>();

        MSkill mSkill = EndlessManager.Instance.GetSkillById(skillId);
        DataSkill skillConf = EndlessManager.Instance.GetSkillConfById(skillId);

        int effect = EndlessManager.Instance.GetSkillEffect(skillId);
        string effectStr = skillConf.Desc + "x" + effect;

        // Skill 2 shows its effect as minutes of earnings instead of the description times the
        // value.
        if(skillId == 2)//钻石
        {
            effectStr = "获得" + effect + "分钟收益";
        }

        txt_Effect.text = effectStr;

        string costStr = GameUtil.NumToString(EndlessManager.Instance.GetUpgradeCost(skillId));
        txt_Cost.text = "-" + costStr + "能量";

        long now = GameUtil.NowTick();
        // The last 300 ticks before Cold count as cooldown, and anything before that counts as the
        // active phase. For example, Cold = now + 420 shows 120 in green (active), Cold = now +
        // 100 shows 100 in red (cooling), and Cold < now hides the timer.
        bool isDuration = mSkill.Cold - 300L >= now;
        bool isCooling = mSkill.Cold >= now && !isDuration;

        bool isShowTimer = isCooling || isDuration;
        txt_Timer.gameObject.SetActive(isShowTimer);
        if (isCooling)
        {
            txt_Timer.text = GameUtil.TextToRichText(GameUtil.SecToHourStr((int)(mSkill.Cold - now), true), ConstDefine.COLOR_RED);
        }
        else if (isDuration)
        {
            txt_Timer.text = GameUtil.TextToRichText(GameUtil.SecToHourStr((int)(mSkill.Cold - now - 300L), true), ConstDefine.COLOR_GREEN);
        }

        // Skills 4 and 5 never show the learn button. Skills 1 to 3 show it only while they are at
        // level 0.
        if (mSkill.Level > 0 || skillId >= 4)
        {
            btn_Study.gameObject.SetActive(false);
            btn_Upgrade.gameObject.SetActive(true);
        }
        else
        {
            btn_Study.gameObject.SetActive(true);
            btn_Upgrade.gameObject.SetActive(false);
        }
    }

    public void UpdatePass(MEndless mEndless)
    {
        txt_CurPass.text = "当前: 第" + mEndless.CurPass + "关";
        txt_NextPass.text = "最高: 第" + mEndless.MaxPass + "关";
    }

    public void UpdateEnergy(MEndless mEndless)
    {
        txt_Energy.text = "拥有能量: " + GameUtil.NumToString(mEndless.Energy);
    }

    public void UpdateGear(MEndless mEndless)
    {
        comp_Gear.GetComponentInChildren<Text>().text = mEndless.Gear + "";

        // The fill is the ratio of the current gear to the manager's enemy gear value.
        comp_Gear.Find("img_Gear").GetComponent<Image>().fillAmount = (float)(mEndless.Gear / EndlessManager.Instance.GetEnemyGear());
    }

    void playAddAction(string tip, Transform parent)
    {
        // The floating text spawns 10 units above the parent's origin and rises 100 over 1.5 s. It
        // is destroyed at the moment the tween ends.
        Transform goAdd = GameUtil.CreateComp("comp_Add", parent, new Vector3(0, 10, 0)).transform;
        goAdd.Find("txt_Add").GetComponent<Text>().text = tip;

        Sequence mSequence = DOTween.Sequence();

        Vector3 oriPos = goAdd.position;
        mSequence.Append(goAdd.DOMoveY(oriPos.y + 100, 1.5f));

        //停留1.5秒消失
        GameObject.Destroy(goAdd.gameObject, 1.5f);
    }

    public void PlaySolictAction(double count)
    {
        Transform nodeAdd = transform.Find("node_Add");
        // Shows "+count" over node_Add, while PlayAutoAction shows it over the gear.
        playAddAction("+"+count, nodeAdd);
    }

    public void PlayAutoAction(double count)
    {
        playAddAction("+" + count, comp_Gear);
    }

    public Transform CreateCompStar()
    {
        // Spawns at y 800 with a random x. The random integer scale of 7 to 10 maps to 0.7 to 1.0
        // and is applied to the button only.
        int randomX = GameUtil.RandomNumber(-250, 250);
        Transform go = GameUtil.CreateComp("comp_Star", transform, new Vector3(randomX, 800, 0)).transform;

        int randomScale = GameUtil.RandomNumber(7, 10);
        Button button = go.GetComponentInChildren<Button>();
        button.transform.localScale = new Vector3(randomScale / 10f, randomScale / 10f, 1);

        serial++;
        int index = serial;
        // The serial in the name lets onStarClick find this exact star with transform.Find.
        go.name = "comp_Star_" + index;

        button.onClick.AddListener(() =>
        {
            onStarClick(index);
        });

        Sequence mSequence = DOTween.Sequence();

        Vector3 oriPos = go.position;
        int randomDur = GameUtil.RandomNumber(25, 35);
        // Falls 2000 units over 25 to 35 seconds. If it is not clicked, it is destroyed 5 seconds
        // after the fall ends.
        mSequence.Append(go.DOMoveY(oriPos.y - 2000, randomDur));

        GameObject.Destroy(go.gameObject, randomDur + 5);

        return go;
    }

    public Transform CreateCompStar2()
    {
        int randomX = GameUtil.RandomNumber(-250, 250);
        Transform go = GameUtil.CreateComp("comp_Star2", transform, new Vector3(randomX, 800, 0)).transform;

        int randomScale = GameUtil.RandomNumber(7, 10);
        // Both the root and the button are scaled here, so the button's effective scale is the
        // product. For example, 8 gives 0.8 x 0.8 = 0.64.
        go.localScale = new Vector3(randomScale / 10f, randomScale / 10f, 1);

        Button button = go.GetComponentInChildren<Button>();
        button.transform.localScale = new Vector3(randomScale / 10f, randomScale / 10f, 1);

        serial++;
        int index = serial;
        go.name = "comp_Star2_" + index;

        button.onClick.AddListener(() =>
        {
            onStar2Click(index);
        });

        Sequence mSequence = DOTween.Sequence();

        Vector3 oriPos = go.position;
        int randomDur = GameUtil.RandomNumber(25, 35);
        mSequence.Append(go.DOMoveY(oriPos.y - 2000, randomDur));

        GameObject.Destroy(go.gameObject, randomDur + 5);

        return go;
    }

    public Transform CreateCompAds()
    {
        // Starts at the left and follows four legs of 4 + 4 + 3 + 4 = 15 seconds, then is
        // destroyed at 20 seconds.
        Transform go = GameUtil.CreateComp("comp_Wing", transform, new Vector3(-200, 300, 0)).transform;

        go.GetComponentInChildren<Button>().onClick.AddListener(onWingClick);
        
        // The fixed name is how onWingClick finds the wing.
        go.name = "comp_Wing";

        Sequence mSequence = DOTween.Sequence();

        Vector3 oriPos = go.position;
        mSequence.Append(go.DOLocalMove(new Vector3(200, 300, 0), 4));
        mSequence.Append(go.DOLocalMove(new Vector3(-150, 0, 0), 4));
        mSequence.Append(go.DOLocalMove(new Vector3(200, -150, 0), 3));
        mSequence.Append(go.DOLocalMove(new Vector3(-400, -150, 0), 4));

        GameObject.Destroy(go.gameObject, 20);

        return go;
    }

    public void UpdateAddSpeed()
    {
        string gearSpeed = GameUtil.NumToString(EndlessManager.Instance.GetGearAddSpeed(false));
        string energySpeed = GameUtil.NumToString(EndlessManager.Instance.GetEnergyAddSpeed(false));

        txt_GearAdd.text = "齿轮增长速度: " + gearSpeed + "/秒";
        txt_EnergyAdd.text = "能量增长速度: " + energySpeed + "/秒";
    }

    public void UpdateDoubleSpeed()
    {
        // When doubling is off, the double button is shown as an offer. When it is on, the speed
        // button is shown instead.
        bool isDouble = EndlessManager.Instance.isDouble();
        if (!isDouble)
        {
            btn_Speed.gameObject.SetActive(false);
            btn_Double.gameObject.SetActive(true);
        }
        else
        {
            btn_Speed.gameObject.SetActive(true);
            btn_Double.gameObject.SetActive(false);
        }
    }

    #region 响应事件

    void onSkillClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Panel index 0 to 4 maps to skill id 1 to 5. Skill 4 recruits through Solicit and returns
        // without redrawing its panel.
        int skillId = index + 1;
        if (skillId == 4)//4号技能是招募
        {
            EndlessManager.Instance.Solicit();
            return;
        }

        EndlessManager.Instance.UseSkill(skillId);

        Transform skill = comp_Skills[index];
        // Only this skill's panel is redrawn, so that it shows the new timer.
        updateSkillComp(skill, skillId);
    }

    void startTimer()
    {
        // The returned handle is stored in timer so that onBackClick can cancel it.
        timer = Timer.Register(1, null, Singleton<EndlessManager>.Instance.onUpdate, true);
    }

    void onUpgradeClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        int skillId = index + 1;

        MSkill mSkill = EndlessManager.Instance.GetSkillById(skillId);
        DataSkill skillConf = EndlessManager.Instance.GetSkillConfById(skillId);

        double cost = EndlessManager.Instance.GetUpgradeCost(skillId);
        // The energy check runs here, so SkillUpgrade is only called when the cost of one level is
        // affordable.
        if (!EndlessManager.Instance.EnergyIsEnough(cost))
        {
            GameUtil.ShowMessage("能量不足", false);
            return;
        }

        EndlessManager.Instance.SkillUpgrade(skillId);

        Transform skill = comp_Skills[index];
        updateSkillComp(skill, skillId);
    }

    void onMaxClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        int skillId = index + 1;

        MSkill mSkill = EndlessManager.Instance.GetSkillById(skillId);
        DataSkill skillConf = EndlessManager.Instance.GetSkillConfById(skillId);

        double cost = EndlessManager.Instance.GetUpgradeCost(skillId);
        // Only the cost of the next single level is checked before SkillUpgradeMax is called.
        if (!EndlessManager.Instance.EnergyIsEnough(cost))
        {
            GameUtil.ShowMessage("能量不足", false);
            return;
        }

        EndlessManager.Instance.SkillUpgradeMax(skillId);

        Transform skill = comp_Skills[index];
        updateSkillComp(skill, skillId);
    }

    void onAdsClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

    }

    void onSpeedClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        BCUIPage.ShowPage<DoubleSpeedViewLogic>();
    }

    void nodeTouchClick()
    {
        EndlessManager.Instance.Solicit();
    }

    void onStarClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Looks the star up by the serial-based name it was given when created.
        Transform go = transform.Find("comp_Star_" + index);

        double energy = EndlessManager.Instance.CompStarClick();

        playAddAction(GameUtil.TextToRichText("能量+" + energy, ConstDefine.QualityColors[4]), go);

        // Hiding the button blocks a second click. The star and its floating text, which is its
        // child, disappear after 1.5 s.
        go.GetComponentInChildren<Button>().gameObject.SetActive(false);

        GameObject.Destroy(go.gameObject, 1.5f);
    }

    void onStar2Click(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        Transform go = transform.Find("comp_Star2_" + index);
        // The diamond amount comes from RandomNumber(20, 50) and is granted directly. A
        // CurrencyUpdate notification then tells listeners to refresh.
        int diamond = GameUtil.RandomNumber(20, 50);
        playAddAction(GameUtil.TextToRichText("钻石+" + diamond, ConstDefine.QualityColors[5]), go);

        go.GetComponentInChildren<Button>().gameObject.SetActive(false);

        GameUtil.ShowMessage("获得钻石x" + diamond, false);
        GameUtil.AddResourceCount((int)RESOURCETYPE.Diamond, diamond);
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
        GameObject.Destroy(go.gameObject, 1.5f);
    }

    void onWingClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // The wing is removed after 0.1 s and the ads page is opened.
        GameObject.Destroy(transform.Find("comp_Wing").gameObject, 0.1f);

        //打开广告
        BCUIPage.ShowPage<EndlessAdsViewLogic>();
    }

    void onResetClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        MEndless mEndless = EndlessManager.Instance.GetEndlessData();

        // A reset needs a best pass of at least 8 and a current pass within one of the best. For
        // example, with MaxPass 10, a CurPass of 9 or more opens the dialog, while a CurPass of 8
        // shows the message asking the player to clear pass 9.
        if(mEndless.MaxPass < 8)
        {
            GameUtil.ShowMessage("第8关后开启重置", false);
            return;
        }

        if(mEndless.CurPass < mEndless.MaxPass - 1)
        {
            GameUtil.ShowMessage("需通关第" + (mEndless.MaxPass - 1) + "关", false);
            return;
        }
        
        BCUIPage.ShowPage<EndlessResetViewLogic>();
    }

    void onHelpClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        string desc = string.Empty;
        desc += "无尽模式说明:\r\n\r\n";
        desc += "无尽的齿轮是独立的，和外界齿轮不互通。\r\n\r\n";
        desc += "无尽模式可以获得钻石及金币。\r\n\r\n";
        desc += "点击蓝色五角星可以获得钻石。\r\n\r\n";
        desc += "到达第8关后开启重置，重置后可以增加初始速度。如果想跑的更远，经常重置是很有必要的。\r\n\r\n";
        desc += "可以通过消耗能量升级技能及招募，初始速度。\r\n\r\n";
        desc += "技能有3个，后续还会增加。\r\n\r\n";
        desc += "有问题，遇到bug可以加群 100000000 反馈，感谢支持。\r\n";

        Message msg = new Message(null, desc);
        // The help page receives the text through a Message built with null as its first argument.
        ShowPage<HelpViewLogic>(msg);
    }

    void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // The manager is cleared and the timer is cancelled before the page closes, so onUpdate is
        // no longer driven for this page.
        EndlessManager.Instance.Clear();
        timer.Cancel();
        Close();
    }

    #endregion
}
