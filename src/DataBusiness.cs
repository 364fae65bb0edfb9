/*
 * One business table row with a material id, count and cost; DalBusiness keys rows by Id and can
 * pick six of them at random.
 */
using System.Xml.Serialization;

public class DataBusiness
{
    private int id;
    private int materialId;
    private int count;
    private int cost;

    public DataBusiness()
    {
    }

    public int Id
    {
        get { return id; }
        set { id = value; }
    }
    public int MaterialId
    {
        get { return materialId; }
        set { materialId = value; }
    }
    public int Count
    {
        get { return count; }
        set { count = value; }
    }
    public int Cost
    {
        get { return cost; }
        set { cost = value; }
    }
}
