/*
 * Turns a horizontal touch or mouse drag into the static dragDistance, which other components poll
 * each frame. The first frame of contact records the start X. Later frames measure the offset from
 * that point. Releasing resets dragDistance to 0. Sensitivity is taken from the config on awake.
 */
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using UnityEngine;
using Assets.Game.Scripts.Data;

public class InputManager : HyperBehaviour<JumpPoleConfig>
{
    [Header("Config")]
    public float rotationSensitivity = 2f;

    public static float dragDistance = 0;

    private float inputPosition = 0;
    private float dragStartPoint = 0;
    private bool inDrag = false;

    void Update()
    {
        HandleTouch();

        if (Input.GetKey(KeyCode.Escape))
            Application.Quit();
    }

    void HandleTouch()
    {
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            // In the editor the mouse X is read; on other platforms the first touch is read.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                inputPosition = Input.mousePosition.x;
            }
            else
            {
                inputPosition = Input.GetTouch(0).position.x;
            }
            if (inDrag)
            {
                // The distance is measured from the drag's start, not from the last frame. A start
                // at 100, a current X of 130 and sensitivity 2 give 60.
                dragDistance = inputPosition - dragStartPoint;
                dragDistance *= rotationSensitivity;

            }
            else
            {
                dragStartPoint = inputPosition;
                inDrag = true;
            }
        }
        else
        {
            inDrag = false;
            dragDistance = 0;
        }
    }
    protected override void OnHyperDestroy()
    {

    }

    protected override void OnHyperAwake()
    {
        rotationSensitivity = Config.sensitivity;
    }
}
