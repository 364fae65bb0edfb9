/*
 * Loads the DataExplore rows into a dictionary keyed by Id and returns them as a list or one row
 * per id, with null for an unknown id.
 */
using System.Collections.Generic;

public class DalExplore : BaseDal
{
    private Dictionary<int, DataExplore> dicts = new Dictionary<int, DataExplore>();

    public DalExplore()
    {
        List<DataExplore> list = Singleton<DataManager>.Instance.GetDatas<DataExplore>("DataExplore");
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i].Id;
            dicts.Add(key, list[i]);
        }
    }

    /// <summary>
    /// Builds a new list on each call, so callers may change it without affecting the dictionary.
    /// </summary>
    public List<DataExplore> GetDatas()
    {
        List<DataExplore> dels = new List<DataExplore>();

        foreach (KeyValuePair<int, DataExplore> kvp in dicts)
        {
            dels.Add(kvp.Value);
        }

        return dels;
    }

    public DataExplore GetDataById(int id)
    {
        DataExplore del = null;
        dicts.TryGetValue(id, out del);
        return del;
    }
}
