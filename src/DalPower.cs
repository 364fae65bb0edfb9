/*
 * Loads DataPower rows into a dictionary keyed by Id, then hands them out as a fresh list or
 * singly by id.
 */
using System.Collections.Generic;

public class DalPower : BaseDal
{
    private Dictionary<int, DataPower> dicts = new Dictionary<int, DataPower>();

    public DalPower()
    {
        List<DataPower> list = Singleton<DataManager>.Instance.GetDatas<DataPower>("DataPower");
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i].Id;
            dicts.Add(key, list[i]);
        }
    }

    public List<DataPower> GetDatas()
    {
        List<DataPower> dels = new List<DataPower>();

        foreach (KeyValuePair<int, DataPower> kvp in dicts)
        {
            dels.Add(kvp.Value);
        }

        return dels;
    }

    /// <summary>
    /// Returns null rather than throwing when the id is not in the table.
    /// </summary>
    public DataPower GetDataById(int id)
    {
        DataPower del = null;
        dicts.TryGetValue(id, out del);
        return del;
    }
}
