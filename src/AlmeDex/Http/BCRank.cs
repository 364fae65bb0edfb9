/*
 * Builds GET request URLs for a ranking service and hands each one, with the caller's callback, to
 * the shared BCHttp singleton, which sends the request and passes the UnityWebRequest to the
 * callback. Every method prefixes the server field, so changing that one string retargets all
 * three calls.
 */
using BribeTo.Util;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace AlmeDex.Http
{
    public class BCRank : Singleton<BCRank>
    {
        
        string inner = "http://localhost:7324/";
        string server = "http://www.rankserver.example:5501/";

        public void GetRankData(System.Action<UnityWebRequest> action)
        {
            string url = server + "rank/getrankdata";
            Singleton<BCHttp>.Instance.HttpGet(url, action);
        }

        /// <summary>
        /// The int username is appended as its decimal text with no encoding, e.g. 42 gives
        /// rank/getranking?username=42.
        /// </summary>
        public void GetRanking(int username, System.Action<UnityWebRequest> action)
        {
            string url = server + "rank/getranking";
            url = url + "?username=" + username;
            Singleton<BCHttp>.Instance.HttpGet(url, action);
        }

        public void UploadRankData(string username, string roleName, long data1, long data2, string guid, int verson, System.Action<UnityWebRequest> action)
        {
            string url = server + "rank/uploadrankdata";
            // Each value is URL-encoded on its own before joining, so an & or = inside a name
            // cannot split the query into extra parameters.
            username = System.Web.HttpUtility.UrlEncode(username);
            roleName = System.Web.HttpUtility.UrlEncode(roleName);
            string data1Str = System.Web.HttpUtility.UrlEncode(data1+"");
            string data2Str = System.Web.HttpUtility.UrlEncode(data2 + "");
            string vsersonStr = System.Web.HttpUtility.UrlEncode(verson + "");
            guid = System.Web.HttpUtility.UrlEncode(guid);

            url = url + "?username=" + username + "&rolename=" + roleName + "&data1=" + data1Str + "&data2=" + data2Str +"&guid=" + guid +"&verson=" + vsersonStr;
            Singleton<BCHttp>.Instance.HttpGet(url, action);
        }
    }
}
