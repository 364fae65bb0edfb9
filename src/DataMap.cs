/*
 * One map table row with ids, display strings and a weight, loaded through DalMap, which keys rows
 * by Id.
 */
using System.Xml.Serialization;

public class DataMap
{
    private int id;
    /// <summary>
    /// DalMap.GetDataMapsByExploreId gathers rows by comparing this value, so several rows may
    /// share it.
    /// </summary>
    private int exploreId;
    private int mapId;
    private string name;
    private string res;
    private int eventId;
    private int weight;
    private string dlg;
    private string award;
    private string attr;

    public DataMap()
    {
    }

    /// <summary>
    /// Dictionary key in DalMap; a second row with the same Id makes loading throw.
    /// </summary>
    public int Id
    {
        get { return id; }
        set { id = value; }
    }
    public int ExploreId
    {
        get { return exploreId; }
        set { exploreId = value; }
    }
    public int MapId
    {
        get { return mapId; }
        set { mapId = value; }
    }
    public string Name
    {
        get { return name; }
        set { name = value; }
    }
    public string Res
    {
        get { return res; }
        set { res = value; }
    }
    public int EventId
    {
        get { return eventId; }
        set { eventId = value; }
    }
    public int Weight
    {
        get { return weight; }
        set { weight = value; }
    }
    public string Dlg
    {
        get { return dlg; }
        set { dlg = value; }
    }
    public string Award
    {
        get { return award; }
        set { award = value; }
    }
    public string Attr
    {
        get { return attr; }
        set { attr = value; }
    }
}
