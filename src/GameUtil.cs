/*
 * Holds static helpers shared by the game logic. They cover UI calls to the top and game pages,
 * number and time formatting, parsing of underscore and comma strings, and access to the resource,
 * material and power caches. The UI helpers look up a page by its type name and do nothing if that
 * page is not open. The cache helpers fetch a cache by its type name from the CacheManager
 * singleton. The helpers that change data persist it right after the change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameUtil
{
    public static void ShowMessage(string msg, bool isWarning = false)
    {
        TopViewLogic topView = (TopViewLogic)BribeTo.UI.BCUIPage.FindPage(typeof(TopViewLogic).Name);
        if(topView != null)
        {
            
            topView.ShowMsg(msg, isWarning);
        }
    }
    public static void ShowWaiting (string txt)
    {
        TopViewLogic topView = (TopViewLogic)BribeTo.UI.BCUIPage.FindPage(typeof(TopViewLogic).Name);
        if (topView != null)
        {
            topView.ShowWaiting(txt);
        }
    }
    public static void HideWaiting()
    {
        TopViewLogic topView = (TopViewLogic)BribeTo.UI.BCUIPage.FindPage(typeof(TopViewLogic).Name);
        if (topView != null)
        {
            topView.HideWaiting();
        }
    }
    public static void ShowTop(bool isShow)
    {
        TopViewLogic topView = (TopViewLogic)BribeTo.UI.BCUIPage.FindPage(typeof(TopViewLogic).Name);
        if (topView != null)
        {
            topView.ShowTop(isShow);
        }
    }
    /// <summary>
    /// Loads the prefab at Prefabs/Comp/&lt;name&gt; from Resources, so a missing prefab makes
    /// Instantiate fail. The world position passed to Instantiate is replaced by pos, which is
    /// applied as a local position under parent.
    /// </summary>
    public static GameObject CreateComp(string name,Transform parent,Vector3 pos = default)
    {
        GameObject comp = GameObject.Instantiate(Resources.Load("Prefabs/Comp/"+name) as GameObject, new Vector3(0, 0, 0), Quaternion.identity, parent);
        comp.transform.localPosition = pos;
        return comp;
    }
    /// <summary>
    /// Integer division truncates before the scaling. For example, 123456 gives 1234 * 0.01, which
    /// shows as 12.34万, and 123456789 gives 123 * 0.01, which shows as 1.23亿. Negative numbers are
    /// always below 10000, so they print as they are.
    /// </summary>
    public static string NumToString(long num)
    {
        if(num < 10000)
        {
            return num.ToString();
        }
        else if (num > 100000000)
        {
            return System.Math.Round(num / 1000000 * 0.01,2).ToString() + "亿";
         
        }
        else
        {
            return System.Math.Round((num / 100) * 0.01,2).ToString() + "万";
        }
    }
    /// <summary>
    /// The number is first rounded to a whole number. In the 亿 branch, num / 1000000 is rounded
    /// rather than truncated, while the 万 branch truncates through the long cast, as the long
    /// overload does.
    /// </summary>
    public static string NumToString(double num)
    {
        num = System.Math.Round(num, 0);
        if (num < 10000)
        {
            return num.ToString();
        }
        else if (num > 100000000)
        {
            return System.Math.Round(System.Math.Round(num / 1000000,0) * 0.01, 2).ToString() + "亿";
        }
        else
        {
            return System.Math.Round(((long)num / 100) * 0.01, 2).ToString() + "万";
        }
    }

    /// <summary>
    /// Each comma-separated entry must have at least three '_' parts: type, ID and count. Fewer
    /// parts or non-numeric text makes it throw.
    /// </summary>
    public static List<Res> resToArray(string res)
    {
        List<Res> result = new List<Res>();
        var splits = res.Split(',');   //_1_200
        foreach(var str in splits)
        {
            Res temp = new Res();
            var subStrs = str.Split('_');
            temp.Type = int.Parse(subStrs[0]);
            temp.ID = int.Parse(subStrs[1]);
            temp.Count = int.Parse(subStrs[2]);
            result.Add(temp);
        }
        return result;
    }
    /// <summary>
    /// Unity's integer Range excludes max, so the result is in [min, max).
    /// </summary>
    public static int RandomNumber(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }
    //convert 1_2,2_3,3_4,4_5 to [2,3,4,5]

    public static int[] AttrStrToArray(string attrStr)
    {
        var splits = attrStr.Split(',');
        var result = new int[splits.Length];
        foreach(var str in splits)
        {
            var subStrs = str.Split('_');
            var index = int.Parse(subStrs[0]);
            var value = int.Parse(subStrs[1]);
            result[index - 1] = value;
        }
        return result;
    }
    public static long NowTick()
    {
        return GetTick() / 1000;
    }
    /// <summary>
    /// Returns milliseconds since the Unix epoch in UTC. A tick is 100 ns, so dividing by 10000
    /// gives milliseconds. NowTick turns this into seconds.
    /// </summary>
    public static long GetTick()
    {
        DateTime now = DateTime.Now;
        now = now.ToUniversalTime();
        return (now.Ticks - 621355968000000000) / 10000;
    }
    /// <summary>
    /// Returns the same epoch offset as GetTick but in whole seconds, after converting the local
    /// time to UTC.
    /// </summary>
    public static long TimeTick(DateTime time)
    {
        DateTime value = time.ToUniversalTime();
        return (value.Ticks - 621355968000000000) / 10000000;
    }
    //秒　转换 时分秒
    public static int[] SecToHour(int sec)
    {
        var minToSec = 60;
        var hourToSec = minToSec * 60;
        var hour = Mathf.FloorToInt(sec / hourToSec);
        sec = sec - hour * hourToSec;
        var min = Mathf.FloorToInt(sec / minToSec);
        sec = sec - min * minToSec;
        return new int[] { hour, min, sec };
    }
    public static string SecToHourStr(int sec,bool ignoreHour = false)
    {
        var result = SecToHour(sec);
        var msStr = AddZero(result[1]) + ":" + AddZero(result[2]);
        if(ignoreHour)
        {
            return msStr;
        }
        return AddZero(result[0]) + ":" + msStr;
    }
    public static string AddZero(int num)
    {
        if(num >= 10)
        {
            return num.ToString();
        }
        return "0" + num;
    }
    /// <summary>
    /// Counts the seconds until the next local midnight: the epoch seconds of today's midnight plus
    /// 86400, minus now. At 22:30:00 that is 5400 seconds, shown as 1小时30分钟.
    /// </summary>
    public static string ZeroHourTime(bool useSec = false)
    {
        var nowTick = NowTick();
        var nextZeroHourSec = Convert.ToInt32(TimeTick(DateTime.Today) + 24 * 60 * 60 - nowTick);
        var hourStr = SecToHour(nextZeroHourSec);
        var msg = "";
        msg = hourStr[0] + "小时" + hourStr[1] + "分钟";
        if (useSec)
        {
            msg += hourStr[2] + "秒";
        }
        return msg;
    }
    //获取字符串的第一个字
    public static string GetFirstStrFromLongStr(string longStr)
    {
        return longStr.Substring(0, 1);
    }
    /// <summary>
    /// ///////////带颜色的文本
    /// </summary>
    public static string TextToRichText(string txt,string color)
    {
        var rt = "<color=" + color + ">" + txt + "</color>";
        return rt;
    }

    /// <summary>
    /// quality indexes ConstDefine.QualityColors directly, so it must be a valid index into that
    /// table.
    /// </summary>
    public static string TextToRichText(string txt, int quality)
    {
        var color = ConstDefine.QualityColors[quality];
        var rt = "<color=" + color + ">" + txt + "</color>";
        return rt;
    }
    //判断库存
    public static bool HasEnough(int id, long need)
    {
        var cache = (CacheResource)Singleton<CacheManager>.Instance.GetCache(typeof(CacheResource).Name);
        return cache.HasEnough(id, need);
    }
    public static void AddResourceCount(int id,long count)
    {
        var cache = (CacheResource)Singleton<CacheManager>.Instance.GetCache(typeof(CacheResource).Name);
        cache.AddResourceCount(id, count);
        cache.FastPersist<MResource>();
    }
    public static long GetResourceCount(int id)
    {
        var cache = (CacheResource)Singleton<CacheManager>.Instance.GetCache(typeof(CacheResource).Name);
        return cache.GetResourceCount(id);
    }
    /// <summary>
    /// Adds one material per unit of count, then persists once. A count of zero or less adds
    /// nothing but still persists.
    /// </summary>
    public static void AddMaterial(int id,int count)
    {
        var cache = (CacheMaterial)Singleton<CacheManager>.Instance.GetCache(typeof(CacheMaterial).Name);
        for(var i=0;i<count;i++)
        {
            cache.AddMaterial(id);
        }
        cache.FastPersist<MMaterial>();
    }
    public static void SortArray(List<object> list)
    {
    }
    /// <summary>
    /// Sorts in place in ascending order of Ranking, parsed as an int on each comparison. Because
    /// the comparison is strict, equal ranks keep their order. For example, ranks "3","1","2"
    /// become 1,2,3. It returns the same list it was given.
    /// </summary>
    public static List<MRank> InsertSort(List<MRank> list)
    {
        for (var i = 1; i < list.Count; i++)
        {
            var tmp = list[i];
            var j = i;
            while (j > 0 && int.Parse(list[j - 1].Ranking) > int.Parse(tmp.Ranking))
            {
                list[j] = list[j - 1];
                j--;
            }
            //在正确的位置放消数
            list[j] = tmp;
        }
        return list;
    }
    public static void SwitchGamePage(int index)
    {
        GameViewLogic gameView = (GameViewLogic)BribeTo.UI.BCUIPage.FindPage(typeof(GameViewLogic).Name);
        if(gameView != null)
        {
            gameView.SwitchGamePage(index);
        }
    }
    /// <summary>
    /// str is "type_amount". The type is used as the resource id, so the amount is added and
    /// persisted through AddResourceCount.
    /// </summary>
    public static void GetReward(string str)
    {
        var d = str.Split('_');
        var type = int.Parse(d[0]);
        var num = int.Parse(d[1]);
        AddResourceCount(type, num);
    }
    public static string GetDesc(string str)
    {
        // The type from "type_amount" indexes this table directly, so only types 0 to 4 are valid.
        var nameList = new string[] { "", "人口", "齿轮", "金币", "钻石" };
        var d = str.Split('_');
        var type = int.Parse(d[0]);
        var num = int.Parse(d[1]);
        return nameList[type] + "x" + num;
    }
    /// <summary>
    /// True only when the stored state equals POWERSTATE.INUSE. Every other state counts as locked.
    /// </summary>
    public static bool CheckUnlock(int id)
    {
        var cache = (CachePower)Singleton<CacheManager>.Instance.GetCache(typeof(CachePower).Name);
        var result = cache.GetUnlock(id);
        if(result == (int)POWERSTATE.INUSE)
        {
            return true;
        }
        return false;

    }
}
