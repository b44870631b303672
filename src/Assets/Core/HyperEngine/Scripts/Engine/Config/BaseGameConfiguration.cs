/*
 * Holds the bonus amount, bonus interval in minutes and collectible price as an editor asset whose
 * opted-in fields can also be read from JSON.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Engine.Config
{
    [JsonObject(MemberSerialization.OptIn)]
    [CreateAssetMenu(fileName = "New basic hyper configuration", menuName = "Hyper Engine/New basic configuration file")]
    public class BaseGameConfiguration : ScriptableObject
    {
        [JsonProperty]
        public int BonusCurrencyAmount = 1000;
        [JsonProperty]
        public int BonusDurationMinutes = 60;
        [JsonProperty]
        public int CollectiblePrice = 1000;

        /// <summary>
        /// In the editor, clamps each value to at least 1, so a zero or negative entry becomes 1.
        /// </summary>
        private void OnValidate()
        {
            BonusCurrencyAmount = Mathf.Max(1, BonusCurrencyAmount);
            BonusDurationMinutes = Mathf.Max(1, BonusDurationMinutes);
            CollectiblePrice = Mathf.Max(1, CollectiblePrice);
        }
        
    }
}
