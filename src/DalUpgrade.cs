/*
 * Loads DataUpgrade rows into a dictionary keyed by Id, then hands them out as a fresh list or
 * singly by id.
 */
using System.Collections.Generic;

public class DalUpgrade : BaseDal
{
    private Dictionary<int, DataUpgrade> dicts = new Dictionary<int, DataUpgrade>();

    public DalUpgrade()
    {
        List<DataUpgrade> list = Singleton<DataManager>.Instance.GetDatas<DataUpgrade>("DataUpgrade");
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i].Id;
            // Add throws if two upgrade rows share an Id, which stops loading.
            dicts.Add(key, list[i]);
        }
    }

    public List<DataUpgrade> GetDatas()
    {
        List<DataUpgrade> dels = new List<DataUpgrade>();

        foreach (KeyValuePair<int, DataUpgrade> kvp in dicts)
        {
            dels.Add(kvp.Value);
        }

        return dels;
    }

    public DataUpgrade GetDataById(int id)
    {
        DataUpgrade del = null;
        dicts.TryGetValue(id, out del);
        return del;
    }
}
