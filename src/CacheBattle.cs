/*
 * Keeps the battle speed in table "new_battle" under key "1". When that record is missing it is
 * created with speed 1 and persisted at once, so getBattleObj can assume it exists.
 */
using BribeTo.DB;

/// <summary>
/// 战斗的缓存
/// </summary>
public class CacheBattle : DBCache
{
    public CacheBattle()
    {
        Init("new_battle");
        
        //创建战斗数据
        this.LoadFromDB<MBattle>();
        if (!dbObjs.ContainsKey("1"))
        {
            addBattleObj();
            this.FastPersist<MBattle>();
        }
    }

    private DBObj<MBattle> getBattleObj()
    {
        return (DBObj<MBattle>) dbObjs["1"];
    }
    
    //添加战斗缓存数据
    private void addBattleObj()
    {
        MBattle tBattle = new MBattle();
        tBattle.Speed = 1;
        var dbObj = NewObjFromTable<MBattle>("1", tBattle);
        AddObj<MBattle>(dbObj);
    }
    
    public void SetBattleSpeed(int speed)
    {
        // Changes only the record in memory; nothing here persists it.
        getBattleObj().Data.Speed = speed;
    }

    public int GetBattleSpeed()
    {
        return getBattleObj().Data.Speed;
    }
}
