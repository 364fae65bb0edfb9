/*
 * Loads DataMaterial rows into a dictionary keyed by Id for full-list and by-id lookups; an
 * unknown id yields null.
 */
using System.Collections.Generic;

public class DalMaterial : BaseDal
{
    private Dictionary<int, DataMaterial> dicts = new Dictionary<int, DataMaterial>();

    public DalMaterial()
    {
        List<DataMaterial> list = Singleton<DataManager>.Instance.GetDatas<DataMaterial>("DataMaterial");
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i].Id;
            // Add throws on a duplicate Id, so the material table needs unique ids.
            dicts.Add(key, list[i]);
        }
    }

    public List<DataMaterial> GetDatas()
    {
        List<DataMaterial> dels = new List<DataMaterial>();

        foreach (KeyValuePair<int, DataMaterial> kvp in dicts)
        {
            dels.Add(kvp.Value);
        }

        return dels;
    }

    public DataMaterial GetDataById(int id)
    {
        DataMaterial del = null;
        dicts.TryGetValue(id, out del);
        return del;
    }
}
