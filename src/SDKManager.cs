/*
 * Startup singleton: Awake opens the database, initializes audio, and initializes Unity Ads with a
 * game id and test mode off. OnApplicationPause turns pause and resume into background and
 * foreground notifications. SDKLoadSuccess loads the data strings and always reports success.
 */
using System;
using BribeTo.DB;
using BribeTo.UI;
using UnityEngine;
using UnityEngine.Advertisements;

public class SDKManager : Singleton<SDKManager>
{
    private bool isLogin = false;

    void Awake()
    {
        // The database is opened before audio and ads are initialized.
        Singleton<DBManager>.Instance.OpenDB();

        //初始化音效模块
        Singleton<AudioManager>.Instance.Init();

        //初始化广告模块
        string gameId = "YOUR_UNITY_ADS_GAME_ID";
        bool testMode = false;
        // testMode false requests live ads rather than test ads.
        Advertisement.Initialize(gameId, testMode);
    }

    void Start()
    {




    }

    /// <summary>
    /// 应用失去焦点
    /// </summary>
    private void OnApplicationPause(bool pause)
    {

        //进入前台
        if (pause == false)
        {

            Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.AppSwitchForeground));
        }
        else //进入后台
        {

            Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.AppSwitchBackground));

        }


    }

    /// <summary>
    /// Returns true unconditionally after InitDataString.
    /// </summary>
    public bool SDKLoadSuccess()
    {

        //初始化数据
        Singleton<DataManager>.Instance.InitDataString();

        return true;

    }


    


    /// <summary>
    /// Returns a fresh random GUID as a hyphenated 32-hex-digit string; the earlier assignments are
    /// replaced.
    /// </summary>
    private string GetGuid()
    {
        Guid guid;
        guid = new Guid();
        guid = Guid.NewGuid();
        return guid.ToString();
    }

}//End
