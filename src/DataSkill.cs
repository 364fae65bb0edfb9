/*
 * One skill table row with name, effect and description text plus integer add and cost values.
 */
using System.Xml.Serialization;

public class DataSkill
{
    /// <summary>
    /// Serves as the DalSkill dictionary key, so it must be unique across rows.
    /// </summary>
    private int id;
    private string name;
    private string effect;
    private string desc;
    private int add;
    private int cost;

    public DataSkill()
    {
    }

    public int Id
    {
        get { return id; }
        set { id = value; }
    }
    public string Name
    {
        get { return name; }
        set { name = value; }
    }
    public string Effect
    {
        get { return effect; }
        set { effect = value; }
    }
    public string Desc
    {
        get { return desc; }
        set { desc = value; }
    }
    public int Add
    {
        get { return add; }
        set { add = value; }
    }
    public int Cost
    {
        get { return cost; }
        set { cost = value; }
    }
}
