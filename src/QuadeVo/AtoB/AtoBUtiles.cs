using UnityEngine;

namespace QuadeVo.AtoB
{
    /// <summary>
    /// Builds paths from Inspector inputs.
    /// </summary>
    public static class AtoBUtiles
    {
        /// <summary>
        /// Path from A to B; screen-anchored ends lie distanceFromCamera ahead of the camera, and B
        /// is worked out anew on each UpdatePointB.
        /// </summary>
        public static BezierSegment CalculateSegment(BesierPointInput pointA, BesierPointInput pointB, Camera camera, float distanceFromCamera)
        {
            return new BezierSegment(ToPoint(pointA, camera, distanceFromCamera), () => ToPoint(pointB, camera, distanceFromCamera));
        }

        private static BezierPoint ToPoint(BesierPointInput input, Camera camera, float distanceFromCamera)
        {
            if (!input.ScreenAnchored)
            {
                var position = input.Target.position;
                return new BezierPoint { Point = position, Tangent = position + input.TangentOffset };
            }
            var onScreen = new Vector3(input.ScreenPosition.x, input.ScreenPosition.y, distanceFromCamera);
            return new BezierPoint
            {
                Point = camera.transform.TransformPoint(onScreen),
                Tangent = camera.transform.TransformPoint(onScreen + input.TangentOffset)
            };
        }
    }
}
