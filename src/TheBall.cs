/*
 * Wraps the golf ball's Rigidbody2D in a small state machine with moving, stationary, waiting and
 * hazard states. ExecuteShot records where the shot starts, clears the luck flags and applies a
 * scaled force. Update then watches for the ball to rest while touching something, stops it and
 * fires onStopCallback. The reset and stop methods zero the velocity, make the body kinematic and
 * mute collision sounds, while the motion methods turn physics back on. Other helpers scale
 * velocity, toggle visibility, mark lucky or unlucky shots and play the explosion animation.
 */
using UnityEngine;
using System;


using Spine.Unity;
using Spine;

public class TheBall : MonoBehaviour 
{
    private enum State
    {
        MOVING,
        STATIONARY,
        ACTIVE_WAITING,
        MOVING_IN_HAZARD
    }

    /// <summary>
    /// Scales every applied force: ExecuteShot multiplies the shot vector by it, and HitBallRandom
    /// applies it along (1, 1).
    /// </summary>
    public int FORCE_MULTIPLAYER;

    [SerializeField]
    private Rigidbody2D rb2d = null;
    [SerializeField]
    private BallSoundController soundController = null;
    [SerializeField]
    private ParticleSystem glow;

    private SpriteRenderer image;

    private Vector3 initialPosition;

    private Vector3 lastPosition;

    private TrailRenderer trailRenderer;

    /// <summary>
    /// Time left before the ball counts as resting. IsRigidbodySleeping refills it to 0.25 seconds
    /// whenever the body moves fast.
    /// </summary>
    private float stillToSleep;

    private State currentState;

    private SurfaceType currentSurface;

    public Action onStopCallback { get; set; }

    public Action onShotCallback { get; set; }

	/// <summary>
	/// Highest speed seen on frames when Update did not stop the ball. This class only raises it
	/// and never resets it.
	/// </summary>
	public float maxMagnitudeTest;

	/// <summary>
	/// Only MOVING counts, so ACTIVE_WAITING and MOVING_IN_HAZARD report false even while physics
	/// moves the ball.
	/// </summary>
	public bool isMoving
    {
        get { return currentState == State.MOVING; }
    }

    public bool isLuckyShot { get; private set; }

    public bool isUnLuckyShot { get; private set; }

    public bool IsExtraUnlucky { get; set; }

	[SerializeField]
	SkeletonAnimation skeletonAnimation;
	[SerializeField]
	[SpineAnimation]
	private string explosion;

	private Spine.AnimationState spineAnimationState;

	void Start()
    {
		this.spineAnimationState = this.skeletonAnimation.AnimationState;
		this.skeletonAnimation.gameObject.SetActive(false);

		currentState = State.STATIONARY;
        soundController.SetEnableCollisionSound(false);
        initialPosition = this.transform.position;
        trailRenderer = this.GetComponent<TrailRenderer>();
        image = this.GetComponent<SpriteRenderer>();
        soundController.SetBall(this);
    }

    void Update()
    {
        // The ball stops only in MOVING, after about 0.25 seconds of slow motion and with at least
        // one contact, so a ball drifting slowly in the air is not stopped.
        if (currentState == State.MOVING &&
            IsRigidbodySleeping() && 
            rb2d.GetContacts(new ContactPoint2D[1]) > 0)
        {
            StopMoving();
            OnStop();
        }
        else
        {
			if (this.maxMagnitudeTest < this.rb2d.velocity.magnitude)
				this.maxMagnitudeTest = this.rb2d.velocity.magnitude;
		}
    }

    private bool IsRigidbodySleeping()
    {
        // Speed above 0.25 or spin above 130 degrees per second refills the timer. Otherwise the
        // timer drains by the frame time, so at 60 frames per second about 15 quiet frames bring
        // it to zero.
        if (rb2d.angularVelocity > 130f || rb2d.velocity.magnitude > 0.25f)
        {
            stillToSleep = 0.25f;
        }
        else
        {
            stillToSleep -= Time.deltaTime;
        }
        return stillToSleep <= 0;
    }

    /// <summary>
    /// Sets the position and turns physics back on, but leaves the velocity as it is.
    /// </summary>
    internal void ContinueMotionFrom(Vector3 position)
    {
        this.transform.position = position;
        currentState = State.MOVING;
        soundController.SetEnableCollisionSound(true);
        rb2d.isKinematic = false;
    }

    internal void ActiveWaiting(bool enableCollisionSound)
    {
        currentState = State.ACTIVE_WAITING;
        soundController.SetEnableCollisionSound(enableCollisionSound);
        rb2d.isKinematic = false;
    }

    public void SetMovingInHazard()
    {
        currentState = State.MOVING_IN_HAZARD;
    }

    internal void ContinueMotion()
    {
        currentState = State.MOVING;
        soundController.SetEnableCollisionSound(true);
    }

    internal void SetSurface(SurfaceType surfaceType)
    {
        currentSurface = surfaceType;
    }

    internal SurfaceType GetSurface()
    {
        return currentSurface;
    }

    /// <summary>
    /// Unlike the reset methods, this leaves isKinematic and the trail unchanged.
    /// </summary>
    internal void SetPosition(Vector3 position)
    {
        this.transform.position = position;
        rb2d.velocity = new Vector2(0, 0);
        rb2d.angularVelocity = 0;
        currentState = State.STATIONARY;
        soundController.SetEnableCollisionSound(false);
    }

    internal void HitBallRandom(Vector2 position)
    {
        trailRenderer.enabled = true;
        rb2d.isKinematic = false;
        this.transform.position = position;
        rb2d.AddForce(FORCE_MULTIPLAYER * Vector2.one);
        currentState = State.MOVING;
        soundController.SetEnableCollisionSound(true);
    }

