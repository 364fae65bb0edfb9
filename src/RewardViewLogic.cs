/*
 * Displays materials won from the market: one slot for a single result, and a fixed grid of ten
 * slots otherwise. Awake caches the ten slots named comp_Reward_1 to comp_Reward_10 plus the
 * single slot. It then fills them from the page's data, which must be a List<DataBlackMarket>.
 * Each slot shows the material name coloured by quality and the count, both read from the entry's
 * Reward string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;
using BribeTo;

/// <summary>
/// 获取材料界面
/// </summary>
public class RewardViewLogic : BCUIPage {
    private Button node_Close;
    private Transform node_Reward;
    private Transform node_Ten;
    private Transform node_One;
    private Transform[] comp_Rewards = new Transform[10];
    private Transform comp_Reward;

    private DalMaterial dalMaterial;

    public RewardViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg) {
        this.uiPath = "Prefabs/UIView/RewardView";
    }

    public override void Awake(GameObject go) {
        this.dalMaterial = Singleton<DataManager>.Instance
            .GetDal("DalMaterial") as DalMaterial;

        this.node_Reward = this.transform.Find("node_Reward");
        this.node_Ten = this.node_Reward.Find("node_Ten");
        for (int i = 0; i < this.comp_Rewards.Length; i++) {
            Transform comp_Reward = this.node_Ten.Find("comp_Reward_" + (i + 1));
            this.comp_Rewards[i] = comp_Reward;
        }
        this.node_One = this.node_Reward.Find("node_One");
        this.comp_Reward = this.node_One.Find("comp_Reward_1");

        this.node_Close = this.transform.Find("node_Close").GetComponent<Button>();
        this.node_Close.onClick.AddListener(this.onCloseClick);

        this.onLoadPage();
    }

    private void onLoadPage() {
        List<DataBlackMarket> dataMarkets = (List<DataBlackMarket>)this.data;

        if(dataMarkets.Count == 1) {
            this.node_Ten.gameObject.SetActive(false);
            this.node_One.gameObject.SetActive(true);
            this.updateComp(this.comp_Reward, dataMarkets[0]);
        }
        else {
            this.node_Ten.gameObject.SetActive(true);
            this.node_One.gameObject.SetActive(false);
            // The loop runs over the ten slots, not over the list. Any count other than one
            // therefore needs at least ten entries: with fewer, dataMarkets[index] throws, and
            // entries past the tenth are not shown.
            for (int index = 0; index < this.comp_Rewards.Length;
                index++) {
                this.updateComp(this.comp_Rewards[index], dataMarkets[index]);
            }
        }
    }

    private void updateComp(Transform comp, DataBlackMarket data) {
        Text txt_Name = comp.Find("txt_Name").GetComponent<Text>();
        Text txt_Count = comp.Find("txt_Count").GetComponent<Text>();

        // Reward holds an id and a count joined by '_'. For example, "1003_5" gives material 1003
        // and the text "x5". A string without '_' makes reward[1] throw.
        string[] reward = data.Reward.Split('_');
        int rewardId = int.Parse(reward[0]);
        DataMaterial dataMaterial = this.dalMaterial.GetDataById(rewardId);
        string name = dataMaterial.Name;
        int quality = dataMaterial.Quality;
        // Quality is 1-based, as QualityColors is indexed.
        txt_Name.text = GameUtil.TextToRichText(name,
            ConstDefine.QualityColors[quality]);
        txt_Count.text = "x" + reward[1];
    }

    private void onCloseClick() {
        //播放音效
        Singleton<AudioManager>.Instance.PlayClickEffect();

        //关闭当前界面
        this.Close();
    }
}
