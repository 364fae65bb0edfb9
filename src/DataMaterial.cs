/*
 * One material table row with name, quality and exp values, loaded into the DalMaterial dictionary
 * keyed by Id.
 */
using System.Xml.Serialization;

public class DataMaterial
{
    private int id;
    private string name;
    private int quality;
    private int exp;

    public DataMaterial()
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
    public int Quality
    {
        get { return quality; }
        set { quality = value; }
    }
    public int Exp
    {
        get { return exp; }
        set { exp = value; }
    }
}
