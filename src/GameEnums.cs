/// <summary>
/// A station's state; a held station (State 1) pays gold every second.
/// </summary>
public enum POWERSTATE
{
    INUSE = 1,
}

/// <summary>
/// Shop slots: 1 the gear buff, 2 the gold buff.
/// </summary>
public enum ShopType
{
    CogDaily = 1,
    FirepowerDaily = 2,
}

/// <summary>
/// Resource ids; Baoshi is the gears gained in all, the gear leaderboard's score.
/// </summary>
public enum RESOURCETYPE
{
    Person = 1,
    Gear = 2,
    Gold = 3,
    Diamond = 4,
    Baoshi = 5,
}
