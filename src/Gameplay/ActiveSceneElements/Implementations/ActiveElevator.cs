/*
 * Moves a cabin back and forth between two local-space points and, when the ball is on its floor,
 * carries the ball to the next station, stops, and hands control on. Position is a ratio t from 0
 * (firstPosition) to 1 (secondPosition). Update advances t and interpolates the cabin, while State
 * decides whether the cabin runs end to end, heads for a station, waits for its floor to clear, or
 * freezes after BallInHole. A looping FMOD sound restarts on each leg and stops whenever the cabin
 * halts.
 */
using System.Collections.Generic;
using Gameplay.ActiveSceneElements;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using FMODUnity;
using FMOD.Studio;
using STOP_MODE = FMOD.Studio.STOP_MODE;

namespace Gameplay.ActiveSceneElements.Implementations
{
    public class ActiveElevator : ControlObjectFinished
    {
        private const string ELEVATOR_SOUND = "event:/Props/Elevator_Yellow_Industrial";
        
        private enum State
        {
            RUNNING,
            STOPPING,
            STOPPED,
            STOPPED_IN_HOLE,
        }
        
        [SerializeField] private Vector3 firstPosition;
        [SerializeField] private Vector3 secondPosition;
        [Range(0,1)]
        [SerializeField] private List<float> stationsRatio;
        [SerializeField] private Transform cabin;
        
        [SerializeField] private Collider2D floorCollider;
        [SerializeField] private CameraController cameraController;
        
        [SerializeField] private float speed;
        [SerializeField] private bool shouldStopOnInHole;
        [SerializeField] private Transform surfaceLimit;

        private State state;
        private int direction;
        private float t;
        /// <summary>
        /// The t value the current leg ends at: 0 or 1 while running, a station ratio while
        /// stopping.
        /// </summary>
        private float limit;
        private TheBall ball;
        private Transform ballParent;
        /// <summary>
        /// Units per second by which the ball is lifted inside the cabin while stopping; 0 when no
        /// lift is needed.
        /// </summary>
        private float correctionSpeed;
        
        private EventInstance instance;
        
        private void Reset()
        {
            // With this default, a full run from 0 to 1 takes 1 / 0.005 = 200 seconds, since t
            // changes by speed each second.
            speed = 0.005f;
        }

        private void Start()
        {
            ball = FindObjectOfType<TheBall>();
            // Runs before ballParent is stored; state still holds RUNNING, the enum default, so
            // the ball is not reparented here.
            ResetState();
            
            SceneController.BallInHole += BallInHole;
            ballParent = ball.transform.parent;

            InGameGui.MenuSwitch += MenuSwitch;
        }

        private void MenuSwitch(bool paused)
        {
            instance.setPaused(paused);
        }

        private void OnDestroy()
        {
            // Unsubscribing keeps the static events from calling into a destroyed elevator.
            SceneController.BallInHole -= BallInHole;
            InGameGui.MenuSwitch -= MenuSwitch;

            StopSoundLoop();
        }
        
        public override void ResetState()
        {
            cabin.position = transform.TransformPoint(firstPosition);
            t = 0;
            direction = 1;
            limit = 1;
            // While stopping, the ball is a child of the cabin, so it is given back its original
            // parent.
            if (state == State.STOPPING)
            {
                ball.transform.SetParent(ballParent);
            }
            state = State.RUNNING;
            
            StopSoundLoop();
            
            PlaySound();
        }

        void BallInHole()
        {
            if (shouldStopOnInHole)
            {
                state = State.STOPPED_IN_HOLE;
                
                StopSoundLoop();
            }
        }
        
