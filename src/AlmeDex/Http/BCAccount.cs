/*
 * Builds the username lookup request for an account, with the guid URL-encoded as a query
 * parameter, and passes it to the shared BCHttp singleton, which later calls back with the
 * completed request.
 */
using BribeTo.UI;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Web;

namespace AlmeDex.Http
{
    public class BCAccount : Singleton<BCAccount>
    {
      
        private string inner = "http://localhost:7324/";
        private string server = "http://api.example:5501/";
        public void GetUsername(string guid,Action<UnityWebRequest> action)
        {
            var url = server + "account/getusername";
            // The guid is encoded so characters such as '&' or '=' cannot split the query string.
            url += "?guid=" + HttpUtility.UrlEncode(guid);
            Singleton<BCHttp>.Instance.HttpGet(url, action);
        }
    }
}
