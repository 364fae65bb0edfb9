/*
 * One power table row with text and integer fields; DalPower keys rows by Id and returns them as
 * stored.
 */
using System.Xml.Serialization;

public class DataPower
{
    private int id;
    private string name;
    /// <summary>
    /// Count is held as a string while Speed and Add are integers, so numeric use of Count means
    /// parsing it first.
    /// </summary>
    private string count;
    private int speed;
    private int add;
    private string award;
    private string occupy;
    private int aI;

    public DataPower()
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
    public string Count
    {
        get { return count; }
        set { count = value; }
    }
    public int Speed
    {
        get { return speed; }
        set { speed = value; }
    }
    public int Add
    {
        get { return add; }
        set { add = value; }
    }
    public string Award
    {
        get { return award; }
        set { award = value; }
    }
    public string Occupy
    {
        get { return occupy; }
        set { occupy = value; }
    }
    public int AI
    {
        get { return aI; }
        set { aI = value; }
    }
}
