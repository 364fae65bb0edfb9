/*
 * Singleton holding the opponent AI, the optional auto-battle player AI and the shared point list,
 * all ticked from UpdateAI. It also carries the step-by-step force transfer for both sides, the
 * fixed links between the ten points, and occupancy checks. Init must run before SetMPoints, which
 * calls the AI without a null check. AutoBattle must come before SetMPoints, since only SetMPoints
 * hands the list to the player AI.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AI管理
/// </summary>
public class AIManager: Singleton<AIManager>
{
    /// <summary>
    /// Levels 1 to 5 pick a subclass. Any other level keeps the previous AI, or leaves ai null so
    /// SetLevel throws.
    /// </summary>
    public void Init(int level)
    {
        switch (level)
        {
            case 1: ai = new Level1AI(); break;
            case 2: ai = new Level2AI(); break;
            case 3: ai = new Level3AI(); break;
            case 4: ai = new Level4AI(); break;
            case 5: ai = new Level5AI(); break;
        }
        
        ai.SetLevel(level);
    }

    public void AutoBattle()
    {
        player = new PlayerGhost();
    }

    public void CancelAutoBattle()
    {
        player = null;
    }

    public void SetMPoints(List<MPowerPoint> mPoints)
    {
        this.mPoints = mPoints;
        ai.SetMPoints(mPoints);
        
        if(player != null)
            player.SetMPoints(this.mPoints);
    }

    /// <summary>
    /// 移动逻辑
    /// </summary>
    /// <param name="mPoint"></param>
    public void PointToMove(MPowerPoint mPoint)
    {
        // Each call moves one step: a twentieth of the plan, at least 1, capped at what remains
        // and at what the point holds.
        // With MaxMove 45, 22 steps of 2 and one of 1 take 23 calls; with MaxMove 10 it takes 10
        // calls of 1.
        if (mPoint.MonsterToPoint != null)
        {
            MPowerPoint from = mPoint;
            MPowerPoint to = from.MonsterToPoint;
            long maxMove = from.MonsterMaxMove;
            long move = maxMove / 20;
            move = (long) Mathf.Max(1, move);
            if (from.MonsterMove + move >= maxMove)
            {
                move = maxMove - from.MonsterMove;
            }
            // If the point now holds less than the step, only what it holds moves, and MonsterMove
            // grows by that amount only.
            move = System.Math.Min((long) from.MonsterCount, move);

            from.MonsterCount -= move;
            to.MonsterCount += move;

            from.MonsterMove += move;
            // The plan ends once the moved total reaches the planned amount; clearing
            // MonsterToPoint stops move from stepping this point again.
            if (from.MonsterMove >= from.MonsterMaxMove)
            {
                from.MonsterMove = 0;
                from.MonsterToPoint = null;
            }
        }
    }
    
    //玩家和AI是对调过来的
    public void SelfPointToMove(MPowerPoint mPoint)
    {
        // Same stepping on the player's Self fields. With SelfMaxMove 36 the step is 36/20 = 1, so
        // the plan takes 36 calls.
        if (mPoint.SelfToPoint != null)
        {
            MPowerPoint from = mPoint;
            MPowerPoint to = from.SelfToPoint;
            long maxMove = from.SelfMaxMove;
            long move = maxMove / 20;
            move = (long) Mathf.Max(1, move);
            if (from.SelfMove + move >= maxMove)
            {
                move = maxMove - from.SelfMove;
            }
            move = System.Math.Min((long) from.SelfCount, move);

            from.SelfCount -= move;
            to.SelfCount += move;

            from.SelfMove += move;
            if (from.SelfMove >= from.SelfMaxMove)
            {
                from.SelfMove = 0;
                from.SelfToPoint = null;
            }
        }
    }

    /// <summary>
    /// 获取一个点周围可以连通的点
    /// </summary>
    public int[] GetRoundPoints(MPowerPoint mPoint)
    {
        // Fixed links between the ten points; every link is listed from both ends. Points 0 and 5
        // have two neighbours, the rest three. Ids outside 0 to 9 get null.
        int[] ret = null;
        if (mPoint.Id == 0)
        {
            ret = new[] {1, 2};
            return ret;
        }

        if (mPoint.Id == 1)
        {
            ret = new[] {0, 2, 3};
            return ret;
        }

        if (mPoint.Id == 2)
        {
            ret = new[] {0, 1, 4};
            return ret;
        }

        if (mPoint.Id == 3)
        {
            ret = new[] {1, 4, 8};
            return ret;
        }

        if (mPoint.Id == 4)
        {
            ret = new[] {2, 3, 9};
            return ret;
        }

        if (mPoint.Id == 5)
        {
            ret = new[] {6, 7};
            return ret;
        }

        if (mPoint.Id == 6)
        {
            ret = new[] {5, 7, 8};
            return ret;
        }

        if (mPoint.Id == 7)
        {
            ret = new[] {5, 6, 9};
            return ret;
        }

        if (mPoint.Id == 8)
        {
            ret = new[] {3, 6, 9};
            return ret;
        }

        if (mPoint.Id == 9)
        {
            ret = new[] {4, 7, 8};
            return ret;
        }

        return ret;
    }

    /// <summary>
    /// "Is" means only that side is present; "Has" ignores the other side. A mixed point has both
    /// sides, but is neither side's.
    /// </summary>
    public bool PointIsMonster(MPowerPoint mPoint)
    {
        if (mPoint.MonsterCount != 0 && mPoint.SelfCount == 0)
        {
            return true;
        }

        return false;
    }

    public bool PointHasMonster(MPowerPoint mPoint)
    {
        if (mPoint.MonsterCount != 0)
        {
            return true;
        }
        
        return false;
    }
    
    public bool PointIsSelf(MPowerPoint mPoint)
    {
        if (mPoint.SelfCount != 0 && mPoint.MonsterCount == 0)
        {
            return true;
        }

        return false;
    }
    
    public bool PointHasSelf(MPowerPoint mPoint)
    {
        if (mPoint.SelfCount != 0)
        {
            return true;
        }

        return false;
    }
    
    //AI实例
    private AIGhost ai;
    private List<MPowerPoint> mPoints;
    
    //玩家实例
    private PlayerGhost player;

    /// <summary>
    /// The player AI is kept, but UpdateAI does nothing until Init and SetMPoints run again.
    /// </summary>
    public void ClearAIGhost()
    {
        ai = null;
        mPoints = null;
    }

    public void UpdateAI(float dt)
    {
        if(mPoints == null || ai == null)
            return;
        
        ai.Update(dt);

        // The player AI is ticked after the opponent, and only while auto battle is on.
        if(player != null)
            player.Update(dt);
    }
}
