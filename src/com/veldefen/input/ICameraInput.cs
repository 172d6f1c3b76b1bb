/*
 * Camera contract for input handlers: restoring position, framing the ball before a shot, and
 * moving or zooming by screen-space deltas.
 */
using System;
using UnityEngine;

namespace com.veldefen.input
{
    public interface ICameraInput
    {
        void SetCameraToInitialPositionDebug();
        /// <summary>
        /// The callback is optional and defaults to null, so callers may omit it.
        /// </summary>
        void ReturnToBestPosition(Action callback = null);
        bool CancelAnyFreeMovement();
        void ShowBallForShot(Action playerVisible);

        void Move(Vector2 screenDelta);
        void Zoom(float delta);
        void MoveAndZoom(Vector2 screenDelta, float deltaMagnitude);
        void SwipeZoom(float totalDelta, float deltaTime);
        void SwipeMove(Vector2 screenDelta, float deltaTime);
    }
}
