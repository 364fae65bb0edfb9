/*
 * Stores a level and cooldown for each skill id on top of the DBCache base, and seeds ids 1 to 5
 * when nothing was loaded. Both setters create a missing entry first, so they accept any id.
 */
using System.Collections.Generic;
using BribeTo.DB;
using UnityEngine;

public class CacheSkill:BribeTo.DB.DBCache
{

    public CacheSkill()
    {
        
        Init ("new_skill");
        LoadFromDB<MSkill> ();

        // A null or empty table after loading counts as a first run: five zeroed entries are added
        // and written out at once.
        if(null == dbObjs || dbObjs.Count <= 0)
        {
            for (int i = 1; i <= 5; ++i)
            {
                addSkillObj(i);
            }
            FastPersist<MSkill>();
        }

    }

    void addSkillObj(int id)
    {

        MSkill m = new MSkill();
        m.Id = id;
        m.Level = 0;
        m.Cold = 0;

        DBObj<MSkill> ao = NewObjFromTable<MSkill>(id.ToString(), m);
        AddObj<MSkill>(ao);
    }

    DBObj<MSkill> getSkillObj(int id)
    {
        // Entries are looked up by the decimal string of the id, the same key addSkillObj passes
        // when creating them.
        string key = id.ToString ();

        object o = null;
        dbObjs.TryGetValue (key, out o);

        return (DBObj<MSkill>)o;
    }

    public MSkill GetSkill(int id)
    {
        if (getSkillObj(id) == null)
        {
            return null;
        }
        return getSkillObj(id).Data;
    }

    public void SetLevel(int id,int level)
    {
        DBObj<MSkill> obj = getSkillObj(id);
        if(obj==null)
        {
            // Creates the entry with level and cooldown 0 before the assignment below sets the
            // level; unlike ResetSkill, nothing here calls a persist method.
            addSkillObj(id);
            obj = getSkillObj(id);
           
        }
        obj.Data.Level = level;
    }

    public void SetCold(int id, long cold)
    {
        DBObj<MSkill> obj = getSkillObj(id);
        if (obj == null)
        {
            addSkillObj(id);
            obj = getSkillObj(id);
        }
        obj.Data.Cold = cold;
    }

    public List<MSkill> GetMSkills()
    {
        List<MSkill> mb = new List<MSkill>();

        foreach (var pair in dbObjs)
        {
            MSkill m = new MSkill();
            m = ((DBObj<MSkill>)(pair.Value)).Data;

            mb.Add(m);
        }

        return mb;
    }
    public void ResetSkill()
    {
        // Touches only ids 1 to 5 and expects them to exist, as the constructor seeds them; higher
        // ids keep their values.
        for (int i=1;i<=5;i++)
        {
            DBObj<MSkill> obj = getSkillObj(i);
            obj.Data.Level = 0;
            obj.Data.Cold = 0;
        }
        FastPersist<MSkill>();

    }
}
