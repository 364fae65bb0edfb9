/*
 * Ranking list. onLoadPage reads MRank rows from CacheRank, orders them with GameUtil.InsertSort
 * and builds one comp_Rank per row. When a row's username matches the player's, comp_Self shows
 * that row. If no row matches, it builds a row from the player's name, role name, "200+" and the
 * Baoshi resource count, appends it to mRanks and shows it in comp_Self.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class RankViewLogic : BCUIPage
{
    private Transform node_Rank;
    private Transform node_Grid;
    private Transform comp_Self;

    private Button btn_Back;

    private CacheRank cacheRank;
    private CachePlayer cachePlayer;
    private CacheResource cacheResource;

    /// <summary>
    /// Holds the sorted rows, plus one extra self row at the end when the player is not ranked.
    /// </summary>
    private List<MRank> mRanks;

    public RankViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/RankView";
    }

    public override void Awake(GameObject go)
    {
        cacheRank = (CacheRank)Singleton<CacheManager>.Instance.GetCache("CacheRank");
        cachePlayer = (CachePlayer)Singleton<CacheManager>.Instance.GetCache("CachePlayer");
        cacheResource = (CacheResource)Singleton<CacheManager>.Instance.GetCache("CacheResource");
        node_Rank = transform.Find("node_Rank");
        node_Grid = node_Rank.Find("node_Grid");

        btn_Back = transform.Find("btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(onBackClick);
        comp_Self = transform.Find("comp_Self");
        onLoadPage();
    }

    private void onLoadPage()
    {
        mRanks = cacheRank.GetRankData();
        mRanks = GameUtil.InsertSort(mRanks);
        bool hasSelf = false;
        for (int i = 0; i < mRanks.Count; i++)
        {
            Transform trans = GameUtil.CreateComp("comp_Rank", node_Grid, Vector3.zero).transform;
            updateComp(trans, i);
            string username = cachePlayer.GetUsername();
            // Double quotes are stripped from both names before comparing, so a stored name
            // written with surrounding quotes still matches the player's name.
            username = username.Replace("\"", "");
            if (mRanks[i].Username.Replace("\"", "") == username)
            {
                // isSelf is true here, so comp_Self gets plain text without the top-three styling.
                updateComp(comp_Self, i, true);
                hasSelf = true;
            }
        }

        if (!hasSelf)
        {
            MRank temp = new MRank();
            temp.Username = cachePlayer.GetUsername();
            temp.Role_Name = cachePlayer.GetRoleName();
            temp.Ranking = "200+";
            // Data1 is stored as a string because updateComp reads it back with long.Parse.
            // ToString keeps it in a format that parses.
            temp.Data1 = cacheResource.GetResourceCount((int)RESOURCETYPE.Baoshi).ToString();
            // The self row is appended so updateComp can index it like any other row. No grid
            // component is created for it.
            mRanks.Add(temp);
            updateComp(comp_Self, mRanks.Count - 1, true);
        }
    }

    private void updateComp(Transform comp, int index, bool isSelf = false)
    {
        MRank mRank = mRanks[index];
        Text name = comp.Find("txt_Rank").GetComponent<Text>();
        Text desc = comp.Find("txt_Name").GetComponent<Text>();
        Text count = comp.Find("txt_Person").GetComponent<Text>();
        name.text = mRank.Ranking;
        desc.text = mRank.Role_Name;
        // Data1 must parse as a long, or this line throws for that row.
        count.text = GameUtil.NumToString(long.Parse(mRank.Data1));
        if (isSelf)
            return;

        // Ranking is compared as text. Rows "1", "2" and "3" get font sizes 48, 36 and 30, each
        // with its own color on all three texts. Other rows keep the prefab size and plain text.
        if (mRank.Ranking == "1")
        {
            name.fontSize = 48;
            name.text = GameUtil.TextToRichText(mRank.Ranking, ConstDefine.COLOR_RED);
            desc.text = GameUtil.TextToRichText(mRank.Role_Name, ConstDefine.COLOR_RED);
            count.text = GameUtil.TextToRichText(GameUtil.NumToString(long.Parse(mRank.Data1)), ConstDefine.COLOR_RED);
        }
        else if (mRank.Ranking == "2")
        {
            name.fontSize = 36;
            name.text = GameUtil.TextToRichText(mRank.Ranking, "#F305B3");
            desc.text = GameUtil.TextToRichText(mRank.Role_Name, "#F305B3");
            count.text = GameUtil.TextToRichText(GameUtil.NumToString(long.Parse(mRank.Data1)), "#F305B3");
        }
        else if (mRank.Ranking == "3")
        {
            name.fontSize = 30;
            name.text = GameUtil.TextToRichText(mRank.Ranking, "#96B9FF");
            desc.text = GameUtil.TextToRichText(mRank.Role_Name, "#96B9FF");
            count.text = GameUtil.TextToRichText(GameUtil.NumToString(long.Parse(mRank.Data1)), "#96B9FF");
        }
    }

    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }
}
