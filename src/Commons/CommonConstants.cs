/*
 * Shared read-only values: scale vectors for facing right or mirrored left, an ease-in-out curve
 * from 0 to 1, and 90 degrees.
 */
using UnityEngine;

namespace Commons
{
    static class CommonConstants
    {
        public static readonly Vector3 HORIZONTAL_FORWARD_ORIENTATION = new Vector3(1, 1, 1);
        public static readonly Vector3 HORIZONTAL_BACKWARD_ORIENTATION = new Vector3(-1, 1, 1);
        
        public static readonly AnimationCurve SMOOTH_ANIMATION_CURVE = AnimationCurve.EaseInOut(0, 0, 1, 1);
        /// <summary>
        /// One cached instance lets coroutines yield it repeatedly without allocating a new wait
        /// object each time.
        /// </summary>
        public static readonly WaitForEndOfFrame WAIT_FOR_END_OF_FRAME = new WaitForEndOfFrame();
        public static readonly float DEG090 = 90f;
    }
}
