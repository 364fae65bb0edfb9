/*
 * One black-market table row; DalBalckMarket keys rows by Id and uses Weight as each row's
 * relative chance in its random draw.
 */
using System.Xml.Serialization;

public class DataBlackMarket
{
    private int id;
    private string reward;
    private int weight;

    public DataBlackMarket()
    {
    }

    public int Id
    {
        get { return id; }
        set { id = value; }
    }
    public string Reward
    {
        get { return reward; }
        set { reward = value; }
    }
    public int Weight
    {
        get { return weight; }
        set { weight = value; }
    }
}
