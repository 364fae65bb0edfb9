/*
 * Loads DataSkill rows into a dictionary keyed by Id, then hands them out as a fresh list or
 * singly by id.
 */
using System.Collections.Generic;

public class DalSkill : BaseDal
{
    private Dictionary<int, DataSkill> dicts = new Dictionary<int, DataSkill>();

    public DalSkill()
    {
        List<DataSkill> list = Singleton<DataManager>.Instance.GetDatas<DataSkill>("DataSkill");
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i].Id;
            dicts.Add(key, list[i]);
        }
    }

    /// <summary>
    /// A new list on each call; reordering or removing from it leaves the dictionary unchanged.
    /// </summary>
    public List<DataSkill> GetDatas()
    {
        List<DataSkill> dels = new List<DataSkill>();

        foreach (KeyValuePair<int, DataSkill> kvp in dicts)
        {
            dels.Add(kvp.Value);
        }

        return dels;
    }

    public DataSkill GetDataById(int id)
    {
        DataSkill del = null;
        dicts.TryGetValue(id, out del);
        return del;
    }
}
