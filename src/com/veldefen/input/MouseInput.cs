/*
 * Turns left mouse button presses into the gestures a touch screen produces, using a per-frame
 * state machine held in inputState. Each InputUpdate call reads Unity's Input for the current
 * frame. Depending on the state, it forwards camera panning and zooming to cameraInput, aiming and
 * shooting to playerInput, and press notifications to the optional guide. A press starts in
 * DECIDING and becomes a camera pan when dragged, a two-finger emulation when LeftControl is held,
 * or a shot when held still past SHOT_LOCK_TIME. BLOCKED ignores all input; the AimCancel
 * callbacks here return it to FREE.
 */
namespace com.veldefen.input
{
    using UnityEngine;

    public class MouseInput : BaseInput
    {
        /// <summary>
        /// Maximum distance in screen pixels, as Input.mousePosition reports, between two presses
        /// for the second to count as a double click.
        /// </summary>
        const float MOUSE_DOUBLE_TAP_THRESHOLD = 20f;
        /// <summary>
        /// Seconds of Time.timeSinceLevelLoad within which a second press must follow the first
        /// press's start time to count as a double click.
        /// </summary>
        const float MOUSE_DOUBLE_TAP_TIME_THRESHOLD = 0.5f;


        /// <summary>
        /// Mouse position from the previous frame, used for per-frame movement in TWO_FINGERS and
        /// CAMERA_ONE_FINGER; it is seeded with the press position on entry, so the first delta
        /// covers all movement since the press.
        /// </summary>
        Vector2 lastMousePosition;

