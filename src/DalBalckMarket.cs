using System.Collections.Generic;

/// <summary>
/// Black-market table keyed by Id, with a weighted random pick.
/// </summary>
public class DalBalckMarket : BaseDal
{
    private Dictionary<int, DataBlackMarket> dicts = new Dictionary<int, DataBlackMarket>();

    public DalBalckMarket()
    {
        List<DataBlackMarket> list = Singleton<DataManager>.Instance.GetDatas<DataBlackMarket>("DataBlackMarket");
        for (int i = 0; i < list.Count; i++)
        {
            int key = list[i].Id;
            // Dictionary.Add throws on a repeated Id, so the table's ids must be unique.
            dicts.Add(key, list[i]);
        }
    }

    public List<DataBlackMarket> GetDatas()
    {
        List<DataBlackMarket> dels = new List<DataBlackMarket>();

        foreach (KeyValuePair<int, DataBlackMarket> kvp in dicts)
        {
            dels.Add(kvp.Value);
        }

        return dels;
    }

    public DataBlackMarket GetDataById(int id)
    {
        DataBlackMarket del = null;
        dicts.TryGetValue(id, out del);
        return del;
    }

    /// <summary>
    /// Needs at least one row. Example: weights 5, 3, 2 give a sum of 10 and rolls 0 to 9. A roll of
    /// 7 passes the first row (7 &gt;= 5, leaving 2) and lands on the second (2 &lt; 3).
    /// </summary>
    public DataBlackMarket GetRandomData()
    {
        int maxWeght = 0;
        List<DataBlackMarket> allItems = GetDatas();
        for (int i = 0; i < allItems.Count; i++)
        {
            DataBlackMarket item = allItems[i];
            maxWeght += item.Weight;
        }
        int curWeight = GameUtil.RandomNumber(0, maxWeght);
        for (int i = 0; i < allItems.Count; i++)
        {
            if (curWeight < allItems[i].Weight)
            {
                return allItems[i];
            }
            curWeight -= allItems[i].Weight;
        }
        // Fallback when no row claims the roll.
        return allItems[0];
    }
}
