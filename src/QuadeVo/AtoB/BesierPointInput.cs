using System;
using UnityEngine;

namespace QuadeVo.AtoB
{
    /// <summary>
    /// One end of a coin path as set in the Inspector: a target, or a point anchored to the screen,
    /// and the offset of its tangent (control point).
    /// </summary>
    [Serializable]
    public class BesierPointInput
    {
        /// <summary>
        /// The end's object in the world; not used when ScreenAnchored.
        /// </summary>
        public Transform Target;

        /// <summary>
        /// From the end to its control point: world axes, or the camera's when ScreenAnchored.
        /// </summary>
        public Vector3 TangentOffset;

        /// <summary>
        /// The end follows the camera: ScreenPosition on the plane at the given distance ahead of it.
        /// </summary>
        public bool ScreenAnchored;

        /// <summary>
        /// Right and up from the camera's axis, in world units on that plane.
        /// </summary>
        public Vector2 ScreenPosition;
    }
}
