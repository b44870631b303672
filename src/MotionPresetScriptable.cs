/*
 * Asset wrapper around one MotionData, creatable from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MotionPreset", menuName = "A to B/Create Motion Preset", order = 1)]
public class MotionPresetScriptable : ScriptableObject
{
    public MotionData Data;

}
