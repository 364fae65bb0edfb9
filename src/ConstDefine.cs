/*
 * Holds shared game constants: colour codes, display-name tables indexed by numeric ids, attribute
 * ratios, starting attributes, shop settings and enums for item, currency, resource and attribute
 * types.
 */
using UnityEngine;

public static class ConstDefine
{

    public static readonly string COLOR_RED = "#DE0025";
    public static readonly string COLOR_GREEN = "#03FF00";
    public static readonly string COLOR_BLACK = "#FFFFFF";


    /// <summary>
    /// Index 0 is an empty placeholder, so a quality from 1 to 5 indexes its colour directly;
    /// SkillQualityShow and SkillStepShow follow the same layout.
    /// </summary>
    public static readonly string[] QualityColors = { "", "#049C00", "#004CBE", "#A80397", "#FF5F00", "#DE0025" };


    /// <summary>
    /// 属性ratio
    /// </summary>
    public static double[][] AttrRatio = new double[][] 
{
    new double[] {1.1,0.9,1.0,0.9 }, 
    new double[] {1.0,1.1,1.0,0.9 },         
    new double[] {1.0,1.0,1.1,1.0 },       
    new double[] {1.1,1.0,0.9,0.9 }          
};

    /// <summary>
    /// 物品类别
    /// </summary>
    public enum Itemtype
    {
        Material = 1,
        Consumables = 2,
        Gem = 3,

    }
    /// <summary>
    /// 装备类别
    /// </summary>
    public static string[] EquipTypes = new string[]
{
    "",
    "头盔",
        "衣服",
    "武器",
    "戒指",
    "鞋子"
};
    /// <summary>
    /// 装备属性
    /// </summary>
    public static int[] PerAttrs = new int[]
{
    6,
    7
};
  
    /// <summary>
    /// Indexed by AttrType values 1 to 8 with an empty slot 0; FightRatio below uses the same
    /// indices, so the two arrays must stay aligned.
    /// </summary>
    public static string[] AttrNames = new string[]{"","生命","攻击","防御","命中","闪避","暴击率","暴击伤害","战斗速度"};
    public static float[] FightRatio = new float[] { 0, 0.1f, 0.5f, 0.5f, 0.5f, 0.5f, 0.05f, 0.005f, 1f };

    /// <summary>
    /// 初始属性
    /// </summary>
    public static string InitAttrs = "1_2000,2_150,3_200,4_20,5_20,6_500,7_10000,8_50";

    /// <summary>
    /// 商店物品数量
    /// </summary>
    public static readonly int ShopItemCount = 9;



    /// <summary>
    /// 每次刷新花费
    /// </summary>
    public static readonly int ShopRefreshCost = 20;

    /// <summary>
    /// 商店物品状态
    /// </summary>
    public enum  ShopItemState
    {
        None =1,
        Have
    }


    /// <summary>
    /// 技能 战技  质量   颜色   对应的buff 属性
    /// </summary>
    public static readonly string[] SkillQualityShow = {"","普","高","特","仙","神" };
    public static readonly string[] SkillTypeShow = { "", "拳法", "剑法", "刀法", "内功", "毒功" };
    public static readonly string[] SkillStepShow = { "", "绿色", "蓝色", "紫色", "黄色", "红色" };


    public enum CurrencyType
    {
        Silver = 1,
        Yb = 2,
    }

    public enum ResourceType
    {
        Item = 1,
        Currency = 2,
        Equip = 3,
    }



    /// <summary>
    /// Values match the indices of AttrNames and FightRatio and the id before each underscore in
    /// InitAttrs, such as 1_2000 for Hp; PerAttrs lists 6 and 7, which are Crit and CritDamage.
    /// </summary>
    public enum AttrType
    {
        //生命  攻击 防御 命中 闪避 暴击 暴击伤害 战斗速度
        Hp =1,
        Attack =2,
        Defense=3,
        Hit=4,
        Dodge=5,
        Crit=6,
        CritDamage=7,
        Speed=8,

    }

    /// <summary>
    /// Slot 0 is empty, leaving body parts at indices 1 to 6.
    /// </summary>
    public static string[] BodyNames = new string[] {"","头部", "身体", "左臂", "右臂", "左腿", "右腿" };
  

}
