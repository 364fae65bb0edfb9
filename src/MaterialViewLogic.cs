/*
 * Lists each material returned by the material cache as a button in a grid, so the player can mark
 * some of them, and hands the chosen Guids to the upgrade page. Awake resolves the cache, the data
 * table and the child nodes, then builds the grid. The page's data must already hold a
 * List<string> of preselected Guids. An empty cache shows txt_None instead. Each entry's select
 * image mirrors whether its Guid is in selectGuids, and clicks keep the two in step. Confirming
 * passes the list to UpdateSelect on the UpgradeViewLogic page, if one is found, before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;
using BribeTo;

/// <summary>
/// 选择材料界面
/// </summary>
public class MaterialViewLogic : BCUIPage {
    private Transform node_Material;
    private Transform node_Grid;

    private Button node_Close;
    private Button btn_Sure;
    private Text txt_None;

    private CacheMaterial cacheMaterial;
    private DalMaterial dalMaterial;

    //选中材料Guid
    private List<string> selectGuids = new List<string>();
    //已有材料
    private List<MMaterial> mMaterials = new List<MMaterial>();

    public MaterialViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg) {
        this.uiPath = "Prefabs/UIView/MaterialView";
    }

    public override void Awake(GameObject go) {
        this.cacheMaterial = Singleton<CacheManager>.Instance
            .GetCache("CacheMaterial") as CacheMaterial;
        this.dalMaterial = Singleton<DataManager>.Instance
            .GetDal("DalMaterial") as DalMaterial;

        this.node_Material = this.transform.Find("node_Material");
        this.node_Grid = this.node_Material.Find("node_Grid");
        this.txt_None = this.transform.Find("txt_None").GetComponent<Text>();

        this.node_Close = this.transform.Find("node_Close").GetComponent<Button>();
        this.btn_Sure = this.transform.Find("btn_Sure").GetComponent<Button>();

        this.node_Close.onClick.AddListener(this.onCloseClick);
        this.btn_Sure.onClick.AddListener(this.onSureClick);

        this.onLoadPage();
    }

    private void onLoadPage() {
        // The cast keeps the caller's own list object rather than a copy, so the toggles below
        // edit that same list; data that is null yields null here, and the Count calls later fail.
        this.selectGuids = (List<string>)this.data;

        this.mMaterials = this.cacheMaterial.GetAllMaterials();
        if (this.mMaterials.Count <= 0) {
            this.txt_None.gameObject.SetActive(true);
        }
        else {
            this.txt_None.gameObject.SetActive(false);
        }
        // The order of mMaterials fixes each entry's index, which onCompClick uses both to find
        // the entry by name and to read its Guid.
        for (int i = 0; i < this.mMaterials.Count; i++) {
            MMaterial mMaterial = this.mMaterials[i];
            Transform comp = GameUtil.CreateComp("comp_Material",
                this.node_Grid, Vector3.zero).transform;
            // A fresh copy per pass is needed: the delegate captures variables, and capturing i
            // itself would leave every button reporting the final loop value.
            int index = i;
            comp.name = "comp_Material_" + index;
            comp.GetComponent<Button>().onClick.AddListener(delegate {
                this.onCompClick(index);
            });
            this.updateComp(comp, mMaterial);
        }
    }

    private void updateComp(Transform comp, MMaterial mMaterial) {
        Text txt_Name = comp.Find("txt_Name").GetComponent<Text>();
        Image img_Select = comp.Find("img_Select").GetComponent<Image>();

        DataMaterial dataMaterial = this.dalMaterial.GetDataById(mMaterial.Id);
        // Quality is 1-based, as QualityColors is indexed.
        txt_Name.text = GameUtil.TextToRichText(dataMaterial.Name,
            dataMaterial.Quality);
        // The mark starts hidden and is shown only when this Guid appears in selectGuids; with
        // selectGuids ["a"], only the entry whose Guid is "a" is marked.
        img_Select.gameObject.SetActive(false);
        for (int i = 0; i < this.selectGuids.Count; i++) {
            if (mMaterial.Guid == this.selectGuids[i]) {
                img_Select.gameObject.SetActive(true);
                break;
            }
        }
    }

    private void onCompClick(int index) {
        //播放音效
        Singleton<AudioManager>.Instance.PlayClickEffect();

        Transform comp = this.node_Grid.Find("comp_Material_" + index);
        Image img_Select = comp.Find("img_Select").GetComponent<Image>();
        // The image's visibility is the selection state: visible means already chosen, so this
        // click removes the Guid; otherwise it adds the Guid.
        bool isActive = img_Select.gameObject.activeSelf;
        img_Select.gameObject.SetActive(!isActive);
        if (isActive) {
            this.selectGuids.Remove(this.mMaterials[index].Guid);
        }
        else {
            this.selectGuids.Add(this.mMaterials[index].Guid);
        }
    }

    private void onSureClick() {
        //播放音效
        Singleton<AudioManager>.Instance.PlayClickEffect();

        UpgradeViewLogic upgradeViewLogic = (UpgradeViewLogic)FindPage("UpgradeViewLogic");
        if (upgradeViewLogic != null) {
            upgradeViewLogic.UpdateSelect(this.selectGuids);
        }
        Close();
    }

    private void onCloseClick() {
        //播放音效
        Singleton<AudioManager>.Instance.PlayClickEffect();

        Close();
    }
}
