/*
 * Builds a CDK lookup GET request from a username and a code, with both URL-encoded. The shared
 * BCHttp singleton sends it and later passes the completed request to the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using BribeTo.UI;
using System.Web;

namespace AlmeDex.Http
{
    public class BCCdk : Singleton<BCCdk>
    {
       
        private string inner = "http://localhost:3334/";
        private string server = "http://api.example:5501/";
        public void GetCdk(string username,string cdk, Action<UnityWebRequest> action)
        {
            var url = server + "cdk/getcdk";
            // Each value is encoded separately, so a '&' inside the username or code stays part of
            // that value.
            url += "?username=" + HttpUtility.UrlEncode(username) + "&cdk=" + HttpUtility.UrlEncode(cdk);
            Singleton<BCHttp>.Instance.HttpGet(url, action);
        }
    }
}
