/*
 * One exploration table row holding an id plus name, description and unlock strings; DalExplore
 * keys rows by Id, which must be unique.
 */
using System.Xml.Serialization;

public class DataExplore
{
    private int id;
    private string name;
    private string desc;
    private string unlock;

    public DataExplore()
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
    public string Desc
    {
        get { return desc; }
        set { desc = value; }
    }
    public string Unlock
    {
        get { return unlock; }
        set { unlock = value; }
    }
}
