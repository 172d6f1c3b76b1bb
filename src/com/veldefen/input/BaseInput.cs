/*
 * The shared base of the input handlers. It holds the camera, player and guide, the gesture state
 * and thresholds scaled to the screen. The public methods only switch the state or the shot flag.
 * Subclasses do the per-frame work in InputUpdate.
 */
using UnityEngine;

namespace com.veldefen.input
{
    public abstract class BaseInput : IInput
    {
        protected const float SHOT_LOCK_TIME = 0.2f;

        protected readonly float CancelDistance;
        protected readonly float FirstFingerThreshold;
        private readonly float maxDeltaDistance;

        protected readonly ICameraInput cameraInput;
        protected readonly IPlayerInput playerInput;
        protected readonly IGuide guide;

        protected State inputState;
        protected DebugCircle debugCircle;
        protected bool enableSingleFingerInput = true;
        protected float touchStartedTime;
        protected float turnBackTime;
        protected Vector2 firstFingerInitialPosition;

        protected BaseInput(ICameraInput cameraInput, IPlayerInput playerInput, IGuide guide)
        {
            // The thresholds are in pixels: at 160 dpi CancelDistance is 48 and
            // FirstFingerThreshold is 24. The largest drag is 30% of the screen height.
            CancelDistance = Screen.dpi * 0.3f;
            FirstFingerThreshold = Screen.dpi * 0.15f;
            maxDeltaDistance = Screen.height * 0.3f;
            this.cameraInput = cameraInput;
            this.playerInput = playerInput;
            this.guide = guide;
        }

        public void SetEditorDebugTools(DebugCircle debugCircle)
        {
            this.debugCircle = debugCircle;
        }

        /// <summary>
        /// Any gesture in progress is overwritten: the state becomes FREE or BLOCKED.
        /// </summary>
        public void EnableHUD(bool enable)
        {
            SwitchInputStateTo(enable ? State.FREE : State.BLOCKED);
        }

        public void EnableShotInput(bool enable)
        {
            // Only sets the flag, which subclasses read.
            enableSingleFingerInput = enable;
        }

        public void EnableInput()
        {
            SwitchInputStateTo(State.FREE);
        }

        public void DisableInput()
        {
            SwitchInputStateTo(State.BLOCKED);
        }

        public virtual void InputUpdate(float deltaTime)
        {
        }

        protected void SwitchInputStateTo(State newState)
        {
            inputState = newState;
        }

        /// <summary>
        /// Dragging from (100,100) to (100,300) at 160 dpi gives (0,-200) with length 200. Scaling
        /// by 1 - 48/200 gives (0,-152). On a 1000-pixel-high screen that becomes (0,-0.507).
        /// Without inverted controls the sign flips to (0,0.507).
        /// </summary>
        protected Vector2 CalculateDeltaVector(Vector2 currentPosition, Vector2 initialPosition)
        {
            var deltaVector = initialPosition - currentPosition;
            // Shortens the vector by CancelDistance, so the drag counts only from the cancel
            // radius outward.
            deltaVector *= 1 - CancelDistance / deltaVector.magnitude;
            deltaVector /= maxDeltaDistance;
            deltaVector = Vector2.ClampMagnitude(deltaVector, 1);
            return (GamePrefManager.AreControlsInverted() ? 1 : -1) * deltaVector;
        }

        protected enum State
        {
            FREE,
            DECIDING,
            TWO_FINGERS,
            CAMERA_ONE_FINGER,
            FRONTAL_READY_TO_CANCEL,
            READY_TO_CANCEL,
            ONE_FINGER,
            BLOCKED
        }
    }
}
