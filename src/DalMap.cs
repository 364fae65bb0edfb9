/*
 * Loads DataMap rows keyed by Id and answers lookups by id, for the full list, or for all rows
 * sharing an ExploreId.
 */
using System.Collections.Generic;

public class DalMap : BaseDal
{
    private Dictionary<int, DataMap> dicts = new Dictionary<int, DataMap>();

    public DalMap()
    {
        List<DataMap> list = Singleton<DataManager>.Instance.GetDatas<DataMap>("DataMap");
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i].Id;
            // A repeated Id makes Add throw while loading.
            dicts.Add(key, list[i]);
        }
    }

    public List<DataMap> GetDatas()
    {
        List<DataMap> dels = new List<DataMap>();

        foreach (KeyValuePair<int, DataMap> kvp in dicts)
        {
            dels.Add(kvp.Value);
        }

        return dels;
    }

    public DataMap GetDataById(int id)
    {
        DataMap del = null;
        dicts.TryGetValue(id, out del);
        return del;
    }

    /// <summary>
    /// Scans every row and returns an empty list, not null, when no row has this ExploreId.
    /// </summary>
    public List<DataMap> GetDataMapsByExploreId(int exploreId)
    {
        List<DataMap> dels = new List<DataMap>();

        foreach (KeyValuePair<int, DataMap> kvp in dicts)
        {
            if (kvp.Value.ExploreId == exploreId)
            {
                dels.Add(kvp.Value);
            }
        }

        return dels;
    }
}
