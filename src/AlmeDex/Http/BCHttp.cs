/*
 * Sends HTTP GET requests for the other Http classes. Each HttpGet starts a Send coroutine through
 * StartCoroutine, so the call returns at once and the result arrives later. When a callback is
 * given, it gets the finished request, and the request is then disposed.
 */
using BribeTo.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

namespace AlmeDex.Http
{
    public class BCHttp : Singleton<BCHttp>
    {
        public void HttpGet(string url,Action<UnityWebRequest> action)
        {
            StartCoroutine(Send(url, action));
        }
        public void HttpGet(string url)
        {
            StartCoroutine(Send(url,null));
        }
        public void HttpPost()
        {

        }
        /// <summary>
        /// The callback runs whether or not the request succeeded, so callers must check the result
        /// themselves. They must also finish with the request inside the callback, because it is
        /// disposed right after.
        /// </summary>
        IEnumerator Send(string url, Action<UnityWebRequest> action)
        {
            {
                UnityWebRequest request = UnityWebRequest.Get(url);
                yield return request.SendWebRequest();
                if(action != null)
                {
                    action(request);
                }
                request.Dispose();
            }
            // Runs after every request, including those sent without a callback.
            Resources.UnloadUnusedAssets();
        }
    }
}
