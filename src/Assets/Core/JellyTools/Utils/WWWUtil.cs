using System.Collections;
using Newtonsoft.Json;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace JellyTools.Utils
{
    public static class WWWUtil
    {
        /// <summary>
        /// GETs the url on the helper object. The promise always resolves: with the JSON read into
        /// defaultValue when one is given, else into a new T; with null when the request fails,
        /// the JSON cannot be read, or no answer comes within timeout seconds of real time.
        /// </summary>
        public static IPromise<T> LoadData<T>(string url, float timeout, T defaultValue) where T : class
        {
            var promise = new Promise<T>();
            JBMonoHelper.HelperGameObject.StartCoroutine(Load(url, timeout, defaultValue, promise));
            return promise;
        }

        private static IEnumerator Load<T>(string url, float timeout, T defaultValue, Promise<T> promise) where T : class
        {
            var request = UnityWebRequest.Get(url);
            var operation = request.SendWebRequest();
            var giveUpTime = Time.realtimeSinceStartup + timeout;
            while (!operation.isDone && Time.realtimeSinceStartup < giveUpTime)
            {
                yield return null;
            }

            var succeeded = operation.isDone && !request.isNetworkError && !request.isHttpError;
            promise.Resolve(succeeded ? Read(request.downloadHandler.text, defaultValue) : null);
        }

        private static T Read<T>(string json, T defaultValue) where T : class
        {
            try
            {
                if (defaultValue == null)
                {
                    return JsonUtil.Deserialize<T>(json);
                }

                JsonConvert.PopulateObject(json, defaultValue);
                return defaultValue;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
