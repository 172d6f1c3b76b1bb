/*
 * Drives the golfer character through a small state machine: the current ZuckoStates value decides
 * whether aim and shot input is accepted and whether a move starts now or waits. A shot goes
 * ShotInputStarted, then PrepareForShot, then repeated Aim calls, then Shoot or AimCancel. While a
 * shot is in progress, Update swings alpha back and forth, and that skews aim vectors near full
 * strength. Moves walk, fly along the flying controller's path, or fly in a straight line.
 * Finished moves call back through ZuckoFinishedMoving, and every state change goes through
 * ChangeZuckoState so that idleSwitch listeners hear about entering and leaving IDLE.
 */
using Commons;
using com.veldefen.input;
using VeldeFen.Debug;
using VeldeFen.GolfClubWasteland;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ZuckoController : MonoBehaviour, PlayerPositionInterface, IPlayerInput
{
	/// <summary>
	/// Only the sign of the x scale differs between the two orientations, so assigning one mirrors
	/// the character to face right or left.
	/// </summary>
	protected readonly Vector3 forwardZuckoOrientation = new Vector3(1f, 1f, 1f);

	protected readonly Vector3 backwardZuckoOrientation = new Vector3(-1f, 1f, 1f);

	protected const float START_WALK_DELAY = 0.263f;

	protected const float WALKING_SPEED = 1.1f;

	private const float MAX_MAGNITUDE = 1.8f;

	[SerializeField]
	private float FlightDistance;

	[SerializeField]
	private float SAND_FORCE_RATIO;

	[SerializeField]
	private float offset;

	[SerializeField]
	private TheBall ball;

	[SerializeField]
	private Transform headPosition;

	[SerializeField]
	protected ZuckoAnimationController animationController;

	[SerializeField]
	protected ZuckoSoundController soundController;

	[SerializeField]
	[Header("Debug, remove for release")]
	private Text ballDebugText;

	[SerializeField]
	private bool forceTeleport;

	private ZuckoStates zuckoState;

	private Vector3 targetLocation;

	private bool targetSet;

	private bool onlyWalk;

	private Action touchDown;

	private Action finishedMoving;

	public Action finishedMovingExtra;

	public Action<bool> idleSwitch;

	private Vector2 currentVector = Vector2.zero;

	/// <summary>
	/// Speed and sign of the alpha sweep in units per second; Update flips the sign at each end of
	/// the range.
	/// </summary>
	private float direction = 25f;

	private TurnLeftColliders turnLeftCollider;

	private WalkingZones walkingZones;

	private ShadowController shadowController;

	private InGameGui inGameGui;

	private FlyingController flyingController;

	private const float MIN_RANDOM_ANGLE = 0f;

	private const float MAX_RANDOM_ANGLE = 1f;

	/// <summary>
	/// Sweeps between 0 and 1 while a shot is in progress and picks where inside the random spread
	/// the aim is rotated.
	/// </summary>
	private float alpha;

	/// <summary>
	/// Current half-width of the aim spread in degrees. It grows with time while input stays at or
	/// above randomThreshold and drops to MIN_RANDOM_ANGLE otherwise.
	/// </summary>
	private float randomAngle;

	private const float STRONG_COEF = 0.8f;

	private const float MEDIUM_COEF = 0.5f;

	private const float CHIP_COEF = 0.3f;

	private const float LOW_SWING_ANGLE = 30f;

	private const float randomThreshold = 0.98010004f;

	private void Start()
	{
		animationController.backToIdleFromShot += OnBackToIdleFromShot;
		animationController.onShotCancel += OnShotCancel;
		turnLeftCollider = FindObjectOfType<TurnLeftColliders>();
		SetZuckosOrientation();
		walkingZones = FindObjectOfType<WalkingZones>();
		shadowController = GetComponentInChildren<ShadowController>();
		inGameGui = FindObjectOfType<InGameGui>();
		flyingController = GetComponent<FlyingController>();
		animationController.SetSoundController(soundController);
		if (ballDebugText != null)
		{
			ballDebugText.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (zuckoState == ZuckoStates.SHOT_IN_PROGRESS)
		{
			// With direction 25 and a 0.02 s frame, alpha moves 0.5 per frame, so it goes 0 to 1
			// and back in about four frames. It can pass 0 or 1 by up to one frame's step before
			// the sign flips.
			alpha += Time.deltaTime * direction;
			if (direction > 0f && alpha >= 1f)
			{
				direction *= -1f;
			}
			if (direction < 0f && alpha <= 0f)
			{
				direction *= -1f;
			}
		}
	}

	internal void ResetState()
	{
		// Stops any walking or flying coroutine, so its ending callbacks never run after the
		// reset.
		StopAllCoroutines();
		ChangeZuckoState(ZuckoStates.IDLE);
		animationController.StartIdle();
		flyingController.ResetState();
		soundController.StopWithoutLand();
		targetSet = false;
		SetZuckosOrientation();
	}

	public void ShotInputStarted()
	{
		ChangeZuckoState(ZuckoStates.SHOT_WAITING_CAMERA);
	}

	public void PrepareForShot()
	{
		// Only a shot that was started with ShotInputStarted can be prepared; calls in any other
		// state are ignored.
		if (zuckoState == ZuckoStates.SHOT_WAITING_CAMERA)
		{
			alpha = 0f;
			soundController.PlayPrepareForShot();
			animationController.PrepareForShot();
			ChangeZuckoState(ZuckoStates.SHOT_IN_PROGRESS);
		}
	}

	public void Aim(Vector2 aimDelta)
	{
		if (zuckoState == ZuckoStates.SHOT_IN_PROGRESS)
		{
			Vector2 vector = CalculateAimVector(aimDelta);
			SetDebugData(vector);
			float magnitude = vector.magnitude;
			// A zero delta leaves the indicator where it is, but the geiger sound and the shot
			// power still update.
			if (inGameGui != null && aimDelta != Vector2.zero)
			{
				inGameGui.SetShootIndicator(Camera.main.WorldToScreenPoint(ball.transform.position), magnitude, Vector2.Angle(vector, new Vector2(1f, 0f)));
			}
			soundController.PlayGeiger(magnitude);
			animationController.SetLastShotPower(magnitude);
		}
	}

	public bool Shoot(Vector2 shootDelta)
	{
		if (zuckoState == ZuckoStates.SHOT_IN_PROGRESS)
		{
			Vector2 v = CalculateAimVector(shootDelta, true);
			// Faces the character along the horizontal direction of the shot before the swing
			// animation starts.
			transform.localScale = (v.x > 0f) ? forwardZuckoOrientation : backwardZuckoOrientation;
			SetDebugData(v);
			StartShotAnimationAndShot(v * MAX_MAGNITUDE);
			soundController.StopGeiger();
			if (inGameGui != null)
			{
				inGameGui.DisableShootIndicator();
			}
			currentVector = Vector2.zero;
			return true;
		}
		// Shoot outside SHOT_IN_PROGRESS forces IDLE and reports that no shot was taken.
		ChangeZuckoState(ZuckoStates.IDLE);
		currentVector = Vector2.zero;
		return false;
	}

	public void AimCancel(Action cancelFinished = null)
	{
		currentVector = Vector2.zero;
		ChangeZuckoState(ZuckoStates.IDLE);
		animationController.ShotCancel(cancelFinished);
		if (inGameGui != null)
		{
			inGameGui.DisableShootIndicator();
		}
		soundController.StopGeiger();
	}

	private Vector2 ApplyControllerSensibility(Vector2 vec)
	{
		float sensitivity = GamePrefManager.GetSensitivity();
		// Exponential smoothing toward the raw stick value: a sensitivity of 0 moves 1% of the
		// remaining gap per call and a sensitivity of 1 moves 25.5%. currentVector carries over
		// between calls until Shoot or AimCancel zeroes it.
		currentVector.x = Mathf.Lerp(currentVector.x, vec.x, Mathf.Lerp(0.01f, 0.255f, sensitivity));
		currentVector.y = Mathf.Lerp(currentVector.y, vec.y, Mathf.Lerp(0.01f, 0.255f, sensitivity));
		return currentVector;
	}

	private Vector2 CalculateAimVector(Vector2 aimDelta, bool isShotVector = false)
	{
		Vector2 vector = aimDelta;
		if (GameManager.IsControllerInUse)
		{
			vector = ApplyControllerSensibility(vector);
		}
		// Only near-full input is randomised. The rotation runs from -randomAngle to +randomAngle
		// degrees, depending on alpha; for example, alpha 0.75 with randomAngle 1 gives 0.5°.
		if (vector.sqrMagnitude >= randomThreshold)
		{
			float angle = alpha * (randomAngle * 2f) - randomAngle;
			if (isShotVector)
			{
				// The shot itself gets four times the spread shown while aiming (2° in the example
				// above) and 5% more length.
				angle *= 4f;
				vector *= 1.05f;
			}
			randomAngle += Time.deltaTime;
			if (randomAngle > MAX_RANDOM_ANGLE)
			{
				randomAngle = MAX_RANDOM_ANGLE;
			}
			vector = Quaternion.Euler(0f, 0f, angle) * vector;
		}
		else
		{
			randomAngle = MIN_RANDOM_ANGLE;
		}
		// A downward aim is clamped to horizontal, so the angle to +x always stays between 0° and
		// 180°.
		if (vector.y < 0f)
		{
			vector.y = 0f;
		}
		// On sand the whole vector, randomisation included, is scaled by SAND_FORCE_RATIO.
		return vector * CalculateSurfaceModifier();
	}

	private float CalculateSurfaceModifier()
	{
		if (ball.GetSurface() != SurfaceType.Sand)
		{
			return 1f;
		}
		return SAND_FORCE_RATIO;
	}

	private void SetDebugData(Vector2 shootVector)
	{
		if (ballDebugText != null)
		{
			ballDebugText.text = shootVector.magnitude.ToString("F2") + "\n" + Vector2.Angle(shootVector, new Vector2(1f, 0f)).ToString("F2");
		}
	}

	private void StartShotAnimationAndShot(Vector2 shootVector)
	{
		// Any shot from sand uses the sand swing whatever its strength. Otherwise, with
		// MAX_MAGNITUDE 1.8, the length picks the swing: above 1.44 strong, above 0.9 medium,
		// above 0.54 chip, and anything else a putt. Each branch hands the ball launch to the
		// animation as a delegate, so the ball moves at the animation's hit point and not right
		// away.
		animationController.SetStartBallPos(ball.transform.position);
		if (ball.GetSurface() == SurfaceType.Sand)
		{
			soundController.PlaySwingToBallStrong();
			animationController.ExecuteSandShot(delegate
			{
				ball.ExecuteShot(shootVector);
			});
		}
		else if (shootVector.magnitude > STRONG_COEF * MAX_MAGNITUDE)
		{
			soundController.PlaySwingToBallStrong();
			animationController.ExecuteStrongShot(delegate
			{
				ball.ExecuteShot(shootVector);
			});
		}
		else if (shootVector.magnitude > MEDIUM_COEF * MAX_MAGNITUDE)
		{
			// Shots within 30° of horizontal in either direction use the low swing. For example,
			// length 1.0 at 20° gives a low swing, while at 60° it gives a medium shot.
			if (Vector2.Angle(shootVector, Vector2.right) < LOW_SWING_ANGLE || Vector2.Angle(shootVector, Vector2.right) > 150f)
			{
				soundController.PlaySwingToBallLowAngle();
				animationController.ExecuteLowSwingShot(delegate
				{
					ball.ExecuteShot(shootVector);
				});
			}
			else
			{
				soundController.PlaySwingToBallMedium();
				animationController.ExecuteMediumShot(delegate
				{
					ball.ExecuteShot(shootVector);
				});
			}
		}
		else if (shootVector.magnitude > CHIP_COEF * MAX_MAGNITUDE)
		{
			if (Vector2.Angle(shootVector, Vector2.right) < LOW_SWING_ANGLE || Vector2.Angle(shootVector, Vector2.right) > 150f)
			{
				soundController.PlaySwingToBallLowAngle();
				animationController.ExecuteLowSwingShot(delegate
				{
					ball.ExecuteShot(shootVector);
				});
			}
			else
			{
				soundController.PlaySwingToBallPut();
				animationController.ExecuteChipShot(delegate
				{
					ball.ExecuteShot(shootVector);
				});
			}
		}
		else
		{
			// The putt branch is the only one that plays no swing sound.
			animationController.ExecutePutShot(delegate
			{
				ball.ExecuteShot(shootVector);
			});
		}
	}

	public void HazardOccured()
	{
		ChangeZuckoState(ZuckoStates.IDLE);
	}

	public void MoveToBall(Vector3 position, Action callback = null, Action touchDownCallback = null, bool withAngryAnim = false, bool extraAngry = false, bool withHappyAnim = false)
	{
		animationController.SetEndBallPos(position);
		// The angry and happy reactions are skipped while hovering in flight. Their completion
		// sets IN_EXTRA_ANIMATION first, because MoveZuckoTo starts a move right away only from
		// IDLE, IDLE_IN_FLIGHT or IN_EXTRA_ANIMATION.
		if (withAngryAnim && zuckoState != ZuckoStates.IDLE_IN_FLIGHT)
		{
			animationController.SetAngryAnim(delegate
			{
				ChangeZuckoState(ZuckoStates.IN_EXTRA_ANIMATION);
				MoveZuckoTo(position, callback, touchDownCallback);
			}, extraAngry);
			soundController.PlayAngryAnim();
		}
		else if (withHappyAnim && zuckoState != ZuckoStates.IDLE_IN_FLIGHT)
		{
			soundController.PlayHappyAnim();
			animationController.SetHappyAnim(delegate
			{
				ChangeZuckoState(ZuckoStates.IN_EXTRA_ANIMATION);
				MoveZuckoTo(position, callback, touchDownCallback);
			});
		}
		else
		{
			MoveZuckoTo(position, callback, touchDownCallback);
		}
	}

	public void AngrySlap()
	{
		ChangeZuckoState(ZuckoStates.IN_EXTRA_ANIMATION);
		animationController.SetAngryAnim(delegate
		{
			ChangeZuckoState(ZuckoStates.IDLE);
			animationController.StartIdle();
		}, true);
		soundController.PlayAngryAnim();
	}

	public void ExecuteLuckyShotAnimation(Action callback)
	{
		ChangeZuckoState(ZuckoStates.IN_EXTRA_ANIMATION);
		soundController.PlayHappyAnim();
		animationController.SetHappyAnim(callback);
	}

	public void YellAndWave(Action callback)
	{
		ChangeZuckoState(ZuckoStates.IN_EXTRA_ANIMATION);
		animationController.YellAndWave(callback);
		soundController.Yell();
	}

	public void Balance(Action finished = null, float speed = 1f)
	{
		ChangeZuckoState(ZuckoStates.IN_EXTRA_ANIMATION);
		// The balance sounds are stopped before the caller's callback runs, so a follow-up action
		// starts without them.
		animationController.Balance(delegate
		{
			soundController.StopWithoutLand();
			finished?.Invoke();
		}, speed);
		soundController.PlayStartFlight();
		soundController.PlayBalance();
	}

	public bool DoAchievementAnimation(bool isDance)
	{
		// Refused while busy or while the ball is rolling. Only the dance returns to IDLE when
		// done; meditation leaves the state as it is.
		if (zuckoState != ZuckoStates.IDLE || ball.isMoving)
		{
			return false;
		}
		if (isDance)
		{
			animationController.Dance(delegate
			{
				ChangeZuckoState(ZuckoStates.IDLE);
			});
		}
		else
		{
			animationController.PlayMeditation();
		}
		return true;
	}

	public void WaitInIdle()
	{
		animationController.WaitInIdle();
	}

	public void PlayIronAnswer(Action callback)
	{
		ChangeZuckoState(ZuckoStates.IN_EXTRA_ANIMATION);
		animationController.IronEnd(callback);
		soundController.PlayEh();
	}

	public void LookDown()
	{
		animationController.LookDown();
	}

	public void SlideAndUp(float delayUp, Action up)
	{
		animationController.Slide(delayUp, up);
	}

	public void MoveZuckoTo(Vector3 position, Action targetReachedCallback = null, Action touchDown = null, bool onlyWalk = false)
	{
		// onlyWalk is stored even when the move is deferred, so it applies whenever the move
		// finally runs.
		this.onlyWalk = onlyWalk;
		if (zuckoState == ZuckoStates.IDLE || zuckoState == ZuckoStates.IDLE_IN_FLIGHT || zuckoState == ZuckoStates.IN_EXTRA_ANIMATION)
		{
			finishedMoving = targetReachedCallback;
			this.touchDown = touchDown;
			MoveZuckoToPosition(position);
			targetSet = false;
		}
		else
		{
			// In any other state, including MOVING and a shot in progress, the target and
			// callbacks are stored. Only OnBackToIdleFromShot replays them, and a later request
			// overwrites an earlier stored one.
			targetLocation = position;
			finishedMoving = targetReachedCallback;
			this.touchDown = touchDown;
			targetSet = true;
		}
	}

	public void StartJetPack()
	{
		ChangeZuckoState(ZuckoStates.IDLE_IN_FLIGHT);
		shadowController.FadeOut();
		animationController.StartFlight();
		soundController.PlayInFlight();
		StartCoroutine(FlyToPos(transform.position + new Vector3(0f, 0.5f, 0f), 0.5f));
	}

	public void StartJetPackWithDrop()
	{
		ChangeZuckoState(ZuckoStates.IDLE_IN_FLIGHT);
		shadowController.FadeOut();
		animationController.StopInFlight();
		// Drops 0.5 units in 0.25 s and then rises 0.7 units in 0.5 s, ending 0.2 above the start.
		// The rise is skipped if the state has left IDLE_IN_FLIGHT during the drop.
		StartCoroutine(FlyToPos(transform.position - new Vector3(0f, 0.5f, 0f), 0.25f, delegate
		{
			if (zuckoState == ZuckoStates.IDLE_IN_FLIGHT)
			{
				animationController.StartFlight();
				soundController.PlayInFlight();
				StartCoroutine(FlyToPos(transform.position + new Vector3(0f, 0.7f, 0f), 0.5f));
			}
		}));
	}

	public void StopInFlihgt()
	{
		flyingController.StopInFlight();
		animationController.StopInFlight();
		ChangeZuckoState(ZuckoStates.IDLE_IN_FLIGHT);
	}

	private void OnBackToIdleFromShot()
	{
		ChangeZuckoState(ZuckoStates.IDLE);
		// Runs the move that MoveZuckoTo deferred while the shot animation was playing.
		if (targetSet)
		{
			MoveZuckoToPosition(targetLocation);
			targetSet = false;
		}
	}

	private void OnShotCancel()
	{
		ChangeZuckoState(ZuckoStates.IDLE);
	}

	protected virtual void MoveZuckoToPosition(Vector3 position)
	{
		// Read before the state becomes MOVING. A character already hovering must not replay the
		// take-off sound, animation and shadow fade.
		bool skipStart = zuckoState == ZuckoStates.IDLE_IN_FLIGHT;
		ChangeZuckoState(ZuckoStates.MOVING);
		if (ShouldWalkTo(position) || onlyWalk)
		{
			// Walk time grows with horizontal distance only. For example, 2.2 units at
			// WALKING_SPEED 1.1 takes 2 s, after the START_WALK_DELAY wait.
			StartCoroutine(CompleteWalkToPos(position, Mathf.Abs((transform.position - position).x) / WALKING_SPEED));
		}
		else if (flyingController.HavePath())
		{
			flyingController.FlyTo(position, delegate
			{
				if (!skipStart)
				{
					soundController.PlayStartFlight();
					animationController.StartFlight();
					shadowController.FadeOut();
				}
			}, delegate
			{
				animationController.StopFlight(ZuckoFinishedMoving, touchDown);
				SetZuckosOrientation();
				soundController.PlayFlightLanding(IsLandingInSand());
				shadowController.FadeIn(transform.position);
			});
		}
		else
		{
			// With no flight path available, it flies in a straight line that always takes 2 s,
			// whatever the distance.
			StartCoroutine(CompleteFlyToPos(position, 2f));
		}
	}

	private bool IsLandingInSand()
	{
		return ball.GetSurface() == SurfaceType.Sand;
	}

	private bool ShouldWalkTo(Vector3 position)
	{
		if (walkingZones != null && walkingZones.AreInSameZone(transform.position, position))
		{
			// It walks only when both points are in the same walking zone and are closer
			// horizontally than FlightDistance. With no WalkingZones in the scene it always flies.
			return Mathf.Abs((transform.position - position).x) < FlightDistance;
		}
		return false;
	}

	private IEnumerator CompleteFlyToPos(Vector3 position, float moveTime)
	{
		soundController.PlayStartFlight();
		animationController.StartFlight();
		shadowController.FadeOut();
		float startTime = Time.time;
		Vector3 startPos = transform.position;
		while (Time.time - startTime < moveTime)
		{
			// Linear interpolation on elapsed time, one step per frame, until moveTime has passed.
			transform.position = Vector3.Lerp(startPos, position, (Time.time - startTime) / moveTime);
			yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
		}
		animationController.StopFlight(ZuckoFinishedMoving, touchDown);
		SetZuckosOrientation();
		soundController.PlayFlightLanding(IsLandingInSand());
		shadowController.FadeIn(transform.position);
	}

	private IEnumerator CompleteWalkToPos(Vector3 position, float moveTime)
	{
		// Faces the target before the walk animation starts, then waits START_WALK_DELAY so the
		// sliding lines up with the animation.
		transform.localScale = (transform.position.x < position.x) ? forwardZuckoOrientation : backwardZuckoOrientation;
		animationController.StartWalking(delegate
		{
			soundController.PlayStartWalking();
		});
		yield return new WaitForSeconds(START_WALK_DELAY);
		float startTime = Time.time;
		Vector3 startPos = transform.position;
		while (Time.time - startTime < moveTime)
		{
			transform.position = Vector3.Lerp(startPos, position, (Time.time - startTime) / moveTime);
			yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
		}
		animationController.StopWalking(ZuckoFinishedMoving);
		SetZuckosOrientation();
		soundController.PlayStopWalking();
	}

	protected void ZuckoFinishedMoving()
	{
		if (finishedMoving != null)
		{
			finishedMoving();
		}
		else
		{
			Log.D("finishedMoving null");
		}
		finishedMovingExtra?.Invoke();
		// Returns to IDLE only if nothing has changed the state in the meantime. A callback that
		// started another move or animation keeps its own state.
		if (zuckoState == ZuckoStates.MOVING)
		{
			ChangeZuckoState(ZuckoStates.IDLE);
		}
	}

	protected void SetZuckosOrientation()
	{
		// Lets scene colliders decide which way the character faces when standing at its position;
		// with no TurnLeftColliders it faces forward.
		if (turnLeftCollider != null && turnLeftCollider.ShouldTurnLeft(transform.position))
		{
			transform.localScale = backwardZuckoOrientation;
		}
		else
		{
			transform.localScale = forwardZuckoOrientation;
		}
	}

	public void SetStartTransportation()
	{
		ChangeZuckoState(ZuckoStates.IN_TRANSPORT);
	}

	public void SeFinishTransportation()
	{
		ChangeZuckoState(ZuckoStates.IDLE);
	}

	protected void ChangeZuckoState(ZuckoStates newState)
	{
		bool wasIdle = zuckoState == ZuckoStates.IDLE;
		zuckoState = newState;
		// idleSwitch(true) fires on every switch to IDLE, even from IDLE, while false fires only
		// when actually leaving IDLE.
		if (newState == ZuckoStates.IDLE)
		{
			idleSwitch?.Invoke(true);
		}
		else if (wasIdle)
		{
			idleSwitch?.Invoke(false);
		}
	}

	private IEnumerator FlyToPos(Vector3 position, float moveTime, Action endAction = null)
	{
		float startTime = Time.time;
		Vector3 startPos = transform.position;
		while (Time.time - startTime < moveTime)
		{
			// Straight-line move over moveTime seconds. endAction runs after the last step, which
			// lets StartJetPackWithDrop chain its rise.
			transform.position = Vector3.Lerp(startPos, position, (Time.time - startTime) / moveTime);
			yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
		}
		endAction?.Invoke();
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}

	public Vector3 getHeadPosition()
	{
		return headPosition.position;
	}

	protected enum ZuckoStates
	{
		IDLE,
		IDLE_IN_FLIGHT,
		MOVING,
		SHOT_IN_PROGRESS,
		IN_TRANSPORT,
		IN_EXTRA_ANIMATION,
		SHOT_WAITING_CAMERA
	}
}
