/*
 * Drives the camera and the shot from touch input through a per-frame state machine in
 * InputUpdate. A first touch that does not land on the quick menu button starts DECIDING. From
 * there, a second finger leads to TWO_FINGERS pan and pinch, a drag past FirstFingerThreshold
 * leads to one-finger camera dragging, and a still hold past SHOT_LOCK_TIME starts shot aiming.
 * Aiming moves among FRONTAL_READY_TO_CANCEL, READY_TO_CANCEL and ONE_FINGER as the finger leaves
 * or re-enters CancelDistance around its start point, and lifting outside that circle shoots.
 * Camera gestures keep their last ten frames in ring buffers, so lifting the finger can hand a
 * swipe to the camera.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace com.veldefen.input
{
    public class TouchInput : BaseInput
    {
        /// <summary>
        /// Size of the ring buffers whose sums make up the swipe released when a camera gesture
        /// ends.
        /// </summary>
        private const int NUMBER_OF_AVERAGE_TOUCHES = 10;

        /// <summary>
        /// One index serves whichever buffer the current gesture uses. Entering TWO_FINGERS or
        /// CAMERA_ONE_FINGER reallocates that buffer and resets the index, so slots not yet written
        /// are zero and add nothing to the swipe sum.
        /// </summary>
        private int touchIndex;
        private RectTransform openQuickMenuRect;
        private bool hasOpenQuickMenu;

        private Touch[] touches = new Touch[NUMBER_OF_AVERAGE_TOUCHES];
        private float[] deltaMagnitudes = new float[NUMBER_OF_AVERAGE_TOUCHES];
        private float[] deltaMagnitudeTimes = new float[NUMBER_OF_AVERAGE_TOUCHES];

        public TouchInput(ICameraInput camController, IPlayerInput player, IGuide guide) : base(camController, player,  guide)
        {
        }

        public override void InputUpdate(float dt)
        {
            switch (inputState)
            {
                case State.FREE:
                    if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began &&
                        !IsOverQuickMenu(Input.GetTouch(0).position))
                    {
                        // A double tap recentres the camera and leaves the state at FREE.
                        if (Input.GetTouch(0).tapCount == 2)
                            cameraInput.ReturnToBestPosition();
                        else
                        {
                            touchStartedTime = Time.timeSinceLevelLoad;
                            firstFingerInitialPosition = Input.GetTouch(0).position;
                            if (Input.touchCount > 1 &&
                                (Input.GetTouch(1).phase == TouchPhase.Began ||
                                 Input.GetTouch(1).phase == TouchPhase.Moved ||
                                 Input.GetTouch(1).phase == TouchPhase.Stationary))
                            {
                                deltaMagnitudes = new float[NUMBER_OF_AVERAGE_TOUCHES];
                                deltaMagnitudeTimes = new float[NUMBER_OF_AVERAGE_TOUCHES];
                                touchIndex = 0;
                                SwitchInputStateTo(State.TWO_FINGERS);
                            }
                            else
                            {
                                SwitchInputStateTo(State.DECIDING);
                            }
                        }

                        // Runs for every accepted first touch, double taps included. If camera
                        // movement had to be stopped, the start time is pushed 0.3 s later, so
                        // holding for a shot takes that much longer.
                        if (cameraInput.CancelAnyFreeMovement())
                        {
                            touchStartedTime += 0.3f;
                        }
                    }

                    break;
                case State.DECIDING:
                    if (Input.touchCount > 1 &&
                        (Input.GetTouch(1).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Moved ||
                         Input.GetTouch(1).phase == TouchPhase.Stationary))
                    {
                        deltaMagnitudes = new float[NUMBER_OF_AVERAGE_TOUCHES];
                        deltaMagnitudeTimes = new float[NUMBER_OF_AVERAGE_TOUCHES];
                        touchIndex = 0;
                        SwitchInputStateTo(State.TWO_FINGERS);
                    }
                    else if (Input.touchCount == 0)
                    {
                        SwitchInputStateTo(State.FREE);
                    }
                    else if (Vector2.Distance(Input.GetTouch(0).position, firstFingerInitialPosition) >
                             FirstFingerThreshold)
                    {
                        touches = new Touch[NUMBER_OF_AVERAGE_TOUCHES];
                        touchIndex = 0;
                        SwitchInputStateTo(State.CAMERA_ONE_FINGER);
                    }
                    else if (enableSingleFingerInput && Time.timeSinceLevelLoad - touchStartedTime > SHOT_LOCK_TIME)
                    {
                        // The finger stayed within the threshold longer than SHOT_LOCK_TIME with
                        // single-finger input enabled, so aiming begins. The guide is told the
                        // press completed first; if it then blocks the shot, the state stays
                        // DECIDING and this branch runs again next frame.
                        if (guide != null)
                        {
                            guide.CompletePressDown();
                            if (guide.IsShotBlocked())
                            {
                                break;
                            }

                            // A zero turnBackTime means no countdown runs in
                            // FRONTAL_READY_TO_CANCEL.
                            turnBackTime = default;
                            SwitchInputStateTo(State.FRONTAL_READY_TO_CANCEL);
                            playerInput.ShotInputStarted();
                            cameraInput.ShowBallForShot(() => playerInput.PrepareForShot());
                        }
                        else
                        {
                            turnBackTime = default;
                            SwitchInputStateTo(State.FRONTAL_READY_TO_CANCEL);
                            playerInput.ShotInputStarted();
                            cameraInput.ShowBallForShot(() => playerInput.PrepareForShot());
                        }
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        SwitchInputStateTo(State.FREE);
                    }

                    break;
                case State.FRONTAL_READY_TO_CANCEL:
                    // Aim is held at zero every frame while the finger is inside the cancel
                    // circle.
                    playerInput.Aim(Vector2.zero);
                    if (Input.touchCount == 0 || Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        // BLOCKED holds input until the player finishes cancelling and the
                        // callback returns it to FREE.
                        SwitchInputStateTo(State.BLOCKED);
                        guide?.CancelTouch();
                        playerInput.AimCancel(() => SwitchInputStateTo(State.FREE));
                    }
                    else if (Vector2.Distance(Input.GetTouch(0).position, firstFingerInitialPosition) >
                             CancelDistance)
                    {
                        SwitchInputStateTo(State.ONE_FINGER);
                    }
                    else if (turnBackTime != 0)
                    {
                        // The countdown is armed when the finger came back into the circle from
                        // ONE_FINGER. When it runs out, the aim is cancelled but the touch stays
                        // live in READY_TO_CANCEL.
                        turnBackTime -= dt;
                        if (turnBackTime <= 0f)
                        {
                            playerInput.AimCancel();
                            SwitchInputStateTo(State.READY_TO_CANCEL);
                            turnBackTime = 0f;
                        }
                    }

                    break;
                case State.READY_TO_CANCEL:
                    playerInput.Aim(Vector2.zero);
                    if (Input.touchCount == 0 || Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        // The aim was already cancelled when the countdown ran out, so lifting
                        // here only clears the guide and frees input.
                        guide?.CancelTouch();
                        SwitchInputStateTo(State.FREE);
                    }
                    else if (Vector2.Distance(Input.GetTouch(0).position, firstFingerInitialPosition) >
                             CancelDistance)
                    {
                        // Moving out again restarts the shot, skipping the camera ShowBallForShot
                        // step used on the first start.
                        playerInput.ShotInputStarted();
                        playerInput.PrepareForShot();
                        SwitchInputStateTo(State.ONE_FINGER);
                    }

                    break;
                case State.ONE_FINGER:
                    // Back inside the cancel circle: lifting there cancels, otherwise the
                    // turn-back countdown starts from SHOT_LOCK_TIME.
                    if (Input.touchCount > 0 &&
                        Vector2.Distance(Input.GetTouch(0).position, firstFingerInitialPosition) < CancelDistance)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Ended)
                        {
                            SwitchInputStateTo(State.BLOCKED);
                            guide?.CancelTouch();
                            playerInput.AimCancel(() =>
                            {
                                SwitchInputStateTo(State.FREE);
                            });
                        }
                        else
                        {
                            turnBackTime = SHOT_LOCK_TIME;
                            SwitchInputStateTo(State.FRONTAL_READY_TO_CANCEL);
                        }
                    }
                    else if (Input.touchCount == 0 || Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        // Outside the circle, losing every touch cancels, while a touch ending
                        // there shoots with the vector from the start point; a true Shoot result
                        // blocks input.
                        if (Input.touchCount == 0)
                        {
                            SwitchInputStateTo(State.BLOCKED);
                            guide?.CancelTouch();
                            playerInput.AimCancel(() =>
                            {
                                SwitchInputStateTo(State.FREE);
                            });
                        }
                        else
                        {
                            SwitchInputStateTo(playerInput.Shoot(CalculateDeltaVector(Input.GetTouch(0).position, firstFingerInitialPosition)) ? State.BLOCKED : State.FREE);
                        }
                    }
                    else
                    {
                        // Still dragging outside the circle, so the aim follows the finger each
                        // frame.
                        playerInput.Aim(CalculateDeltaVector(Input.GetTouch(0).position, firstFingerInitialPosition));
                    }

                    break;
                case State.TWO_FINGERS:
                    // The gesture ends once no finger is left, or once the first has ended and the
                    // second is gone or has ended.
                    if (Input.touchCount == 0 ||
                        (Input.GetTouch(0).phase == TouchPhase.Ended &&
                         (Input.touchCount == 1 || Input.GetTouch(1).phase == TouchPhase.Ended)))
                    {
                        // The sums cover only the last ten frames, so SwipeZoom receives the
                        // recent pinch speed rather than the whole gesture.
                        var totalDeltaMagnitude = deltaMagnitudes.Sum();
                        var totalDeltaTime = deltaMagnitudeTimes.Sum();

                        SwitchInputStateTo(State.FREE);
                        cameraInput.SwipeZoom(totalDeltaMagnitude, totalDeltaTime);
                    }
                    else
                    {
                        if (Input.touchCount == 2)
                        {
                            // Each frame with two fingers pans by the midpoint shift and zooms by
                            // the change in finger spacing, and records that change and its time
                            // for the release swipe.
                            var midpointDelta = GetDeltaPosition(Input.GetTouch(0), Input.GetTouch(1));
                            var magnitude = GetDeltaMagnitude(Input.GetTouch(0), Input.GetTouch(1));
                            deltaMagnitudeTimes[touchIndex] = Input.GetTouch(0).deltaTime;
                            deltaMagnitudes[touchIndex++] = magnitude;
                            if (touchIndex == deltaMagnitudes.Length)
                                touchIndex = 0;
                            cameraInput.MoveAndZoom(midpointDelta, magnitude); 
                        }
                        else if (Input.touchCount == 1)
                        {
                            // With one finger left, zeros are recorded so the pinch swipe fades
                            // out, and the camera pans with that finger.
                            deltaMagnitudeTimes[touchIndex] = 0;
                            deltaMagnitudes[touchIndex++] = 0;
                            if (touchIndex == deltaMagnitudes.Length)
                                touchIndex = 0;
                            cameraInput.MoveAndZoom(Input.GetTouch(0).deltaPosition, 0);
                        }
                    }

                    break;
                case State.CAMERA_ONE_FINGER:
                    if (Input.touchCount == 0 || Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        Vector2 sum = Vector2.zero;
                        float sumTime = 0;
                        // Sums the last ten frames of the drag; slots not yet written are default
                        // touches with zero delta and time.
                        foreach (var touch in touches)
                        {
                            sum += touch.deltaPosition;
                            sumTime += touch.deltaTime;
                        }

                        // Short flicks under FirstFingerThreshold end without a swipe.
                        if (sum.magnitude > FirstFingerThreshold)
                        {
                            cameraInput.SwipeMove(sum, sumTime);
                        }

                        SwitchInputStateTo(State.FREE);
                    }
                    else
                    {
                        cameraInput.Move(Input.GetTouch(0).deltaPosition);
                        touches[touchIndex++] = Input.GetTouch(0);
                        if (touchIndex == touches.Length)
                            touchIndex = 0;
                    }

                    break;

                case State.BLOCKED:
                    break;
            }
        }

        public void SetQuickMenuRect(Button openButton)
        {
            // Without a RectTransform on the button, the quick menu check is skipped.
            hasOpenQuickMenu = openButton.TryGetComponent<RectTransform>(out openQuickMenuRect);
        }

        private bool IsOverQuickMenu(Vector2 pos)
        {
            if (!hasOpenQuickMenu) return false;
            // The screen point is converted into the rect's local space and tested against half
            // its width and height around the local origin.
            var pointInRectTransform = openQuickMenuRect.InverseTransformPoint(pos);
            return Mathf.Abs(pointInRectTransform.x) < (openQuickMenuRect.rect.width / 2) &&
                   Mathf.Abs(pointInRectTransform.y) < (openQuickMenuRect.rect.height / 2);
        }

        /// <summary>
        /// Example: touch 0 at (100,100) that moved (10,0) and touch 1 resting at (200,100). The
        /// midpoint was (145,100) last frame and is (150,100) now, so the pan is (5,0).
        /// </summary>
        private static Vector2 GetDeltaPosition(Touch touchZero, Touch touchOne)
        {
            // Find the position in the previous frame of each touch.
            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the midpoint between the touches in each frame.
            var locationCurrFrame = (touchOne.position + touchZero.position) / 2;
            var locationLastFrame = (touchZeroPrevPos + touchOnePrevPos) / 2;

            return locationCurrFrame - locationLastFrame;
        }

        /// <summary>
        /// With the same touches, the spacing was 110 and is now 100, giving −10; fingers closing
        /// give negative values and spreading gives positive ones.
        /// </summary>
        private static float GetDeltaMagnitude(Touch touchZero, Touch touchOne)
        {
            // Find the position in the previous frame of each touch.
            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            return touchDeltaMag - prevTouchDeltaMag;
        }
        
    }
}
