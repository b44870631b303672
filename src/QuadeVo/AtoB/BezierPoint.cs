using UnityEngine;

namespace QuadeVo.AtoB
{
    /// <summary>
    /// One end of a cubic Bezier path: its world position and its control point's.
    /// </summary>
    public class BezierPoint
    {
        public Vector3 Point;
        public Vector3 Tangent;
    }
}
