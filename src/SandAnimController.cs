/*
 * Plays a sand-splash Spine animation and a one-shot FMOD sound whenever a ball-tagged collider
 * enters this trigger. Start caches the animation state and the skeleton's parent, and each hit
 * moves that parent to the ball's position.
 */
using Spine.Unity;
using UnityEngine;
using Commons;
using FMOD.Studio;
using FMODUnity;

public class SandAnimController : MonoBehaviour
{
	private const string SAND_SOUND = "event:/AdditionalSounds/Golfer_Ball_Hits_Sand";

	public SkeletonAnimation skeletonAnimation;
	[SpineAnimation]
	public string sandAnimationName;

	public Spine.AnimationState spineAnimationState;

	private Transform animationOrigin;

	// Start is called before the first frame update
	private void Start()
	{
		this.spineAnimationState = this.skeletonAnimation.AnimationState;
		this.animationOrigin = this.skeletonAnimation.transform.parent;
		animationOrigin.localScale = new Vector3(0.78f, 0.36f, 0.4f);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if ( other.tag.Equals("Ball") )
		{
			this.animationOrigin.position = other.transform.position;
			this.spineAnimationState.SetAnimation(0, this.sandAnimationName, false);

			var soundInstance = RuntimeManager.CreateInstance(SAND_SOUND);
			// Volume follows the ball's speed: at 5 units per second it is 0.5, and at 10 or more
			// it is clamped to 1.
			soundInstance.setVolume(Mathf.Clamp01(other.attachedRigidbody.velocity.magnitude / 10));
			soundInstance.set3DAttributes(this.transform.To3DAttributes());
			soundInstance.start();
			soundInstance.release();
		}
	}
}
