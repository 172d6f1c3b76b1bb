/*
 * Runs one golf level as a small state machine. The ball's shot callback switches it to
 * BALL_MOVING. When the ball stops, OnBallStoppedMoving checks in turn for the hole, out of
 * bounds, delayed hazards and control objects before counting an ordinary strike. Awake wires the
 * hazards and control objects to call back here, and each callback checks the current state first.
 * The strike count, the smart-ball par limit and iron mode decide whether a failure reloads the
 * level or wipes all progress.
 */
using System;
using System.Collections;
using System.Linq;
using VeldeFen;
using VeldeFen.GolfClubWasteland;
using VeldeFen.GolfClubWasteland.Gameplay.IndividualElementsControllers.SceneEndings;
using Belbelia;
using UnityEngine;

#pragma warning disable 0067

public class SceneController : MonoBehaviour
{
    /// <summary>
    /// Raised from InHole right after the sinking shot is counted.
    /// </summary>
    public static event Action BallInHole;
    /// <summary>
    /// Raised with true when the intro camera move starts and with false once the intro is done.
    /// </summary>
    public static event Action<bool> LevelIntro;
    
    public Vector3 LowerLeftLimit => lowerLeftCornerLimit.position;
    public Vector3 UpperRightLimit => upperRightCornerLimit.position;

    /// <summary>
    /// World units past the limits that a moving ball may travel before Update treats it as lost. A
    /// stopped ball is tested against the exact limits in IsOutOfBoundsNoOffset.
    /// </summary>
    private const int CAMERA_BOUNDS_OFFSET = 1;
    /// <summary>
    /// A sink counts as lucky when the shot started at least this far from the hole.
    /// </summary>
    private const float PLAYER_HOLE_DISTANCE_TRIGGER_LUCKY = 12.5f;
    /// <summary>
    /// A shot this short or shorter, together with the ball stopping within
    /// BALL_HOLE_DISTANCE_TRIGGER_UN_LUCKY of the hole, counts as one unlucky near miss.
    /// </summary>
    private const float PLAYER_HOLE_DISTANCE_TRIGGER_UN_LUCKY = 1.3f;
    private const float EXTRA_CLOSE_UNLUCKY_DISTANCE = 0.5f;
    private const float BALL_HOLE_DISTANCE_TRIGGER_UN_LUCKY = 0.5f;
    /// <summary>
    /// Number of near misses needed before the unlucky reaction plays. The counter then goes back
    /// to zero.
    /// </summary>
    private const int ZUCKO_ANGRY_COUNT = 2;
    
    /// <summary>
    /// BallStartMoving accepts both IDLE and PAUSED_MOVING, so a control object can set a paused
    /// ball moving again.
    /// </summary>
    private enum ControllerStates 
    {
        IDLE,                   // no movement, init state, waiting for user input
        BALL_MOVING,            // movement of the ball in progress
        PAUSED_MOVING           // ball moving paused, because hazard will be handled, hole reach occured, OOS...
    }

    [SerializeField]
    public ColorConsts.MenuColor menuColor;
    
    [SerializeField] 
    private GameObject initialBallPosition;
    [SerializeField] 
    private bool setInitialBallPosition;

    [Header("Bounds And Colliders")]
    
    [SerializeField]
    private Transform lowerLeftCornerLimit;
    [SerializeField]
    private Transform upperRightCornerLimit;
    [SerializeField]
    private Collider2D[] hazards;
    [SerializeField]
    private Collider2D[] sandSurfaces;
    /// <summary>
    /// Awake replaces these hazard and control arrays, and resetableGameObjects, with searches over
    /// the whole scene. Values set in the inspector are overwritten.
    /// </summary>
    [SerializeField]
    private InstantHazard[] instantHazards;
    [SerializeField]
    private DelayedHazard[] delayedHazards;
    [SerializeField]
    private ControlObjectFinished[] controlToIdleObjects;
    [SerializeField]
    private ControlObjectResume[] controlToResumeObjects;
    [SerializeField]
    private ResetableGameObject[] resetableGameObjects;
    
    [Header("Controlled objects")]
    
