using System;
using UnityEngine;

namespace QuadeVo.AtoB
{
    /// <summary>
    /// Cubic Bezier path from PointA to PointB, whose end B can follow a moving target.
    /// </summary>
    public class BezierSegment
    {
        public readonly BezierPoint PointA;
        public BezierPoint PointB { get; private set; }

        private readonly Func<BezierPoint> _calculatePointB;

        public BezierSegment(BezierPoint pointA, Func<BezierPoint> calculatePointB)
        {
            PointA = pointA;
            _calculatePointB = calculatePointB;
            UpdatePointB();
        }

        /// <summary>
        /// Recomputes B from its target, e.g. a counter anchored to a camera that has moved.
        /// </summary>
        public void UpdatePointB()
        {
            PointB = _calculatePointB();
        }

        /// <summary>
        /// Position at t in 0..1, through A.Point, A.Tangent, B.Tangent and B.Point.
        /// </summary>
        public Vector3 EvaluatePosition(float t)
        {
            float u = 1f - t;
            return PointA.Point * (u * u * u) + PointA.Tangent * (3f * u * u * t) +
                   PointB.Tangent * (3f * u * t * t) + PointB.Point * (t * t * t);
        }

        /// <summary>
        /// Faces along the curve at t (forward is the curve's direction).
        /// </summary>
        public Quaternion EvaluateRotation(float t)
        {
            float u = 1f - t;
            var direction = (PointA.Tangent - PointA.Point) * (3f * u * u) +
                            (PointB.Tangent - PointA.Tangent) * (6f * u * t) +
                            (PointB.Point - PointB.Tangent) * (3f * t * t);
            return Quaternion.LookRotation(direction);
        }
    }
}
