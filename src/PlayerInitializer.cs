/*
 * Holds the Player disabled until the pole reports it has rotated to its start, then enables it,
 * either immediately in Start or after a coroutine waits for that flag.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Player))]
public class PlayerInitializer : MonoBehaviour
{
    private Player _player;

    void Awake()
    {
        _player = GetComponent<Player>();
        // Unity skips Start on a disabled component, so the Player's opening jump waits until it
        // is enabled.
        _player.enabled = false;
    }

    private void Start()
    {
        if (!SegmentsCreator.instance.RotatedToStart)
        {
            StartCoroutine(WaitForButtonsHide());            
        }
        else
        {
            _player.enabled = true;
        }
    }

    private IEnumerator WaitForButtonsHide()
    {
        yield return new WaitUntil(()=>SegmentsCreator.instance.RotatedToStart);
        _player.enabled = true;
    }
}
