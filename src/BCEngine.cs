/*
 * Static helpers for the game: string encryption through the EncodeUtil singleton, the device id,
 * a rewarded ad, an Android signing check, GUIDs, and a prefix wrapping used by MEndless to store
 * numbers as strings. EToString puts "enc" before the value's text, and each DTo method drops the
 * first three characters and parses the rest. For example, EToString(12) gives "enc12" and DToInt
 * reads it back as 12.
 */
using System;
using BribeTo.DB;
using BribeTo.UI;
using BribeTo.Util;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public static class BCEngine
{
    #region 加密

    public static string Encode(string pString)
    {
        return Singleton<EncodeUtil>.Instance.RijndaelEncrypt(pString);
    }

    public static string Decode(string pString)
    {
        return Singleton<EncodeUtil>.Instance.RijndaelDecrypt(pString);
    }

    public static void SetKey(string key)
    {
        Singleton<EncodeUtil>.Instance.SetKey(key);
    }

    public static string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    #endregion

    #region 广告SDK

    public static void ShowRewardedAd(Action<ShowResult> action)
    {
        // When no ad is ready nothing is shown and the callback is never called.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions {resultCallback = action};
            Advertisement.Show ("rewardedVideo", options);
        }
    }
    
    #endregion

    #region 安全验证

    /// <summary>
    /// 检查下包名是否正确
    /// </summary>
    /// <returns></returns>
    public static bool CheckPkgIsCorrect()
    {
        // Reaches the Android activity through JNI, so it can run only on an Android player.
        var javaObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        var manager = javaObject.Call<AndroidJavaObject>("getPackageManager");
        var packageName = javaObject.Call<string>("getPackageName");
        
        //获取GET_SIGNATURES静态字段
        var sign = manager.GetStatic<int>("GET_SIGNATURES");
        
        //获得包信息
        var info = manager.Call<AndroidJavaObject>("getPackageInfo", packageName, sign);
        //获得签名数组
        AndroidJavaObject[] signature = info.Get<AndroidJavaObject[]>("signatures");
        // Compares the Java hashCode of the first signing certificate with a fixed value; a
        // package with no signatures yields false.
        if (signature != null && signature.Length > 0)
        {
            var hashCode = signature[0].Call<int>("hashCode");
            return hashCode == 2066045657;
        }

        return false;
    }

    #endregion
    
    /// <summary>
    /// 获取GUID
    /// </summary>
    /// <returns></returns>
    public static string GetGuid()
    {
        var guid = Guid.NewGuid();
        return guid.ToString();
    }

    #region 数据转换

    /// <summary>
    /// 转换为加密数据
    /// </summary>
    public static string EToString<T>(T t)
    {
        // Uses the value's default ToString, and the DTo parsers use the current culture too, so
        // both sides must share one culture.
        return "enc" + t;
    }

    public static int DToInt(string enc)
    {
        if (String.IsNullOrEmpty(enc))
            return 0;
        
        // null or empty gives 0. Text shorter than three characters or not a number after the
        // prefix throws.
        return int.Parse(enc.Substring(3));
    }

    public static long DToLong(string enc)
    {
        if (String.IsNullOrEmpty(enc))
            return 0;
        
        return long.Parse(enc.Substring(3));
    }

    public static double DToDouble(string enc)
    {
        if (String.IsNullOrEmpty(enc))
            return 0;

        return double.Parse(enc.Substring(3));
    }

    public static float DToFloat(string enc)
    {
        if (String.IsNullOrEmpty(enc))
            return 0;

        return float.Parse(enc.Substring(3));
    }

    #endregion
}
