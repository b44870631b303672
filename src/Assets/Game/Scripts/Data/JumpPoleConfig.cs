/*
 * Holds the tunable numbers for the pole-jump game as a Unity asset that can be made from the
 * editor's Create menu. Every field is marked for Newtonsoft JSON, so the same values can also be
 * read from or written to JSON.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Game.Scripts.Data
{
    [CreateAssetMenu(fileName = "New Pole Jump game configuration", menuName = "Hyper Engine/Pole Jump configuration file", order = 90)]
    public class JumpPoleConfig : Assets.Core.HyperEngine.Scripts.Engine.Config.BaseGameConfiguration
    {
        [JsonProperty] public float JumpHeight = 7;
        [JsonProperty] public float JumpTime = 0.7f;
        [JsonProperty] public float ComboForceMultiplier = 3;
        [JsonProperty] public float HeightPerBumper = 5;
        [JsonProperty] public float DiffiultyPeHeight = 0.002f;
        /// <summary>
        /// The Range attribute limits this value to 1..180 only in the Inspector; a value that
        /// arrives through JSON is not clamped here.
        /// </summary>
        [JsonProperty, Range(1, 180)] public int BaseRandomBumperAngle = 30;
        [JsonProperty] public int LevelHeight = 100;
        [JsonProperty] public int BadBumpersMinLevel = 3;
        [JsonProperty] public int ComboLevelToSuperjump = 10;
        [JsonProperty] public int SuperjumpHeight = 30;
        [JsonProperty] public float sensitivity = 0.4f;
        
    }
}