    [SerializeField]
    private TheBall ball;
    [SerializeField]
    private Collider2D ballCollider;
    [SerializeField]
    private Collider2D holeCollider;
    [SerializeField]
    private ZuckoController player;
    [SerializeField]
    private EndOfHolePanel endOfHolePanel;
    [SerializeField]
    private Transform zuckoExitPoint;
    /// <summary>
    /// When set, StartLevel cuts the radio signal. Otherwise it restores a signal that was lost.
    /// </summary>
    [SerializeField]
    private bool radioInterfirence;
    [SerializeField]
    private Transform zuckoExitPointIronReset;
    /// <summary>
    /// Hidden once the intro finishes, whether or not the camera pan runs.
    /// </summary>
    [SerializeField]
    private GameObject objectToHide;
    
    [Header("Scene Finish")]
    [SerializeField]
    private WalkOutOfCourse walkOutOfCourse;

    [SerializeField] 
    private CinematicPlayer cinematic;

    /// <summary>
    /// Counts near misses across strikes. ResetLevel does not clear it. Only reaching
    /// ZUCKO_ANGRY_COUNT does.
    /// </summary>
    private int zuckoAngryCounter;
    private bool hasWalkoutCourse;
    private bool hasCinematic;
    private bool hasObjectToHide;
    private CameraController cameraController;
    private ControllerStates controlState;
    /// <summary>
    /// Goes up once per finished strike, once per iron-mode hazard and once for the sinking shot.
    /// ResetLevel sets it back to 0.
    /// </summary>
    private int numberOfStrikes;
    private InputManager inputManager;
    private bool shouldShowWikiMessage = false;
    /// <summary>
    /// True while a reset coroutine runs, so ball-stopped events during the fade are ignored.
    /// </summary>
    private bool resetLevelInProgress = false;

    private void Awake()
    {
        // A static event, so OnDestroy must unsubscribe. Otherwise the destroyed controller would
        // still be called on later menu switches.
        InGameGui.MenuSwitch += MenuSwitch;
        
        controlState = ControllerStates.IDLE;
        // The shot handler is added with +=, but the stop handler is assigned with =, which
        // replaces any stop handler already set.
        ball.onShotCallback += BallStartMoving;
        ball.onStopCallback = OnBallStoppedMoving;

        inputManager = FindObjectOfType<InputManager>();
        
        cameraController = FindObjectOfType<CameraController>();

        // Moves the ball and the player to the start marker before the scene objects are wired.
        if (setInitialBallPosition && initialBallPosition != null)
        {
            ball.gameObject.transform.position = initialBallPosition.transform.position;
            player.gameObject.transform.position = initialBallPosition.transform.position;
        }

        InitializeActiveSceneObjects();

        // With no exit point set, one is made half a level-width right of the right limit and half
        // a level-height below the top. Limits (0,0) and (20,10) give a half-size of (10,5) and an
        // exit at (30,5).
        if (zuckoExitPoint == null)
        {
            zuckoExitPoint = new GameObject("VirtualZuckoExitPoint").transform;
            Vector3 dimension = 0.5f * (upperRightCornerLimit.position - lowerLeftCornerLimit.position);
            zuckoExitPoint.position = upperRightCornerLimit.position + dimension.x * Vector3.right - Vector3.up * dimension.y;
        }

        // This is the mirror on the left side. The same limits give (-10,5).
        if (zuckoExitPointIronReset == null)
        {
            zuckoExitPointIronReset = new GameObject("VirtualZuckoExitPointIronReset").transform;
            Vector3 dimension = 0.5f * (upperRightCornerLimit.position - lowerLeftCornerLimit.position);
            zuckoExitPointIronReset.position = new Vector2(lowerLeftCornerLimit.position.x - dimension.x, upperRightCornerLimit.position.y - dimension.y);
        }
        
        //this should fix ui versioning issue
        if (InGameGui.instance != null)
        {
            InGameGui.instance.UpdateScore(numberOfStrikes);
        }
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
    }

    private void MenuSwitch(bool opened)
    {
        // Stops scaled time while the menu is open. Coroutines waiting on WaitForSeconds and
        // Invoke calls also pause, because they use scaled time.
        Time.timeScale = opened ? 0 : 1;
    }
    
