using System;
using UnityEngine;

namespace JellyTools.Utils
{
    /// <summary>
    /// A hidden object kept across scenes that hands Unity's pause message to static code and runs
    /// coroutines for code without a MonoBehaviour of its own.
    /// </summary>
    public class JBMonoHelper : MonoBehaviour
    {
        private static JBMonoHelper _helper;

        public event Action<bool> ApplicationPause;

        /// <summary>
        /// Created on first use.
        /// </summary>
        public static JBMonoHelper HelperGameObject
        {
            get
            {
                if (_helper == null)
                {
                    var helperObject = new GameObject("JBMonoHelper") { hideFlags = HideFlags.HideAndDontSave };
                    DontDestroyOnLoad(helperObject);
                    _helper = helperObject.AddComponent<JBMonoHelper>();
                }

                return _helper;
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (ApplicationPause != null)
            {
                ApplicationPause(paused);
            }
        }
    }
}
