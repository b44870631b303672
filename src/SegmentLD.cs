/*
 * Holds level-design data for a segment: a level range and four floors of eight integers each.
 * Clear replaces all four floors with fresh zeroed arrays.
 */
using UnityEngine;

public class SegmentLD : MonoBehaviour
{
    [Range(1, 50)]
    [SerializeField] public int minLevel = 1;

    [Range(1, 200)]
    [SerializeField] public int maxLevel = 200;

    [HideInInspector]
    public int[] Floor1 = new int[8];

    [HideInInspector]
    public int[] Floor2 = new int[8];

    [HideInInspector]
    public int[] Floor3 = new int[8];

    [HideInInspector]
    public int[] Floor4 = new int[8];

    public void Clear()
    {
        Floor1 = new int[8];
        Floor2 = new int[8];
        Floor3 = new int[8];
        Floor4 = new int[8];
    }
}