    private void Start()
    {
        // Records once which optional finish objects are set, for StartLevel and
        // HoleFinishedGoToNext to check.
        hasWalkoutCourse = walkOutOfCourse != null;
        hasCinematic = cinematic != null;
        hasObjectToHide = objectToHide != null;

        // A level already finished starts the camera at the ball. Otherwise it starts at the hole,
        // because StartLevel will then pan over the scene.
        if(GameManager.instance != null && GameManager.instance.IsAlreadyFinishedCurrentLevel())
        {
            cameraController.InitializeStartingPositionsAlreadyFinished(initialBallPosition.transform.position);
        }
        else
        {
            cameraController.InitializeStartingPositions(holeCollider.gameObject.transform.position);
        }
    }

    /// <summary>
    /// menuCameraOffset receives the progress of the camera move, and menuSwitchFinished runs when
    /// that move ends. finished runs at once for a level already finished, or after the scene pan
    /// otherwise.
    /// </summary>
    public void StartLevel(Action<float> menuCameraOffset, Action menuSwitchFinished, Action finished)
    {
        LevelIntro?.Invoke(true);
        cameraController.MenuSwitchCamera(menuCameraOffset, delegate
        {
            menuSwitchFinished();
            //if level has already been passed we don't need to show it
            if(GameManager.instance != null && GameManager.instance.IsAlreadyFinishedCurrentLevel())
            {
                LevelIntro?.Invoke(false);
                finished();
                if (hasObjectToHide)
                {
                    objectToHide.SetActive(false);
                }
            }
            else
            {
                cameraController.PanCamOnScene(() =>
                {
                    LevelIntro?.Invoke(false);
                    finished();
                    if (hasObjectToHide)
                    {
                        objectToHide.SetActive(false);
                    }
                });
            }
        });

        if (radioInterfirence)
        {
            Radio.instance.SignalLost();
        }
        else
        {
            if (Radio.instance.ConnectionLost)
            {
                Radio.instance.SignalEstablished();
            }
        }
        
        GraphicSettingsManager.instance.SetUpLevelGraphics();
    }
    
    /// <summary>
    /// Puts resettable objects, ball, player, camera, input and the score back to their starting
    /// state. The reset coroutines call it between a fade to black and a fade back.
    /// </summary>
    private void ResetLevel()
    {
        foreach (ResetableGameObject resetableGameObject in resetableGameObjects)
        {
            resetableGameObject.ResetState();
        }
        
        ball.ResetToStart();
        ball.gameObject.transform.position = initialBallPosition.transform.position;

        player.gameObject.transform.position = initialBallPosition.transform.position;
        ball.SetSurface(SurfaceType.Normal);
        player.ResetState();
        cameraController.ResetCameraState();
        inputManager.EnableInput();
        inputManager.EnableShotInput(true);

        numberOfStrikes = 0;
        
        InGameGui.instance.UpdateScore(numberOfStrikes);
        InGameGui.instance.ShowIngameScore();
        InGameGui.instance.DisableShootIndicator();
        
        controlState = ControllerStates.IDLE;
    }

    private void InitializeActiveSceneObjects()
    {
        // Instant hazards get two callbacks. OnInstantHazardTriggered acts only on a moving ball,
        // and HazardOccured runs once the hazard has played out.
        instantHazards = FindObjectsOfType<InstantHazard>();
        for (int i = 0; i < instantHazards.Length; i++)
        {
            instantHazards[i].SetCallbacks(OnInstantHazardTriggered, HazardOccured);
        }

        delayedHazards = FindObjectsOfType<DelayedHazard>();
        for (int i = 0; i < delayedHazards.Length; i++)
        {
            delayedHazards[i].SetCallbacks(HazardOccured);
        }

        controlToIdleObjects = FindObjectsOfType<ControlObjectFinished>();
        for (int i = 0; i < controlToIdleObjects.Length; i++)
        {
            // Idle-type control objects end the strike through FinishStrikeAfterControl, while
            // resume-type objects set the ball moving again through BallStartMoving.
            controlToIdleObjects[i].SetCallbacks(FinishStrikeAfterControl);
        }

        controlToResumeObjects = FindObjectsOfType<ControlObjectResume>();
        for (int i = 0; i < controlToResumeObjects.Length; i++)
        {
            controlToResumeObjects[i].SetCallbacks(BallStartMoving);
        }

        resetableGameObjects = FindObjectsOfType<ResetableGameObject>();
    }

