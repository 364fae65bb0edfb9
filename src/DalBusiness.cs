/*
 * Loads the DataBusiness rows into a dictionary keyed by Id and serves them as a full list, by id,
 * or as six random picks.
 */
using System;
using System.Collections.Generic;

public class DalBusiness : BaseDal
{
    private Dictionary<int, DataBusiness> dicts = new Dictionary<int, DataBusiness>();

    public DalBusiness()
    {
        List<DataBusiness> list = Singleton<DataManager>.Instance.GetDatas<DataBusiness>("DataBusiness");
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i].Id;
            // Dictionary.Add throws on a repeated Id, so ids in the table must be unique.
            dicts.Add(key, list[i]);
        }
    }

    public List<DataBusiness> GetDatas()
    {
        List<DataBusiness> dels = new List<DataBusiness>();

        foreach (KeyValuePair<int, DataBusiness> kvp in dicts)
        {
            dels.Add(kvp.Value);
        }

        return dels;
    }

    public DataBusiness GetDataById(int id)
    {
        DataBusiness del = null;
        dicts.TryGetValue(id, out del);
        return del;
    }

    public List<DataBusiness> GetSixDatas()
    {
        List<DataBusiness> datas = new List<DataBusiness>();
        List<DataBusiness> allDatas = GetDatas();
        // Each of the six picks is drawn independently, so the same row can appear more than once;
        // the table must hold at least one row.
        for (int i = 0; i < 6; i++)
        {
            int index = GameUtil.RandomNumber(0, allDatas.Count);
            datas.Add(allDatas[index]);
        }
        return datas;
    }
}
