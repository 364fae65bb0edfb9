/*
 * Requests a timestamp from a fixed endpoint through the shared BCHttp singleton, leaving all
 * parsing of the response to the callback.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace AlmeDex.Http
{
    public class BCTime : Singleton<BCTime>
    {
        private string url = "http://api.m.taobao.com/rest/api3.do?api=mtop.common.getTimestamp";

        public void GetTimetamp(System.Action<UnityWebRequest> action)
        {
            Singleton<BCHttp>.Instance.HttpGet(url, action);
        }
    }
}
