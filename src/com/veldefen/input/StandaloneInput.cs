/*
 * Turns mouse input and externally supplied zoom, move and aim values into camera and player
 * commands through a four-state machine. InputUpdate runs each frame. HandleMouseInput reads the
 * mouse first and may switch state. Then, unless input is BLOCKED, pending zoom and move values go
 * to the camera, and while aiming the current aim vector goes to the player. Mouse aiming measures
 * the drag from the press point, while the public AimStart/Aim/Shot path smooths raw values over a
 * ten-slot rolling average. A shot for which player.Shoot returns true leaves input BLOCKED until
 * EnableInput or EnableHUD(true) frees it.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace com.veldefen.input
{
    public class StandaloneInput : IInput, IExtendedInput
    {
        private const float ZOOM_SPEED = 200f;
        private const float MOVE_SPEED = 1200f;

        /// <summary>
        /// Ring buffer for the rolling average in Aim. AimStart fills every slot with the start
        /// value, so the average begins there rather than at zero.
        /// </summary>
        private readonly Vector2[] aimVectors = new Vector2[10];
        private readonly float cancelDistance;
        private readonly float maxDeltaDistance;
        private readonly ICameraInput camera;
        private readonly IGuide guide;
        private readonly IPlayerInput player;

        private int currentIndex;

        private DebugCircle debugCircle;

        private Vector2 initialMousePosition;
        private Vector2 aimVector;
        private float zoom;
        private Vector2 move;

        private State state;
        private bool shotEnabled;

        public StandaloneInput(ICameraInput camera, IPlayerInput player, IGuide guide)
        {
            // 0.3 inch in pixels, since Screen.dpi is dots per inch; mouse drags shorter than this
            // cancel the aim. Both limits are read once here and are not updated if the screen
            // changes later.
            cancelDistance = Screen.dpi * 0.3f;
            maxDeltaDistance = Screen.height * 0.3f;
            shotEnabled = true;
            this.player = player;
            this.guide = guide;
            this.camera = camera;
        }

        public void SetEditorDebugTools(DebugCircle debugCircle)
        {
            this.debugCircle = debugCircle;
            camera.SetCameraToInitialPositionDebug();
        }

        public void EnableHUD(bool enable)
        {
            SwitchState(enable ? State.FREE : State.BLOCKED);
        }

        public void EnableShotInput(bool enable)
        {
            // Only gates starting an aim (left press in FREE, and AimStart); an aim already in
            // progress can still shoot.
            shotEnabled = enable;
        }

        public void EnableInput()
        {
            SwitchState(State.FREE);
        }

        public void DisableInput()
        {
            SwitchState(State.BLOCKED);
        }

        public void InputUpdate(float dt)
        {
            HandleMouseInput();
            switch (state)
            {
                case State.FREE:
                case State.CAMERA:
                case State.AIM:
                    // Zoom and move are set from outside and scaled by dt. For example, zoom 1 at
                    // dt 0.016 passes 1 × 200 × 0.016 = 3.2 to camera.Zoom. Both values stay in
                    // effect until Zoom or Move is called again.
                    if (Mathf.Abs(zoom) > 0)
                    {
                        camera.Zoom(zoom * ZOOM_SPEED * dt);
                    }

                    if (move.sqrMagnitude > 0)
                    {
                        camera.Move(MOVE_SPEED * dt * move);
                    }

                    if (state == State.AIM)
                    {
                        // Sent every frame while aiming, so the player receives the latest vector
                        // from either the mouse drag or the averaged Aim calls.
                        player.Aim(aimVector);
                    }
                    break;
            }
        }

        private void HandleMouseInput()
        {
            if (Mouse.current == null) return;
            
            var mousePosition = Mouse.current.position.ReadValue();
            switch (state)
            {
                case State.FREE:
                    if (shotEnabled && Mouse.current.leftButton.wasPressedThisFrame)
                    {
                        initialMousePosition = Mouse.current.position.ReadValue();
                        AimStartInternal();
                    }
                    else if (Mouse.current.rightButton.wasPressedThisFrame)
                    {
                        initialMousePosition = Mouse.current.position.ReadValue();
                        SwitchState(State.CAMERA);
                    }
                    break;
                case State.CAMERA:
                    // The anchor moves to the current position each frame, so the camera gets the
                    // per-frame mouse delta rather than the total drag.
                    if (Mouse.current.rightButton.isPressed)
                    {
                        var delta = mousePosition - initialMousePosition;
                        camera.Move(delta);
                        initialMousePosition = mousePosition;
                    }
                    else
                    {
                        SwitchState(State.FREE);
                    }
                    break;
                case State.AIM:
                    // A right press cancels the aim before the left button is examined.
                    if (Mouse.current.rightButton.wasPressedThisFrame)
                    {
                        AimCancelInternal();
                        break;
                    }

                    // Inside the cancel circle the aim is held at zero and releasing cancels;
                    // outside it, releasing shoots with the last computed vector.
                    var shouldCancel = (mousePosition - initialMousePosition).sqrMagnitude <
                                       cancelDistance * cancelDistance;
                    if (Mouse.current.leftButton.isPressed)
                    {
                        aimVector = shouldCancel ? Vector2.zero : CalculateDeltaVector(mousePosition, initialMousePosition);
                    }

                    if (Mouse.current.leftButton.wasReleasedThisFrame)
                    {
                        if (shouldCancel)
                        {
                            AimCancelInternal();
                        }
                        else
                        {
                            ShotInternal();
                        }
                    }

                    break;
                case State.BLOCKED:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SwitchState(State newState)
        {
            state = newState;
        }

        /// <summary>
        /// Measures the pull back from the press point, removes the cancel radius, scales by
        /// maxDeltaDistance, clamps, then applies the direction sign. With cancelDistance 48 and
        /// maxDeltaDistance 300, a drag from (500,500) to (500,400) gives (0,100). Multiplying by 1
        /// − 48/100 gives (0,52), and dividing by 300 gives (0,0.173), which is under the clamp.
        /// Multiplying by −1 when controls aren't inverted gives (0,−0.173). It is only called once
        /// the drag is at least cancelDistance long, so the scale factor stays non-negative.
        /// </summary>
        private Vector2 CalculateDeltaVector(Vector2 currentPosition, Vector2 initialPosition)
        {
            // calculate difference
            var deltaVector = initialPosition - currentPosition;

            // eliminate cancellation area
            deltaVector *= 1 - cancelDistance / deltaVector.magnitude;

            // normalize area to values between [0,1]
            deltaVector /= maxDeltaDistance;

            // limit area so that it doesn't go over [0,1]
            deltaVector = Vector2.ClampMagnitude(deltaVector, 1);

            // set direction
            deltaVector = AimCoefficient() * deltaVector;
            return deltaVector;
        }

        /// <summary>
        /// Direction sign set in AimStartInternal: −1 normally, 1 with inverted controls. The field
        /// is static, so all instances share it.
        /// </summary>
        private static int AimCoefficient()
        {
            return aimCoefficient;
        }

        private static int aimCoefficient;


        public void Zoom(float value)
        {
            zoom = value;
        }

        public void Move(Vector2 value)
        {
            move = value;
        }

        public void CenterCamera()
        {
            if (state == State.FREE || state == State.CAMERA)
            {
                camera.ReturnToBestPosition();
            }
        }

        public void AimStart(Vector2 readValue)
        {
            if (state == State.FREE && shotEnabled)
            {
                AimStartInternal();
                for (var i = 0; i < aimVectors.Length; i++)
                {
                    aimVectors[i] = readValue;
                }

                // Slot 0 already holds the start value, so writing begins at 1 and the start value
                // is overwritten last.
                currentIndex = 1;
            }
        }

        public void AimCancel()
        {
            if (state == State.AIM)
            {
                AimCancelInternal();
            }
        }

        /// <summary>
        /// Replaces the oldest slot, averages all ten, then applies the direction sign. For
        /// example, after AimStart((0,0)), Aim((1,0)) gives sum (1,0), average (0.1,0), and result
        /// (−0.1,0) with normal controls. The result reaches the full raw value only after ten
        /// equal calls.
        /// </summary>
        public void Aim(Vector2 value)
        {
            if (state == State.AIM)
            {
                aimVectors[currentIndex] = value;
                currentIndex++;
                if (currentIndex == aimVectors.Length)
                {
                    currentIndex = 0;
                }

                var aimSum = Vector2.zero;
                for (var i = 0; i < aimVectors.Length; i++)
                {
                    aimSum += aimVectors[i];
                }

                aimVector = (AimCoefficient() * aimSum) / aimVectors.Length;
            }
        }

        public void Shot()
        {
            if (state == State.AIM)
            {
                ShotInternal();
            }
        }

        private void AimStartInternal()
        {
            // The preference is re-read at every aim start, so a change takes effect on the next
            // aim.
            aimCoefficient = GamePrefManager.AreControlsInverted() ? 1 : -1;
            SwitchState(State.AIM);

            aimVector = Vector2.zero;
            player.ShotInputStarted();
            // The player is prepared only when the camera calls back after showing the ball.
            camera.ShowBallForShot(() => player.PrepareForShot());
        }

        private void AimCancelInternal()
        {
            SwitchState(State.FREE);
            guide?.CancelTouch();
            player.AimCancel();
        }

        private void ShotInternal()
        {
            // Shoot's result picks the next state: true blocks input, false lets the user aim
            // again.
            SwitchState(player.Shoot(aimVector) ? State.BLOCKED : State.FREE);
        }


        private enum State
        {
            FREE = 0,
            CAMERA,
            AIM,
            BLOCKED
        }

    }
}
