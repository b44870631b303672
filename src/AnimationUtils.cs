/*
 * Runs the A-to-B fly animation as coroutines and adds null-checked invoke helpers for delegates.
 * StartAnimationProcesses launches one AnimationProcess per item, spaced by the start delay. It
 * then waits on a shared list that each process shrinks by one entry when it ends. Each process
 * runs EvalueteValue, which feeds a per-frame progress from 0 to 1 into a lambda that moves, turns
 * and scales the item along the segment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuadeVo.AtoB;
using UnityEngine;


 public static class AnimationUtils
 {
 
 
        private const int DEBUG_DRAW_BEZIER_STEPS = 20;

        /// <summary>
        /// Calls onProgress once per frame with elapsed time over duration, which stays below 1,
        /// then once more with exactly 1. For duration 2 and frames of 0.5 s it reports 0, 0.25,
        /// 0.5, 0.75, then 1. A duration of 0 or less skips the loop and reports only 1.
        /// </summary>
        public static IEnumerator EvalueteValue(float duration, Action<float> onProgress, Action onComplete = null )
        {
            float time = 0;
            float progress = 0;
            while (time < duration)
            {
                progress = time / duration;
                onProgress(progress);
                time += Time.deltaTime;

                yield return null;
            }
            onProgress(1);
        }
        
        
        public static IEnumerator StartAnimationProcesses(AtoBItem[] items, BezierSegment segment, MotionData motionData, MonoBehaviour mono, Action<AtoBItem> onReleaseItem, bool reverse = false, Action onCompleteItem = null, Action onCompleteAllItems = null) {
            // One entry per item. The list works as a countdown that AnimationProcess shrinks with
            // RemoveAt(0), so only its count matters.
            var coroutinsHolder = new List<bool>();

            for (int i = 0; i < items.Length; i++) {
                coroutinsHolder.Add(false);
            }
            
            foreach (var item in items) {
                mono.StartCoroutine(AnimationProcess(item, segment, motionData, mono, coroutinsHolder, onReleaseItem, onCompleteItem, reverse));
                // The delay also runs after the last item, before the wait below.
                if (motionData.StartDelay > 0) {
                    yield return new WaitForSeconds(motionData.StartDelay);


                }
            }

            // Ends once every item's process has removed its entry; with no items it ends at once.
            while (coroutinsHolder.Count > 0) {
                yield return null;
            }
            SafeInvoke(onCompleteAllItems);

            yield return null;
        }
        
        
        /// <summary>
        /// Flies one item along the segment with randomized offset, spin, scale and duration. Null
        /// items exit early, removing their holder entry so the caller's wait still ends.
        /// </summary>
        public static IEnumerator AnimationProcess(AtoBItem item, BezierSegment biser, MotionData motionData, MonoBehaviour mono, List<bool> coroutinsHolder, Action<AtoBItem> onReleaseItem, Action onComplete = null, bool reverse = false) {
            if (item == null) {
                coroutinsHolder.RemoveAt(0);
                yield break;
            }
            item.gameObject.SetActive(true);
            var randomizedXOffset = motionData.RandomizedRightOffset();
            var duration = motionData.RandomizedDuration();
            var randomizedStartAngle = Vector3.forward * motionData.RandomizedStartAngle();
            var randomizedDestinationAngle = randomizedStartAngle + Vector3.forward * motionData.RandomizedDestinationAngle();
            var scaleStart = Vector3.one * motionData.ScaleStart;
            var scaleEnd = Vector3.one * motionData.ScaleEnd;
            var startRotation = biser.EvaluateRotation(0);

            yield return mono.StartCoroutine(EvalueteValue(duration, progress => {
                // Flipping progress before any curve makes the item travel from B back to A, with
                // its offset, spin and scale played backwards.
                if (reverse) {
                    progress = 1f - progress;
                }
                var rotationProgress = motionData.CurveRotationRemap.Evaluate(progress);
                var offsetProgress = motionData.CurveXOffset.Evaluate(progress);
                // This one remapped value drives both scale and position on the segment, so a
                // single curve paces both flight and growth.
                var scaleProgress = motionData.CurveProgressRemap.Evaluate(progress);

                item.RotationOffset.localEulerAngles = Vector3.Lerp(randomizedStartAngle, randomizedDestinationAngle, rotationProgress);
                item.BodyHolder.localPosition = Vector3.right * (randomizedXOffset * offsetProgress);
                item.BodyHolder.localScale = Vector3.Lerp(scaleStart, scaleEnd, scaleProgress);

                // Runs before the evaluations below so they use the segment as this call leaves
                // it.
                biser.UpdatePointB();
                
                item.transform.position = biser.EvaluatePosition(scaleProgress);
                
                // The follow-direction curve weights the blend. At 0 the item keeps the segment's
                // start rotation, and at 1 it takes the heading at its current point. The default
                // curve is a constant 1.
                item.transform.rotation = Quaternion.Lerp(startRotation, biser.EvaluateRotation(scaleProgress)	, motionData.CurveFallowDirection.Evaluate(scaleProgress));

                if (Application.isEditor) {
                    DebugDrawBiser(biser, DEBUG_DRAW_BEZIER_STEPS);
                }
            }));
            // The entry is removed only after the flight ends, so the caller's wait counts this
            // item as done before the release and completion callbacks run.
            coroutinsHolder.RemoveAt(0);
            onReleaseItem.SafeInvoke(item);
            onComplete.SafeInvoke();
            
        }
        
        /// <summary>
        /// Editor-only visual: tangents in green, and the curve as steps straight blue lines from
        /// point A to point B.
        /// </summary>
        private static void DebugDrawBiser(BezierSegment biser, int steps) {
            Debug.DrawLine(biser.PointA.Point,  biser.PointA.Tangent, Color.green);
            Debug.DrawLine(biser.PointB.Point,  biser.PointB.Tangent, Color.green);

            var previousPoint = biser.PointA.Point;

            // Starts at point A and samples steps more points, so 20 steps draw 20 lines ending at
            // t = 1.
            for (int i = 1; i <= steps; i++) {
                var point = biser.EvaluatePosition(i / (float)steps);
                Debug.DrawLine(previousPoint, point, Color.blue);
                previousPoint = point;
            }
        }
        
        /// <summary>
        /// Lets a callback or event with no subscribers be invoked without a null check at each
        /// call site.
        /// </summary>
        public static void SafeInvoke(this Action action) {
            if (action != null) {
                action();
            }
        } 

        public static void SafeInvoke<T>(this Action<T> action, T parameter) {
            if (action != null) {
                action(parameter);
            }
        } 

        /// <summary>As the one-argument SafeInvoke; the bool changes nothing.</summary>
        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 parameter1, T2 parameter2, bool flag) {
            if (action != null) {
                action(parameter1, parameter2);
            }
        } 
}
