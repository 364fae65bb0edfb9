/*
 * Confirmation popup with one tip text and two buttons. Awake finds the nodes under node_Tip and
 * wires the buttons; both handlers play the click sound and close the page, so neither choice
 * changes any game state here.
 */
using BribeTo.UI;
using UnityEngine;
using UnityEngine.UI;

public class ClearViewLogic : BCUIPage
{
    private Transform node_Tip;
    private Text txt_Tip;
    private Button btn_Sure;
    private Button btn_Cancel;

    public ClearViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/UIView/ClearViewLogic";
    }

    public override void Awake(GameObject go)
    {

        this.node_Tip = transform.Find("node_Tip");

        // The tip label is found under node_Tip, not the page root.
        this.txt_Tip = node_Tip.Find("txt_Tip").GetComponent<Text>();

        this.btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();
        this.btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>();
        this.btn_Sure.onClick.AddListener(onSureClick);
        this.btn_Cancel.onClick.AddListener(onCancelClick);

    }

    /// <summary>
    /// The confirm handler does exactly what onCancelClick does.
    /// </summary>
    private void onSureClick()
    {

        Singleton<AudioManager>.Instance.PlayClickEffect();

        this.Close();

    }

    private void onCancelClick()
    {

        Singleton<AudioManager>.Instance.PlayClickEffect();

        this.Close();

    }

}
