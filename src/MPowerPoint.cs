using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// 运动的节点数据
/// </summary>
public class MPowerPoint
{
    /// <summary>
    /// 节点演进，10个点，从上到下，从左到右的顺序
    /// 编号从0-9
    /// </summary>
    public ObscuredInt Id { get; set; }

    /// <summary>
    /// 节点增量的计时器
    /// </summary>
    public float Timer { get; set; }

    /// <summary>
    /// 增长的间隔
    /// 一秒
    /// </summary>
    public float Interval { get; set; }

    /// <summary>
    /// 每个节点增长的势力
    /// </summary>
    public ObscuredLong Add { get; set; }
    
    /// <summary>
    /// 自己势力的数量
    /// </summary>
    public ObscuredLong SelfCount { get; set; }

    /// <summary>
    /// 自己移动到哪个点
    /// </summary>
    public MPowerPoint SelfToPoint { get; set; }
    
    /// <summary>
    /// 移动了多少
    /// </summary>
    public ObscuredLong SelfMove { get; set; }
    
    /// <summary>
    /// 计划移动多少
    /// </summary>
    public ObscuredLong SelfMaxMove { get; set; }
    
    /// <summary>
    /// 对方势力的数量
    /// </summary>
    public ObscuredLong MonsterCount { get; set; }

    /// <summary>
    /// 对方势力移动到哪个点
    /// </summary>
    public MPowerPoint MonsterToPoint { get; set; }
    
    /// <summary>
    /// 移动了多少
    /// </summary>
    public ObscuredLong MonsterMove { get; set; }
    
    /// <summary>
    /// 计划移动多少
    /// </summary>
    public ObscuredLong MonsterMaxMove { get; set; }
    
    
}
