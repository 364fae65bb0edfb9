/*
 * Plans and drives the opponent's forces on the ten-point board. Update runs thinkAttack every
 * 0.05 s, which writes a plan (MonsterToPoint, MonsterMove, MonsterMaxMove) onto the shared
 * MPowerPoint list. It runs move every 0.02 s, which passes each planned point to
 * AIManager.PointToMove for one step of transfer, so counts change only there. SetMPoints must
 * come before the first Update, since both steps index mPoints without a null check.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AI
/// </summary>
public class AIGhost
{
    //AI的数据
    //只有一个等级
    protected int level;
    //运动的数据
    protected List<MPowerPoint> mPoints;

    //更新计时器
    private float updateTick;
    //移动计时器
    private float moveTick;

    protected AIState state = AIState.Wait;
    //间隔
    private float updateInterval = 0.05F;
    private float moveInterval = 0.02F;

    public AIGhost()
    {
    }

    public void SetLevel(int level)
    {
        this.level = level;
    }

    public void SetMPoints(List<MPowerPoint> mPoints)
    {
        this.mPoints = mPoints;
    }

    public void SetState(AIState state)
    {
        this.state = state;
    }

    /// <summary>
    /// For each point holding opponent forces, walks its neighbours in GetRoundPoints order and
    /// plans a move to the first one that passes. An empty point always passes. A player-only point
    /// uses threshold 20, or 80 when the board has no empty point. An opponent-only point uses 20,
    /// or 80 when its index is higher. A mixed point uses 80. A new plan replaces one still
    /// running.
    /// </summary>
    protected virtual void thinkAttack()
    {
        for (int i = 0; i < mPoints.Count; i++)
        {
            if(!Singleton<AIManager>.Instance.PointHasMonster(mPoints[i]))
                continue;
            
            //从可以移动到的地方随机找一个目标点
            //规则
            //如果目标点是空的1-1-2-2
            //如果目标点是自己的1-2-8-20/20
            //如果目标点是对手的4-1-5-20    45-25-21    5   
            foreach (var pointId in Singleton<AIManager>.Instance.GetRoundPoints(mPoints[i]))
            {
                // pointId is a point Id but indexes mPoints, so the list must hold each point at
                // the index equal to its Id.
                if (mPoints[pointId].SelfCount == 0 && mPoints[pointId].MonsterCount == 0)
                {
                    //空地
                    PointToMove(mPoints[i], mPoints[pointId]);
                    break;
                }
                else if (mPoints[pointId].SelfCount != 0 && mPoints[pointId].MonsterCount == 0)
                {
                    int r = 20;
                    if(!hasEmptyPoint())
                        r = 80;
                    
                    if (GameUtil.RandomNumber(0, 100) < r)
                    {
                        PointToMove(mPoints[i], mPoints[pointId]);
                        break;
                    }
                }
                else if(mPoints[pointId].SelfCount == 0 && mPoints[pointId].MonsterCount != 0)
                {
                    int r = 20;
                    //向左要远一些
                    if (pointId > i)
                    {
                        r = 80;
                    }
                    
                    if (GameUtil.RandomNumber(0, 100) < r)
                    {
                        PointToMove(mPoints[i], mPoints[pointId]);
                        break;
                    }
                }
                else
                {
                    if (GameUtil.RandomNumber(0, 100) < 80)
                    {
                        PointToMove(mPoints[i], mPoints[pointId]);
                        break;
                    }
                }
            }
        }
    }

    //检查是否有空地
    private bool hasEmptyPoint()
    {
        for (int i = 0; i < mPoints.Count; i++)
        {
            if(mPoints[i].SelfCount == 0 && mPoints[i].MonsterCount == 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// 移动
    /// </summary>
    protected void move()
    {
        //玩家
        for (int i = 0; i < mPoints.Count; i++)
        {
            if (mPoints[i].MonsterToPoint != null)
            {
                Singleton<AIManager>.Instance.PointToMove(mPoints[i]);
            }
        }
    }

    /// <summary>
    /// Plans half the current forces, rounded down: 45 gives 22, 1 gives 0. A zero plan is cleared
    /// by the first step without moving anything.
    /// </summary>
    private void PointToMove(MPowerPoint from, MPowerPoint to)
    {
        from.MonsterToPoint = to;
        from.MonsterMove = 0;
        from.MonsterMaxMove = from.MonsterCount / 2;

        //判断对方的这个点是否有到这个点的势力，如果有相互抵消
        if (to.MonsterToPoint == from)
        {
            to.MonsterMove = 0;
            to.MonsterToPoint = null;
            to.MonsterMaxMove = 0;
        }
    }

    protected virtual void thinkDefense()
    {
        for (int i = 0; i < mPoints.Count; i++)
        {
        }
    }
    
    /// <summary>
    /// Timers reset to 0 rather than subtracting the interval, so one call runs at most one think
    /// and one move, even after a long frame.
    /// </summary>
    public void Update(float dt)
    {
        updateTick += dt;
        if (updateTick >= updateInterval)
        {
            updateTick = 0;
            thinkAttack();
        }

        moveTick += dt;
        if (moveTick >= moveInterval)
        {
            moveTick = 0;
            move();
        }
    }
}
