/*
 * Holds one reward entry, with a type, an ID and a count, as filled in by GameUtil.resToArray.
 */
using UnityEngine;

public class Res
{
    public int Type { get; set; }
    public int ID { get; set; }
    public int Count { get; set; }
}