        public MouseInput(ICameraInput camController, IPlayerInput player, IGuide guide) : base(camController, player, guide)
        {

        }
        public override void InputUpdate(float dt)
        {
            switch (inputState)
            {
                case State.FREE:
                    if (Input.GetMouseButtonDown(0))
                    {
                        // Example: a press at t=3.0 at (100,100), then another at t=3.3 at
                        // (110,105), is about 11.2 pixels away and 0.3 s later, so it counts as a
                        // double click.
                        if (touchStartedTime + MOUSE_DOUBLE_TAP_TIME_THRESHOLD > Time.timeSinceLevelLoad
                        && Vector2.Distance(Input.mousePosition, firstFingerInitialPosition) < MOUSE_DOUBLE_TAP_THRESHOLD)
                        {//doubletap
                            cameraInput.ReturnToBestPosition();
                            // Returning here leaves the state FREE and does not update
                            // touchStartedTime, so another quick click near the same spot within
                            // the window also counts as a double click.
                            return;
                        }
                        if(debugCircle != null) {
                            debugCircle.SetPosition(Input.mousePosition);
                        }
                        touchStartedTime = Time.timeSinceLevelLoad;
                        firstFingerInitialPosition = Input.mousePosition;
                        SwitchInputStateTo(State.DECIDING);
                    }
                    break;
                case State.DECIDING:
                    // Branch order sets priority: LeftControl beats dragging, dragging beats the
                    // hold-to-shoot timer, and a release is only seen when none of these apply, so
                    // a short, still click does nothing.
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        lastMousePosition = firstFingerInitialPosition;
                        SwitchInputStateTo(State.TWO_FINGERS);
                    }
                    else if (Vector2.Distance(Input.mousePosition, firstFingerInitialPosition) > CancelDistance)
                    {
                        lastMousePosition = firstFingerInitialPosition;
                        SwitchInputStateTo(State.CAMERA_ONE_FINGER);
                    }
                    else if (enableSingleFingerInput && Time.timeSinceLevelLoad - touchStartedTime > SHOT_LOCK_TIME)
                    {
                        if (guide != null)
                        {
                            guide.CompletePressDown();
                            // When the guide blocks the shot, the state stays DECIDING, so this
                            // branch, including CompletePressDown, runs again on later frames for
                            // as long as the hold condition still holds.
                            if (guide.IsShotBlocked())
                            {
                                return;
                            }

                            // Zero means no turn-back countdown is running in
                            // FRONTAL_READY_TO_CANCEL.
                            turnBackTime = 0;

                            SwitchInputStateTo(State.FRONTAL_READY_TO_CANCEL);
                            playerInput.ShotInputStarted();
                            // Here PrepareForShot is deferred to the camera's callback, whereas
                            // READY_TO_CANCEL calls it directly.
                            cameraInput.ShowBallForShot(() =>
                            {
                                playerInput.PrepareForShot();
                            });
                        }
                        else
                        {
                            turnBackTime = 0;

                            SwitchInputStateTo(State.FRONTAL_READY_TO_CANCEL);
                            playerInput.ShotInputStarted();
                            cameraInput.ShowBallForShot(() =>
                            {
                                playerInput.PrepareForShot();
                            });
                        }
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        SwitchInputStateTo(State.FREE);
                    }
                    break;
                case State.FRONTAL_READY_TO_CANCEL:
                    // While the cursor stays within CancelDistance of the press point, the aim is
                    // held at zero.
                    playerInput.Aim(Vector2.zero);
                    if (Input.GetMouseButtonUp(0))
                    {
                        // BLOCKED makes later frames ignore input until AimCancel invokes its
                        // callback and returns the state to FREE.
                        SwitchInputStateTo(State.BLOCKED);
                        guide?.CancelTouch();
                        playerInput.AimCancel(() =>
                        {
                            SwitchInputStateTo(State.FREE);
                        });
                    }
                    else if (Vector2.Distance(Input.mousePosition, firstFingerInitialPosition) > CancelDistance)
                    {
                        lastMousePosition = firstFingerInitialPosition;
                        SwitchInputStateTo(State.ONE_FINGER);
                    }
                    else if (turnBackTime != 0)
                    {
                        // This countdown is armed by ONE_FINGER when the cursor comes back near
                        // the press point; it drops by dt each frame, and once it reaches zero or
                        // below the aim is cancelled without blocking input and the timer is
                        // reset.
                        turnBackTime -= dt;
                        if (turnBackTime <= 0)
                        {
                            playerInput.AimCancel();
                            SwitchInputStateTo(State.READY_TO_CANCEL);
                            turnBackTime = 0;
                        }
                    }
                    break;

                case State.READY_TO_CANCEL:
                    playerInput.Aim(Vector2.zero);
                    if (Input.GetMouseButtonUp(0))
                    {
                        // The aim was already cancelled on entering this state, so a release goes
                        // straight to FREE without AimCancel.
                        guide?.CancelTouch();
                        SwitchInputStateTo(State.FREE);
                    }
                    else if (Vector2.Distance(Input.mousePosition, firstFingerInitialPosition) > CancelDistance)
                    {
                        lastMousePosition = firstFingerInitialPosition;
                        // Dragging out again restarts the shot without calling ShowBallForShot.
                        playerInput.ShotInputStarted();
                        playerInput.PrepareForShot();
                        SwitchInputStateTo(State.ONE_FINGER);
                    }
                    break;

                case State.ONE_FINGER:
                    // Coming back within CancelDistance either cancels on release or hands over to
                    // FRONTAL_READY_TO_CANCEL with the turn-back countdown armed.
                    if (Vector2.Distance(Input.mousePosition, firstFingerInitialPosition) < CancelDistance)
                    {
                        if (Input.GetMouseButtonUp(0))
                        {
                            SwitchInputStateTo(State.BLOCKED);
                            guide?.CancelTouch();
                            playerInput.AimCancel(() =>
                            {
                                SwitchInputStateTo(State.FREE);
                            });
                            return;
                        }
                        turnBackTime = SHOT_LOCK_TIME;
                        SwitchInputStateTo(State.FRONTAL_READY_TO_CANCEL);
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        // If Shoot returns true, the state becomes BLOCKED, and this method ignores
                        // input in that state.
                        SwitchInputStateTo(playerInput.Shoot(CalculateDeltaVector(Input.mousePosition, firstFingerInitialPosition)) ? State.BLOCKED : State.FREE);
                    }
                    else
                    {
                        // Aim uses the offset from the press point, not the per-frame movement.
                        playerInput.Aim(CalculateDeltaVector(Input.mousePosition, firstFingerInitialPosition));
                    }
                    break;

                case State.TWO_FINGERS:
                    if (Input.GetMouseButtonUp(0))
                    {
                        SwitchInputStateTo(State.FREE);
                        break;
                    }
                    // Emulates a pinch with two synthetic touches: the real cursor and a point
                    // mirrored through firstFingerInitialPosition, which acts as the pinch centre.
                    Touch mockTouch = new Touch();
                    Touch mockTouch2 = new Touch();
                    mockTouch.position = Input.mousePosition;
                    Vector2 zeroDelta = (Vector2)Input.mousePosition - lastMousePosition;
                    mockTouch.deltaPosition = zeroDelta;

                    // With LeftAlt, the mirror moves opposite to the cursor, so the centre stays
                    // put and only the spread changes (zoom); otherwise the centre moves with the
                    // cursor and both touches move together (pan).
                    if (Input.GetKey(KeyCode.LeftAlt))
                    {
                        mockTouch2.deltaPosition = -zeroDelta;
                    }
                    else
                    {
                        // Pan example: centre (100,100), last (120,100), cursor (125,100), delta
                        // (5,0). The centre becomes (105,100) and the mirror goes from (80,100) to
                        // (85,100), so deltaPosition is (5,0) and deltaMagnitude is 0.
                        firstFingerInitialPosition += zeroDelta;
                        mockTouch2.deltaPosition = zeroDelta;
                    }

                    // Mirror image of the cursor through the centre, so the centre is always the
                    // midpoint of the two touches.
                    mockTouch2.position = 2 * firstFingerInitialPosition - (Vector2)Input.mousePosition;

                    Vector2 deltaPosition = GetDeltaPosition(mockTouch, mockTouch2);
                    float deltaMagnitude = GetDeltaMagnitude(mockTouch, mockTouch2);
                    cameraInput.MoveAndZoom(deltaPosition, deltaMagnitude);
                    lastMousePosition = Input.mousePosition;
                    break;

                case State.CAMERA_ONE_FINGER:
                    if (Input.GetMouseButtonUp(0))
                    {
                        SwitchInputStateTo(State.FREE);
                        break;
                    }
                    // A plain drag pans the camera by the cursor's movement since the previous
                    // frame.
                    var delta = (Vector2)Input.mousePosition - lastMousePosition;
                    cameraInput.Move(delta);
                    lastMousePosition = Input.mousePosition;
                    break;
                // BLOCKED and any state not handled above ignore input this frame.
                case State.BLOCKED:
                default:
                    return;
            }
        }


        /// <summary>
        /// Returns how far the midpoint of the two touches moved this frame, rebuilding each
        /// previous position as position minus deltaPosition.
        /// </summary>
        private static Vector2 GetDeltaPosition(Touch touchZero, Touch touchOne)
        {
            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            var thisFrameCenter = (touchOne.position + touchZero.position) / 2f;
            var prevFrameCenter = (touchZeroPrevPos + touchOnePrevPos) / 2f;
            return thisFrameCenter - prevFrameCenter;
        }

        /// <summary>
        /// Returns the change in distance between the two touches this frame, positive when they
        /// spread apart. Zoom example: centre (0,0), cursor moving from (8,0) to (10,0) with
        /// LeftAlt held; the mirror goes from (-8,0) to (-10,0), the distance goes from 16 to 20,
        /// and the result is 4.
        /// </summary>
        private static float GetDeltaMagnitude(Touch touchZero, Touch touchOne)
        {

            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;

            var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            return touchDeltaMag - prevTouchDeltaMag;
        }
    }
}
