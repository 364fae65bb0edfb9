/*
 * Runs the endless mode's economy: gear and energy production rates, skill upgrades, skill
 * cooldowns, double time, pass progression and reset rewards. State lives in CacheEndless and
 * CacheSkill, with skill settings from DalSkill. Init must run before any other member, because
 * every method reads those fields, and onUpdate and Solicit also call into the view passed there,
 * which Clear sets to null. onUpdate works as a scheduler: each block compares GetTick() with its
 * own last-run tick and interval. Rates are built from GetResetAdd, skill levels and the
 * double-time flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BribeTo.DB;
using BribeTo.UI;
using UnityEngine.UI;

public class EndlessManager : Singleton<EndlessManager>
{

    /// <summary>
    /// Starting at -1 makes the first onUpdate run this block at once; the display, persist and
    /// colored-star checks start the same way.
    /// </summary>
    private long checkAddTick = -1;
    private float checkAddInterval = 100f; //齿轮计算频率

    private long updateTick = -1;
    private float updateInterval = 1000f;   //更新显示频率

    private long checkPersist = -1;
    private float persistInterval = 5000f;

    /// <summary>
    /// Set to the tick at construction, so the first ad check waits a full interval instead of
    /// running on the first update.
    /// </summary>
    private long checkAdsTick = GameUtil.GetTick();
    private float checkAdsInterval = 60000f;

    private long checkStarTick = -1;
    /// <summary>
    /// Changed by GetGearAddSpeed: 600 while skill 1 is active, otherwise 2000.
    /// </summary>
    private float checkStarInterval = 2000f;    //创建彩色星百分百频率

    private long checkStar2Tick = GameUtil.GetTick();
    private float checkStar2Interval = 20000f;

    private CacheEndless cacheEndless;
    private CacheSkill cacheSkill;

    private DalSkill dalSkill;

    private EndlessViewLogic logic;


    public void Init(EndlessViewLogic logic)
    {

        cacheEndless = (CacheEndless)CacheManager.Instance.GetCache(typeof(CacheEndless).Name);
        cacheSkill = (CacheSkill)CacheManager.Instance.GetCache(typeof(CacheSkill).Name);

        dalSkill = (DalSkill)DataManager.Instance.GetDal(typeof(DalSkill).Name);

        this.logic = logic;

    }

    public void Clear()
    {
        this.logic = null;
    }

    //技能一键升级
    public void SkillUpgradeMax(int skillId)
    {

        double cost = GetUpgradeCost(skillId);

        // times is only an upper bound taken at the first cost, since each level raises the cost;
        // the loop re-checks energy each time.
        int times = (int)(GetEndlessData().Energy / cost);

        // With energy below the first cost nothing changes and nothing is persisted.
        if (times <= 0)
        {
            GameUtil.ShowMessage("能量不足");
            return;
        }

        for (int i = 0; i < times; i++)
        {

            // With config Cost 100, skill id below 4, level 0 and energy 1000, times is 10, but
            // after one upgrade the cost becomes 1000 while 900 energy is left, so the loop stops
            // after a single level.
            cost = GetUpgradeCost(skillId);
            if (!EnergyIsEnough(cost))
            {
                break;
            }
            int oldLvl = this.cacheSkill.GetSkill(skillId).Level;

            this.cacheEndless.AddEndlessEnergy(-cost);
            this.cacheSkill.SetLevel(skillId, oldLvl + 1);


        }

       GameUtil.ShowMessage("一键升级完成");

        // Both caches are persisted once after the loop, not per level.
        this.cacheEndless.FastPersist<MEndless>();
        this.cacheSkill.FastPersist<MSkill>();

    }

    //技能升级
    public void SkillUpgrade(int skillId)
    {

        int oldLvl = this.cacheSkill.GetSkill(skillId).Level;
        double cost = GetUpgradeCost(skillId);

        if(!EnergyIsEnough(cost))
        {
            GameUtil.ShowMessage("能量不足");
            return;
        }

        // Each cache is persisted right after it changes.
        this.cacheEndless.AddEndlessEnergy(-cost);
        this.cacheEndless.FastPersist<MEndless>();

        this.cacheSkill.SetLevel(skillId, oldLvl + 1);
        this.cacheSkill.FastPersist<MSkill>();


    }

    //获取技能升级花费
    public double GetUpgradeCost(int skillId)
    {

        int skillLevel = this.cacheSkill.GetSkill(skillId).Level;

        MSkill mSkill = this.GetSkillById(skillId);
        DataSkill dSkill = this.GetSkillConfById(skillId);

        float constValue = 10f;

        if(skillId >= 4)
        {
            constValue = 1.1f;
        }

       // Cost grows as Cost * 10^level for ids below 4 and Cost * 1.1^level from 4 on, e.g. Cost
       // 50 at level 2 gives 5000 or 61; the level read into skillLevel is unused.
       return Math.Round(dSkill.Cost * Mathf.Pow(constValue, mSkill.Level), 0); ;
    }

    //技能能量是否足够
    public bool EnergyIsEnough(double cost)
    {

        // True also when energy exactly equals the cost.
        return GetEndlessData().Energy >= cost ? true : false;

    }

    //技能释放
    public void UseSkill(int skillId)
    {

        // There are four outcomes: an unlearned skill shows a message; a cooling skill opens
        // SkillColdViewLogic; an instant skill pays out and starts a 300 cooldown; any other skill
        // gets a 330 cooldown.
        MSkill mSkill = this.GetSkillById(skillId);

        if(mSkill.Level <= 0)
        {
            GameUtil.ShowMessage("尚未学习该技能");
            return;
        }

        long now = GameUtil.NowTick();

        // Cold holds an absolute NowTick value, and the skill counts as cooling while that value
        // is not in the past.
        if(mSkill.Cold >= now)
        {
            BCUIPage.ShowPage<SkillColdViewLogic>(skillId);
            return;
        }

        // Effect is '_'-separated, and a first field of 2 marks an instant skill; int.Parse throws
        // if the field is not numeric.
        if(int.Parse(GetSkillConfById(skillId).Effect.Split('_')[0]) == 2) //瞬间技能
        {

            //获取技能效果
            int skillEffect = this.GetSkillEffect(skillId);

            //增加齿轮
            double gearSum = this.GetGearAddSpeed(true) * 60f * skillEffect;
            this.cacheEndless.AddEndlessGear(gearSum);

            //增加能量
            double energySum = this.GetEnergyAddSpeed(true) * 60f * skillEffect;
            this.cacheEndless.AddEndlessEnergy(energySum);

            //改变技能冷却时间
            this.startCold(skillId);
            return;

        }

        // A cooldown of 330 exceeds the 300 threshold checked in Solicit and GetGearAddSpeed, so a
        // timed skill's multiplier applies while more than 300 remains, then the last 300 act only
        // as cooldown.
        int skillColdVal = 330;

        this.cacheSkill.SetCold(skillId, now + skillColdVal);
        this.cacheSkill.FastPersist<MSkill>();

    }

    //设置技能完成
    public void SetSkillComplete(int skillId)
    {
        // Cold 0 ends both the active window and the cooldown, since 0 is below any current tick.
        this.cacheSkill.SetCold(skillId, 0);
        this.cacheSkill.FastPersist<MSkill>();
    }


    //获取技能当前效果
    public int GetSkillEffect(int skillId)
    {

        DataSkill dSkill = this.GetSkillConfById(skillId);
        // The second Effect field is the base value; for example base 5, Add 1 and level 3 give 8.
        int skillInitVal = int.Parse(dSkill.Effect.Split('_')[1]);

        MSkill mSkill = this.GetSkillById(skillId);

        return skillInitVal + mSkill.Level * dSkill.Add;

    }


    //请愿
    public void Solicit()
    {

        long now = GameUtil.NowTick();

        //计算齿轮
        double gearSum = Math.Round(20f * GetResetAdd() / 100, 0);

        MSkill mSkill = GetSkillById(4);
        // For example, skill 4 at level 2 gives 60, double time makes 120, and an active skill 3
        // with effect 5 makes 600, which also credits 60 energy.
        gearSum *= mSkill.Level + 1;

        //双倍计算
        if (isDouble() == true)
        {
            gearSum *= 2;
        }

        if ((GetSkillById(3).Cold - now) > 300)
        {
            int skillEffect = GetSkillEffect(3);
            gearSum *= skillEffect;
        }

        //播放飞入动画
        this.logic.PlaySolictAction((long)gearSum);

        //记录齿轮
        this.cacheEndless.AddEndlessGear(gearSum);

        //计算经验
        double expSum = gearSum / 10;

        //记录经验
        this.cacheEndless.AddEndlessEnergy(expSum);
    }



    //齿轮计算
    public double GetGearAddSpeed(bool ignoreSkill = false)
    {

        long now = GameUtil.NowTick();

        //计算初始齿轮
        double gearSum = Math.Round(200f * GetResetAdd() / 100, 0);

       MSkill mSkill = GetSkillById(5);
       // Skill 5 scales gear here and energy in GetEnergyAddSpeed.
       gearSum *= mSkill.Level + 1;

        if (isDouble() == true)
        {
            gearSum *=2;
        }

        // Returning here skips the checkStarInterval update, so only calls with ignoreSkill false,
        // such as the one in onUpdate, change the star frequency.
        if (ignoreSkill)
        {
            return gearSum;
        }

        if ((GetSkillById(1).Cold - now) > 300)
        {
            int skillEffect = GetSkillEffect(1);
            gearSum *= skillEffect;
            // While skill 1 is active, colored stars are checked every 600 instead of 2000.
            this.checkStarInterval = 600;
        }
        else
        {
            this.checkStarInterval = 2000;
        }

        return gearSum;
    }


    //能量计算
    public double GetEnergyAddSpeed(bool ignoreSkill = false)
    {

        long now = GameUtil.NowTick();

        //计算初始能量
        double energySum = Math.Round(20f * GetResetAdd() / 100, 0);

        MSkill mSkill = GetSkillById(5);
        energySum *= mSkill.Level + 1;

        //双倍计算
        if (isDouble() == true)
        {
            energySum *= 2;
        }

        if (ignoreSkill)
        {
            return energySum;
        }
        // Here a remaining cooldown of exactly 300 still counts as active, unlike the gear check.
        if ((GetSkillById(1).Cold - now) >= 300)
        {
            int skillEffect = GetSkillEffect(1);
            energySum *= skillEffect;
        }
        return energySum;
    }


    public List<DataSkill> GetSkillConfs()
    {
        return this.dalSkill.GetDatas();
    }

    public DataSkill GetSkillConfById(int skillId)
    {
        return this.dalSkill.GetDataById(skillId);
    }

    public List<MSkill> GetAllSkillDatas()
    {
        return this.cacheSkill.GetMSkills();
    }

    public MSkill GetSkillById(int id)
    {
        return this.cacheSkill.GetSkill(id);
    }

    public MEndless GetEndlessData()
    {
        return this.cacheEndless.GetEndless();
    }


    public double GetEnemyGear()
    {

        //判断关卡
        MEndless mEndless = this.GetEndlessData();

        // Each pass multiplies the target: passes 1–9 by 2.2, 10–25 by 1.3×2, 26–39 by 1.6×2,
        // 40–59 by 1.9×2, 60–79 by 5, 80–99 by 7, and 100 on by 10. Pass 0 gives 30000, and pass 2
        // gives 30000 × 2.2 × 2.2 = 145200.
        long baseGear = 30000;
        long gearPow = 2;
        float initNumber = 2.2f;
        int curPass = mEndless.CurPass;
        double enemyGear = baseGear;

        for (int i = 1; i <= curPass; i++)
        {

            if (i < 10)
            {
                enemyGear *= initNumber;
            }
            else if (i >= 10 && i <= 25)
            {
                enemyGear *= (1.3f * gearPow);
            }
            else if (i >= 25 && i < 40)
            {
                enemyGear *= (1.6f * gearPow);
            }
            else if (i >= 40 && i < 60)
            {
                enemyGear *= 1.9f * gearPow;
            }
            else if (i >= 60 && i < 80)
            {
                enemyGear *= 5f;
            }
            else if (i >= 80 && i < 100)
            {
                enemyGear *= 7f;
            }
            else if (i >= 100)
            {
                enemyGear *= 10;
            }

        }

        // A product past double range becomes positive infinity, which passes this test and is
        // clamped to double.MaxValue.
        if(enemyGear >= double.MaxValue)
        {
            enemyGear = double.MaxValue;
        }

        return enemyGear;

    }

    //是否双倍
    public bool isDouble()
    {

        // Any positive remaining time counts as double.
        if (this.cacheEndless.GetDoubleTime() > 0)
        {
            return true;
        }
        return false;

    }

    //设置双倍
    public void setDouble()
    {
        long oldTime = this.cacheEndless.GetDoubleTime();
        int doubleTime = 60 * 60;
        // Adds an hour's worth of units to whatever remains, so grants stack.
        this.cacheEndless.SetDoubleTime(oldTime + doubleTime);
    }


    //获取双倍剩余时间
    public long GetDoubleTime()
    {
       return this.cacheEndless.GetDoubleTime();
    }

    //消除星星
    public double CompStarClick()
    {

        // A star click credits one base energy rate, without the skill 1 multiplier, and returns
        // it for display.
        double energy = GetEnergyAddSpeed(true);

        this.cacheEndless.AddEndlessEnergy(energy);

        return energy;

    }

    //翅膀广告获取
    public double GetWingAdsAward()
    {
        double energyAdd = GetEnergyAddSpeed(true);

        int time = 20 * 60;

        // CurPass / 10 is integer division: pass 25 gives (2 + 1) × 1200 = 3600 rate units, so a
        // base rate of 20 pays 72000.
        time = ((GetEndlessData().CurPass / 10) + 1) * 20 * 60; 

        return energyAdd * time;
    }

    public void AddWingAdsAward()
    {
        double award = GetWingAdsAward();
        this.cacheEndless.AddEndlessEnergy(award);
    }

    //重置关卡
    public void ResetEndless()
    {

        MEndless mEndless = GetEndlessData();

        // The pass values are read before the caches are reset, and the award is computed from
        // these saved values.
        int curPass = mEndless.CurPass;
        int maxPass = mEndless.MaxPass;

        this.cacheEndless.ResetEndless();
        this.cacheSkill.ResetSkill();

        long goldAward = GetResetAward(curPass, maxPass);

        GameUtil.AddResourceCount((int)RESOURCETYPE.Gold, goldAward);
        // The pass is recorded after the award is computed, so only later resets at the same pass
        // get the lower rate.
        this.cacheEndless.AddResetPass(curPass);

        // Notifies listeners that currency changed after the gold was added.
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate));

    }

    //重置奖励
    public long GetResetAward(int curPass, int maxPass)
    {

        // The award is rate × curPass³: a first reset at pass 5 gives 3000 × 125 = 375000, and a
        // repeat at pass 5 gives 150 × 125 = 18750.
        long award = 3000;

        string resetPasses = this.cacheEndless.GetResetPass();
        if (string.IsNullOrEmpty(resetPasses))
        {
            return award *(long)Mathf.Pow(curPass, 3);
        }
        else
        {
            // The reset history is a '_'-separated list of pass numbers, compared as strings.
            foreach (string s in resetPasses.Split('_'))
            {
                if (s == curPass.ToString())
                {
                    award = 150;
                    break;
                }
            }
        }
        return award * (long)Mathf.Pow(curPass, 3);
    }

    public float GetResetAdd()
    {
        // Returns a percentage base of 100 plus the stored bonus, which the rate formulas divide
        // by 100.
        return 100 + this.cacheEndless.GetResetAdd();
    }

    public float CalResetAdd(int pass)
    {

        // The bonus doubles per pass around pass 8: pass 7 gives 30, pass 8 gives 60, pass 10
        // gives 240.
        return 60f * Mathf.Pow(2, pass - 8);

    }


    //引擎层驱动
    public void onUpdate(float dt)
    {

        // Scheduling uses GetTick, while skill cooldowns compare against NowTick.
        long now = GameUtil.GetTick();

        //齿轮加速计算
        if (now - checkAddTick >= checkAddInterval)
        {

            checkAddTick = now;

            //齿轮计算
            double gearAdd = GetGearAddSpeed() / 10;
            
            //能量计算
            double energyAdd = GetEnergyAddSpeed() / 10;

            //自动产生齿轮
            this.logic.PlayAutoAction(gearAdd);
            this.cacheEndless.AddEndlessGear(gearAdd);

            //加入能量
            this.cacheEndless.AddEndlessEnergy(energyAdd);

            MEndless mEndless = GetEndlessData();

            this.logic.UpdateGear(mEndless);
            this.logic.UpdateEnergy(mEndless);

            //齿轮自动晋级判断
            if (mEndless.Gear >= GetEnemyGear())
            {
                this.cacheEndless.NextPass();
                mEndless = GetEndlessData();
                this.logic.UpdatePass(mEndless);
            }

        
        }


        //显示更新
         if(now - updateTick >= updateInterval)
        {

            updateTick = now;

            // Double time drops by one each time the display interval fires.
            this.checkDoubleTime();
            this.logic.UpdateSkills();
            this.logic.UpdateAddSpeed();
            this.logic.UpdateDoubleSpeed();
 

        }



        //数据持久化
        if (now - checkPersist >= persistInterval)
        {

            checkPersist = now;

            // Only CacheEndless is saved on this timer; skill changes are persisted where they
            // happen.
            this.cacheEndless.FastPersist<MEndless>();

        }


        //广告状态检查
        if (now - checkAdsTick >= checkAdsInterval)
        {

            checkAdsTick = now;

            // After the first ad check, the interval is re-rolled from 60 to 150 thousand each
            // time.
            checkAdsInterval = GameUtil.RandomNumber(60, 150) * 1000;

            this.logic.CreateCompAds();

        }



        //彩色星检查
        if (now - checkStarTick >= checkStarInterval)
        {

            checkStarTick = now;

            this.checkCreateStar();

        }

        //小星星检查
        if (now - checkStar2Tick >= checkStar2Interval)
        {

            checkStar2Tick = now;

            // The small-star interval is re-rolled from 20 to 40 thousand after each spawn.
            checkStar2Interval = GameUtil.RandomNumber(20, 40) * 1000;

            this.logic.CreateCompStar2();

        }

    }
    //检查双倍时间
    private void checkDoubleTime()
    {

        long doubleTime = this.cacheEndless.GetDoubleTime();

        if (doubleTime <= 0)
        {
            return;
        }

        // Stops at 0 and is never decremented below it.
        this.cacheEndless.SetDoubleTime(doubleTime - 1);

    }

    //检查消除星星
    private void checkCreateStar()
    {

        this.logic.CreateCompStar();

    }


    //开始冷却
    private void startCold(int skillId)
    {

        long now = GameUtil.NowTick();

        // Leaves an existing cooldown untouched rather than extending it.
        if (GetSkillById(skillId).Cold >= now)
        {
            return;
        }

        // Instant skills cool for 300, so with Cold - now starting at 300 they never pass the >
        // 300 activity test.
        int skillColdVal = 300;

        this.cacheSkill.SetCold(skillId, now + skillColdVal);
        this.cacheSkill.FastPersist<MSkill>();

    }

    public EndlessManager()
    {
    }
}