    private void Update()
    {
        // IsOutOfBounds is true only while the ball is moving. Setting PAUSED_MOVING first lets
        // HazardOccured accept the call.
        if (IsOutOfBounds())
        {
            controlState = ControllerStates.PAUSED_MOVING;
            HazardOccured();
        }
    }

    private void OnInstantHazardTriggered(InstantHazard hazard)
    {
        // Triggers that arrive while the ball is not moving are ignored. Pausing before
        // ExecuteHazard lets the hazard's later HazardOccured call through.
        if (controlState == ControllerStates.BALL_MOVING)
        {
            controlState = ControllerStates.PAUSED_MOVING;
            hazard.ExecuteHazard();   
        }
    }

    private void HazardOccured()
    {
        // Outside PAUSED_MOVING it only logs an error, so no strike is reset or counted.
        if (controlState == ControllerStates.PAUSED_MOVING)
        {
            TriggerAchievement(AchievementManager.AchievementID.FirstHazard);
            ResetStrikeWhenHazardOccured();
        }
        else
        {
            VeldeFen.Debug.Log.E("BallStartMoving STATE WAS NOT PAUSED_MOVING");
        }
    }
    
    /// <summary>
    /// Returns the ball to its last position. Once the camera is back, iron mode counts the strike
    /// and starts the self-destruct that wipes progress. Other modes finish the strike without
    /// walking the player over, and play the splash only if the challenge limit was not hit.
    /// </summary>
    private void ResetStrikeWhenHazardOccured()
    {
        ball.ResetToLast();
        player.HazardOccured();

        cameraController.ReturnToBestPosition(delegate
        {
            if (GamePrefManager.IsIronModeSelected())
            {
                numberOfStrikes++;
                InGameGui.instance.UpdateScore(numberOfStrikes);
                StartCoroutine(ExplodeAndReset(true, true));
            }
            else
            {
                if(StrikeFinished(false))
                {
                    InGameGui.instance.PlaySplashReverseDouble(ball.transform.position);
                }
            }
        });
    }