        private void Update()
        {
            if (state == State.STOPPED_IN_HOLE)
            {
                return;
            }

            if (state == State.STOPPED)
            {
                // Resumes upward only once the positions of both the ball and zucko are off the
                // floor collider.
                if (!floorCollider.OverlapPoint(ball.transform.position) && !floorCollider.OverlapPoint(zucko.transform.position))
                {
                    direction = 1;
                    limit = 1;
                    state = State.RUNNING;
                    
                    PlaySound();
                }

                return;
            }
            
            t += direction*speed*Time.deltaTime;

            // Example: t 0.999, speed 0.005 and a 0.5 second frame give 1.0015; t is clamped to
            // the limit, so the cabin never overshoots an end or a station.
            if (direction > 0 && t >= limit || direction < 0 && t <= limit)
            {
                t = limit;
                direction *= -1;
                cabin.position = Vector3.Lerp(
                    transform.TransformPoint(firstPosition),
                    transform.TransformPoint(secondPosition), t);
                
                if (state == State.RUNNING)
                {
                    // While running, the cabin swaps between the two ends and restarts the sound
                    // for the new leg.
                    limit = limit >= 1 ? 0 : 1;
                    
                    StopSoundLoop();
                    
                    PlaySound();
                   
                }
                else if (state == State.STOPPING)
                {
                    // On arrival at the station, the ball is released from the cabin, the camera
                    // becomes cancelable, and zucko is sent to the ball with ControlFinished as
                    // the callback.
                    state = State.STOPPED;
                    
                    ball.transform.SetParent(ballParent);
                    cameraController.SetStateCancelable();
                    zucko.MoveToBall(ball.transform.position, ControlFinished);
                    
                    StopSoundLoop();
                }
            }
            else
            {
                cabin.position = Vector3.Lerp(
                    transform.TransformPoint(firstPosition),
                    transform.TransformPoint(secondPosition), t);
                
                if (state == State.STOPPING && correctionSpeed > 0)
                {
                    // Lifts the ball a little in cabin space each frame, so it reaches surface
                    // height as the cabin arrives.
                    ball.transform.localPosition += Vector3.up * (correctionSpeed * Time.deltaTime);
                }
            }
        }

        public override bool IsControlObjectTriggered(Collider2D col)
        {
            // Triggers only while running and when the ball's position lies inside the floor
            // collider; the collider argument is not consulted.
            return state == State.RUNNING
                    && floorCollider.OverlapPoint(ball.transform.position);
        }

        public override void ExecuteControl()
        {
            state = State.STOPPING;
            // Parenting the ball to the cabin makes it ride along as the cabin moves.
            ball.transform.SetParent(cabin.transform);
            if (direction > 0)
            {
                // Example with stations 0.25, 0.5 and 0.75: going up from t 0.4 picks 0.5, and
                // going down (the loop below) picks 0.25. If no station lies ahead, limit stays at
                // the end the cabin was already heading for.
                for (int i = 0; i < stationsRatio.Count; i++)
                {
                    var station = stationsRatio[i];
                    if (station > t)
                    {
                        limit = station;
                        break;
                    }
                }
            }
            else
            {
                for (int i = stationsRatio.Count-1; i >= 0; i--)
                {
                    var station = stationsRatio[i];
                    if (station < t)
                    {
                        limit = station;
                        break;
                    }
                }
            }

            correctionSpeed = 0;
            if (ball.transform.localPosition.y < surfaceLimit.localPosition.y)
            {
                var delta = Mathf.Abs(t - limit);
                if (delta != 0)
                {
                    // Spreads the height gap over the remaining travel time, |t - limit| / speed.
                    // Example: speed 0.005 and a delta of 0.1 give 20 seconds; a gap of 0.4 then
                    // gives 0.02 per second.
                    correctionSpeed = speed *
                                      (surfaceLimit.localPosition.y - ball.transform.localPosition.y) / delta;
                }
                else
                {
                    // Already at the station, so the ball is placed at surface height at once.
                    var ballPosition = ball.transform.localPosition;
                    ballPosition.y = surfaceLimit.localPosition.y;
                    ball.transform.localPosition = ballPosition;
                }
            }

            // The camera moves to the station's position over the same travel time, in seconds.
            cameraController.GoToCenterCinematicView(
                Vector3.Lerp(
                    transform.TransformPoint(firstPosition),
                    transform.TransformPoint(secondPosition), limit), -30,
                Mathf.Abs(limit - t) / speed);
        }
        
        private void StopSoundLoop()
        {
            instance.stop(STOP_MODE.ALLOWFADEOUT);
        }

        private void PlaySound()
        {
            // Stops any previous loop so only one instance plays.
            instance.stop(STOP_MODE.ALLOWFADEOUT);
            
            instance = RuntimeManager.CreateInstance(ELEVATOR_SOUND);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
            instance.start();
            // Release lets FMOD free the instance once it stops, while the stored handle can still
            // stop or pause it until then.
            instance.release();
        }
    }
}
