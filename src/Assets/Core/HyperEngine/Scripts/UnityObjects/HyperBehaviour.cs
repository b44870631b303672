using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Assets.Core.HyperEngine.Scripts.Meta;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.UnityObjects
{
    /// <summary>
    /// Base of the game's behaviours: the loaded config, the player's progress, and Awake and
    /// OnDestroy handed on as OnHyperAwake and OnHyperDestroy.
    /// </summary>
    public abstract class HyperBehaviour<TConfig> : MonoBehaviour where TConfig : BaseGameConfiguration
    {
        /// <summary>
        /// Null when the loaded config is not a TConfig.
        /// </summary>
        protected TConfig Config
        {
            get { return ConfigManager.GetLoadedConfig<TConfig>(); }
        }

        /// <summary>
        /// The session's cached progress; subclasses save it themselves.
        /// </summary>
        protected PlayerProgressData Progression
        {
            get { return PlayerProgression.GetPlayerProgress(); }
        }

        private void Awake()
        {
            OnHyperAwake();
        }

        private void OnDestroy()
        {
            OnHyperDestroy();
        }

        protected abstract void OnHyperAwake();

        protected abstract void OnHyperDestroy();
    }
}