    /// <summary>
    /// The first delayed hazard whose check passes wins, and the rest are not checked.
    /// </summary>
    private bool DelayedHazardTriggered()
    {
        for (int i = 0; i < delayedHazards.Length; i++)
        {
            if (delayedHazards[i].IsHazardTriggered(ballCollider, ball.transform.position))
            {
                controlState = ControllerStates.PAUSED_MOVING;
                delayedHazards[i].ExecuteHazard(player, ball);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Resume objects are checked before idle objects, and only the first match runs.
    /// </summary>
    private bool ControlObjectTriggered()
    {
        for (int i = 0; i < controlToResumeObjects.Length; i++)
        {
            if (controlToResumeObjects[i].IsControlObjectTriggered(ballCollider, ball.transform.position))
            {
                controlState = ControllerStates.PAUSED_MOVING;
                controlToResumeObjects[i].ExecuteControl(ball);
                return true;
            }
        }

        for (int i = 0; i < controlToIdleObjects.Length; i++)
        {
            if (controlToIdleObjects[i].IsControlObjectTriggered(ballCollider))
            {
                controlState = ControllerStates.PAUSED_MOVING;
                controlToIdleObjects[i].ExecuteControl();
                return true;
            }
        }
        
        return false;
    }
    
    private void BallStartMoving()
    {
        if (controlState == ControllerStates.IDLE || controlState == ControllerStates.PAUSED_MOVING)
        {
            controlState = ControllerStates.BALL_MOVING;
        }
        else
        {
            VeldeFen.Debug.Log.E("BallStartMoving STATE WAS NOT IDLE");
        }
    }

    private void FinishStrikeAfterControl()
    {
        if (controlState == ControllerStates.PAUSED_MOVING)
        {
            StrikeFinished(false);
        }
        else
        {
            VeldeFen.Debug.Log.E("BallStartMoving STATE WAS NOT PAUSED_MOVING it was " + controlState);
        }
    }

    private void OnBallStoppedMoving()
    {
        // Stops reported while a reset runs count as no strike, hazard or hole.
        if (resetLevelInProgress)
        {
            return;
        }
        
        //check if ball in hole
        //else if out of bounds => hazard
        //else if hazard triggered => hazard occured
        //else if control object triggered => control object triggered
        //else none of above => strike finished
        if (CheckIfBallInCurrentHole())
        {
            InHole();
        }
        else if (IsOutOfBoundsNoOffset())
        {
            controlState = ControllerStates.PAUSED_MOVING;
            HazardOccured();
        }
        else if (!DelayedHazardTriggered() && !ControlObjectTriggered()) 
        {
            StrikeFinished(true);
        }
    }

    /// <summary>
    /// Only smart-ball mode has a limit, the current level's par. With par 4, the fourth strike
    /// reaches it.
    /// </summary>
    private bool ChallengeLimitReached()
    {
        if (GamePrefManager.AreSmartBallsSelected())
        {
            SceneListItem currentLevel = GameManager.instance.GetCurrentLevel();
            return numberOfStrikes >= currentLevel.Pair;
        }

        return false;
    }
    
    #region Level end and proceed logic

    /// <summary>
    /// isShort skips the two-second wait while the player walks back to the start.
    /// </summary>
    public void ResetLevelFromUI(bool isShort)
    {
        StartCoroutine(ResetLevelInternal(isShort));
        AnayliticManager.ReportLevelReset(GameManager.instance.GetCurrentLevel().Title, numberOfStrikes);
    }

    public void ResetLevelFast()
    {
        StartCoroutine(ResetLevelInternalFast());
        AnayliticManager.ReportLevelReset(GameManager.instance.GetCurrentLevel().Title, numberOfStrikes);
    }

    /// <summary>
    /// Iron mode wipes every level's progress and pushes that to the cloud before the sequence.
    /// Afterwards it walks the player out and resets the whole game. Other modes reload only this
    /// level through ResetLevelInternal.
    /// </summary>
    private IEnumerator ExplodeAndReset(bool ironMode, bool isFromHazard = false)
    {
        InGameGui.instance.DisablePause();
        
        //proceed for first iron mode fail since we rest all progress afterwards
        if (ironMode)
        {
            GamePrefManager.ResetGameProgress(GameManager.Levels.Select((p) => p.FileName).ToList());
            CloudSyncManager.instance.SetAllLevesToCloud();
        }
        //adding failed message
        string messageKey = isFromHazard ? "message_self_destruct_after_hazard" : "message_self_destruct";
        string failedMessage = LocalizationManager.instance.GetLocalizedValue(messageKey);
        InGameGui.instance.ShowNotification(failedMessage, 2f);
        // Random.value > 0.25 makes the angry slap play about three times in four.
        if (UnityEngine.Random.value > 0.25f)
        {
            player.AngrySlap();
        }
        // The 2-second wait matches the notification's display time, and the sound plays 1 s
        // before the explosion.
        yield return new WaitForSeconds(2f);
        ball.PlayExplodeSound();
        yield return new WaitForSeconds(1f);
        ball.HideBall();
        ball.TriggerExplosion();
        yield return new WaitForSeconds(1.3f);
        ball.DisableExplosion();
        if (ironMode)
        {
            player.MoveZuckoTo(zuckoExitPointIronReset.position);
            yield return new WaitForSeconds(2f);
            ResetAfterWalkoutIronMode();
        }
        else
        {
            StartCoroutine(ResetLevelInternal());
        }
    }

    /// <summary>
    /// Marks a reset in progress and sends the player toward the start. Then it fades out, resets
    /// behind the black screen and fades back, re-enabling pause only at the end.
    /// </summary>
    private IEnumerator ResetLevelInternal(bool isShort = false)
    {
        resetLevelInProgress = true;
        InGameGui.instance.DisablePause();
        player.MoveZuckoTo(initialBallPosition.transform.position);
        
        if (!isShort)
        {
            yield return new WaitForSeconds(2f);
        }
        
        // The reset waits for the full fade, so the jump to the start happens off screen.
        yield return InGameGui.instance.FadeToBlack(1f);
        ResetLevel();
        ball.ShowBall();
        yield return new WaitForSeconds(0.2f);
        yield return InGameGui.instance.FadeOutFromBlack(1f);
        InGameGui.instance.EnablePause();
        resetLevelInProgress = false;
    }
    
    /// <summary>
    /// Same order as ResetLevelInternal with no walk wait, half-second fades and no pause between
    /// them.
    /// </summary>
    private IEnumerator ResetLevelInternalFast()
    {
        resetLevelInProgress = true;
        InGameGui.instance.DisablePause();
        player.MoveZuckoTo(initialBallPosition.transform.position);
        yield return InGameGui.instance.FadeToBlack(0.5f);
        ResetLevel();
        ball.ShowBall();
        yield return InGameGui.instance.FadeOutFromBlack(0.5f);
        InGameGui.instance.EnablePause();
        resetLevelInProgress = false;
    }

    private void ResetAfterWalkoutIronMode()
    {
        Radio.instance.StopRadio();
        DontDestroyCanvas.ResetingGame();
    }
    
    // Returns true if normal continue and false if challenge mode failed
    private bool StrikeFinished(bool moveZuckoToBall)
    {
        // The strike is counted before the limit check, so the shot that reaches par already
        // counts toward it.
        numberOfStrikes++;
        
        InGameGui.instance.UpdateScore(numberOfStrikes);

        // With par 3, the third strike ends here and returns false, so callers skip their own
        // follow-up such as the splash.
        if (ChallengeLimitReached())
        {
            if (GamePrefManager.IsIronModeSelected())
            {
                StartCoroutine(ExplodeAndReset(true));
            }
            else
            {
                StartCoroutine(ExplodeAndReset(false));
            }
            
            return false;
        }

        // Sand is picked only if the ball is touching a sand collider when it stops.
        ball.SetSurface(CheckSurface());
        
        cameraController.StopFollowing();
        inputManager.EnableInput();
        // When the player must walk to the ball, shot input stays off until the walk's callback
        // turns it back on.
        inputManager.EnableShotInput(!moveZuckoToBall);
        
        if (moveZuckoToBall)
        {
            controlState = ControllerStates.PAUSED_MOVING;
            // Unlucky is decided before the walk starts. The extra-close check runs only for an
            // unlucky shot.
            bool isUnLucky = DecideIsUnLucky();

            bool isExtraClose = false;
            if (isUnLucky)
            {
                isExtraClose = IsExtraCloseUnlucky(); 
            }

            player.MoveToBall(ball.transform.position, delegate
            {
                // Only when the walk finishes does control return to IDLE and the next shot become
                // possible.
                controlState = ControllerStates.IDLE;
                inputManager.EnableShotInput(true);
            }, null, isUnLucky, isExtraClose, ball.isLuckyShot);
        }
        else
        {
            controlState = ControllerStates.IDLE;
        }

        return true;
    }

    /// <summary>
    /// Returns Sand for the first touched sand collider, otherwise Normal.
    /// </summary>
    private SurfaceType CheckSurface()
    {
        for (int i = 0; i < sandSurfaces.Length; i++)
        {
            Collider2D sand = sandSurfaces[i];
            if (this.ballCollider.IsTouching(sand))
            {
                return SurfaceType.Sand;
            }
        }

        return SurfaceType.Normal;
    }

    private bool IsOutOfBounds()
    {
        Vector3 ballPosition = ball.transform.position;
        // The top edge is not checked, so a ball flying high above the level is not lost. With the
        // right limit at x = 20, a moving ball is lost past x = 21.
        return (ballPosition.x > upperRightCornerLimit.position.x + CAMERA_BOUNDS_OFFSET 
                || ballPosition.x < lowerLeftCornerLimit.position.x - CAMERA_BOUNDS_OFFSET 
                || ballPosition.y < lowerLeftCornerLimit.position.y - CAMERA_BOUNDS_OFFSET)
               && ball.isMoving;
    }

    private bool IsOutOfBoundsNoOffset()
    {
        Vector3 ballPosition = ball.transform.position;
        // The same test with no offset, run once the ball has stopped. A ball resting at x = 20.5
        // with the right limit at 20 counts as out.
        return ballPosition.x > upperRightCornerLimit.position.x 
               || ballPosition.x < lowerLeftCornerLimit.position.x 
               || ballPosition.y < lowerLeftCornerLimit.position.y;
    }

    private bool CheckIfBallInCurrentHole()
    {
        // Relies on the physics contacts between the two colliders at the moment the ball stops.
        return ballCollider.IsTouching(holeCollider);
    }

    private void InHole()
    {
        // The sinking shot counts as a strike before the score is reported and written.
        numberOfStrikes++;
        BallInHole?.Invoke();
        AnayliticManager.ReportLevelEnd(GameManager.instance.GetCurrentLevel().Title, numberOfStrikes);
        //check if the wiki unlocked event will be triggered
        shouldShowWikiMessage = GameManager.instance.IsNewWikiUnlocked(numberOfStrikes);
        GameManager.instance.TryToWriteScore(numberOfStrikes, false);
        InGameGui.instance.HideQuickMenu();

        // Smart balls go through the level end screen first. Other modes head straight to the next
        // scene, after the lucky animation if it applies.
        if (GamePrefManager.AreSmartBallsSelected())
        {
            if (DecideIsLucky())
            {
                player.ExecuteLuckyShotAnimation(ShowLevelEndScreen);
            }
            else
            {
                ShowLevelEndScreen();
            }
        }
        else
        {
            if (DecideIsLucky())
            {
                player.ExecuteLuckyShotAnimation(HoleFinishedGoToNext);
            }
            else
            {
                HoleFinishedGoToNext();
            }
            
            // The Story achievement is given only outside smart-ball mode, on the last playable
            // level.
            if (GameManager.instance.IsLastPlayableLevel())
            {
                TriggerAchievement(AchievementManager.AchievementID.Story);
            }   
        }

        InGameGui.instance.UpdateScore(numberOfStrikes);
    }

    private void ShowWikiMessageIfNecessary()
    {
        // Clears the flag before showing, so the notification appears at most once per hole.
        if (shouldShowWikiMessage)
        {
            shouldShowWikiMessage = false;
            InGameGui.instance.ShowNotification(LocalizationManager.instance.GetLocalizedValue("newWikiEntryUnlockedNotification"), 5f);
        }
    }

    private bool DecideIsLucky()
    {
        if (ball.isLuckyShot)
        {
            return true;
        }
        
        // A shot started 13 units from the hole is lucky, and one from 12 units is not, unless the
        // ball flagged it lucky.
        return Mathf.Abs(Vector3.Distance(ball.GetLastPosition(), holeCollider.transform.position ))
               >= PLAYER_HOLE_DISTANCE_TRIGGER_LUCKY;
    }

    private bool DecideIsUnLucky()
    {
        if (ball.isUnLuckyShot)
        {
            return true;
        }
        
        // For example, a shot of 1 unit that stops 0.4 units from the hole is a near miss. The
        // second such miss returns true.
        bool unLucky = Mathf.Abs(Vector3.Distance(ball.GetLastPosition(), ball.transform.position ))
                       <= PLAYER_HOLE_DISTANCE_TRIGGER_UN_LUCKY && Mathf.Abs(Vector3.Distance(ball.transform.position , holeCollider.transform.position ))
            <= BALL_HOLE_DISTANCE_TRIGGER_UN_LUCKY;

        if (unLucky)
        {
            zuckoAngryCounter++;
            
            if (zuckoAngryCounter >= ZUCKO_ANGRY_COUNT)
            {
                zuckoAngryCounter = 0;
                
                return true;
            }
        }

        return false;
    }

    private bool IsExtraCloseUnlucky()
    {
        // Extra close when the ball flags it, or when the shot started less than 0.5 horizontal
        // units from the hole.
        return ball.IsExtraUnlucky || Mathf.Abs(ball.GetLastPosition().x - holeCollider.transform.position.x) < EXTRA_CLOSE_UNLUCKY_DISTANCE;
    }
    
    private void ShowLevelEndScreen()
    {
        bool levelIsLast = GameManager.instance.IsLastPlayableLevel();

        // On the last level, iron mode plays its own finale. Any other mode records the challenge
        // as finished before the end screen.
        if (levelIsLast && GamePrefManager.IsIronModeSelected())
        {
            StartCoroutine(FinishedIronMode());
        }
        else
        {
            if (levelIsLast)
            {
                TriggerAchievement(AchievementManager.AchievementID.Challenge);
                GamePrefManager.SetHasFinishedChallengeMode();
            }
        
            ShowWikiMessageIfNecessary();
            
            if (InGameGui.instance != null)
            {
                InGameGui.instance.ShowLevelEndScreen(HoleFinishedGoToNext);
            } 
        }
    }

    private IEnumerator FinishedIronMode()
    {
        // Holds the player idle and blocks pause during the 4-second wait after the 3-second
        // message, before the reply animation.
        player.WaitInIdle();
        InGameGui.instance.DisablePause();
        InGameGui.instance.ShowNotification(LocalizationManager.instance.GetLocalizedValue("message_beat_iron"), 3f);

        yield return new WaitForSeconds(4f);
        
        player.PlayIronAnswer(delegate
        {
            ShowWikiMessageIfNecessary();
            
            if (InGameGui.instance != null)
            {
                InGameGui.instance.ShowLevelEndScreen(HoleFinishedGoToNext);
            }
            
            TriggerAchievement(AchievementManager.AchievementID.IronWill);
        });
    }

    private static void TriggerAchievement(AchievementManager.AchievementID achievementId)
    {
        AchievementManager.instance.TryToTriggerAchievement(achievementId);
    }

    private void HoleFinishedGoToNext()
    {
        // A cinematic has priority over a walk-out, and a walk-out over walking to the exit point.
        if (hasCinematic)
        {
            cinematic.Play(() =>
            {
               StartCoroutine(GoUpToNextSceneAfterCinematic());
            });
        }
        else
        {
            if (hasWalkoutCourse)
            {
                ShowWikiMessageIfNecessary();
                walkOutOfCourse.WalkOut(GoUpToNextScene);
            }
            else
            {
                ShowWikiMessageIfNecessary();
                
                player.MoveZuckoTo(zuckoExitPoint.position);
                // Invoke finds the method by its name string, so renaming GoUpToNextScene stops
                // this call. It also uses scaled time, so it waits while the menu is open.
                Invoke("GoUpToNextScene", 2f);
            }
        }
    }

    private void GoUpToNextScene()
    {
        // Prepares the splash for the next level's index, then lets the camera move drive the menu
        // and splash in opposite directions.
        InGameGui.instance.SetUpStorySplash(false, GameManager.instance.GetCurrentLevelIndex() + 1, null, ColorConsts.MenuColor.light);
        InGameGui.instance.HideIngameScore();
        cameraController.MenuSwitchCamera(delegate(float offset)
        {
            InGameGui.instance.OnCameraMenu(1 - offset);
            InGameGui.instance.MoveSplashScreen(offset);
        }, delegate()
        {
            if (InGameGui.instance != null)
            {
                InGameGui.instance.LoadNextLevel();
            }
        });
    }

    private IEnumerator GoUpToNextSceneAfterCinematic()
    {
        ShowWikiMessageIfNecessary();
    
        InGameGui.instance.SetUpStorySplash(false, GameManager.instance.GetCurrentLevelIndex() + 1, null, ColorConsts.MenuColor.light);
        InGameGui.instance.HideIngameScore();

        const float ANIMATION_LENGTH = 1f;
        // Unscaled time keeps this 1-second transition running even if timeScale is 0.
        float startTime = Time.unscaledTime;
        float progress;
        // Progress of exactly 1 still runs one last frame, so the curve reaches its end value.
        while ((progress = (Time.unscaledTime - startTime) / ANIMATION_LENGTH) <= 1)
        {
            float t = Commons.CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(progress);
            InGameGui.instance.OnCameraMenu(t);
            InGameGui.instance.MoveSplashScreen(1 - t);
            yield return null;
        }
        
        
        if (InGameGui.instance != null)
        {
            InGameGui.instance.LoadNextLevel();
        }   
    }
    
    #endregion

    #region Testing methods

    /// <summary>
    /// These accessors only expose the ball and the hole collider, for tests.
    /// </summary>
    public TheBall GetBallTesting()
    {
        return ball;
    }

    public Collider2D GetHoleTesting()
    {
        return holeCollider;
    }
    
    #endregion
}