    private void OnStop()
    {
        onStopCallback?.Invoke();
    }

    internal void ResetToStart()
    {
        trailRenderer.enabled = false;
        rb2d.isKinematic = true;
        this.transform.position = initialPosition;
        rb2d.velocity = new Vector2(0, 0);
        rb2d.angularVelocity = 0;
        currentState = State.STATIONARY;
        soundController.SetEnableCollisionSound(false);
    }

    /// <summary>
    /// Returns the ball to where the last ExecuteShot started. Before any shot, lastPosition is the
    /// zero vector.
    /// </summary>
    internal void ResetToLast()
    {
        trailRenderer.enabled = false;
        rb2d.isKinematic = true;
        this.transform.position = lastPosition;
        rb2d.velocity = new Vector2(0, 0);
        rb2d.angularVelocity = 0;
        currentState = State.STATIONARY;
		soundController.SetEnableCollisionSound(false);
    }

    internal void StopMoving()
    {
        rb2d.velocity = new Vector2(0, 0);
        rb2d.angularVelocity = 0;
        currentState = State.STATIONARY;
        soundController.SetEnableCollisionSound(false);
        trailRenderer.enabled = false;
        rb2d.isKinematic = true;
    }

    public void ExecuteShot(Vector2 shootVector)
    {
        soundController.PlayBallHit();
        trailRenderer.enabled = true;
        rb2d.isKinematic = false;

        // Clears all three luck flags, so only triggers hit during this shot decide them.
        isUnLuckyShot = IsExtraUnlucky = isLuckyShot = false;
        lastPosition = this.transform.position;
        currentSurface = SurfaceType.Normal;
        rb2d.AddForce(FORCE_MULTIPLAYER * shootVector);
        currentState = State.MOVING;
        soundController.SetEnableCollisionSound(true);
        onShotCallback?.Invoke();
    }

    /// <summary>
    /// Each axis is scaled by ratio times its own random factor between 0.9 and 1.1, so the
    /// direction shifts slightly. For example, ratio 0.5 on velocity (4, 2) gives x between 1.8 and
    /// 2.2.
    /// </summary>
    public void SlowDownBallWithRandom(float ratio)
    {
        float xVelocity = UnityEngine.Random.Range(0.9f, 1.1f) * ratio * rb2d.velocity.x;
        float yVelocity = UnityEngine.Random.Range(0.9f, 1.1f) * ratio * rb2d.velocity.y;
        rb2d.velocity = new Vector2(xVelocity, yVelocity);
    }

    public void Faster(float ratio)
    {
        float xVelocity = ratio * rb2d.velocity.x;
        float yVelocity = ratio * rb2d.velocity.y;
        rb2d.velocity = new Vector2(xVelocity, yVelocity);
    }

    /// <summary>
    /// Unlike StopMoving, this fires onStopCallback and does nothing unless the ball is MOVING.
    /// </summary>
    public void StopBallWhileMoving()
    {
        if (currentState == State.MOVING)
        {
            StopMoving();
            OnStop();
        }
    }

    public Vector2 GetVelocity()
    {
        return rb2d.velocity;
    }

    /// <summary>
    /// Disabling this component also halts Update, so the rest check stops running while the ball
    /// is hidden.
    /// </summary>
    public void HideBall()
    {
        this.enabled = false;
        glow.gameObject.SetActive(false);
        image.enabled = false;
    }

    public void ShowBall()
    {
        this.enabled = true;
        glow.gameObject.SetActive(true);
        image.enabled = true;
    }

    public void SetVelocity(Vector2 velocity)
    {
        rb2d.velocity = velocity;
    }

    public void EnableTrail(bool enable)
    {
        trailRenderer.enabled = enable;
    }

    public void ClearTrail()
    {
        trailRenderer.Clear();
    }

    public float GetVelocityMagnitude()
    {
        return rb2d.velocity.magnitude;
    }

    public Vector3 GetLastPosition()
    {
        return lastPosition;
    }

    public void SetLuckyShot()
    {
        this.isLuckyShot = true;
    }

    public void SetUnLuckyShot()
    {
        this.isUnLuckyShot = true;
    }

    /// <summary>
    /// Half the sprite height in world units. For example, scale 0.5 and sprite height 1 give 0.25.
    /// </summary>
    public float GetBallRadius()
    {
        return this.transform.localScale.y * this.image.size.y / 2f;
    }

    public bool IsTouchingAnySurface()
    {
        // The one-element buffer caps the count at 1, which is enough to tell whether any contact
        // exists.
        return this.rb2d.GetContacts(new ContactPoint2D[1]) > 0;
    }

    public void SkipAllSounds()
    {
        this.soundController.SetEnableCollisionSound(false);
        this.soundController.SkipHoleSound();
    }

	public void TriggerExplosion()
	{
		Debug.Log("TRIGGER EXPLOSION");
		// Zeroes the rotation so the explosion is drawn upright whatever the ball's spin.
		this.skeletonAnimation.transform.eulerAngles = Vector3.zero;
		this.skeletonAnimation.gameObject.SetActive(true);
		this.spineAnimationState.SetAnimation(0, explosion, false);
	}

	public void DisableExplosion()
	{
		this.skeletonAnimation.gameObject.SetActive(false);
	}

	public void PlayBallInHoleSound()
	{
		this.soundController.PlayBallInHole();
	}

	public void PlayExplodeSound()
	{
		this.soundController.Explode();
	}
}
