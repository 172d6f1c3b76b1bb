/*
 * Shows a splash Spine animation and plays a one-shot FMOD sound when a ball-tagged collider
 * enters this trigger. Start caches the animation state and hides the skeleton's parent until the
 * first hit activates it.
 */
using Spine.Unity;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class ToxicWaterController : MonoBehaviour
{
	public SkeletonAnimation skeletonAnimation;
	[SpineAnimation]
	public string waterSplahsAnimationName;
	public Spine.AnimationState spineAnimationState;

	private Transform animationOrigin;

	private const string TOXIC_SPLASH = "event:/AdditionalSounds/Golfer_Ball_Radioactive_Liquid";

	// Start is called before the first frame update
	void Start()
	{
		this.spineAnimationState = this.skeletonAnimation.AnimationState;
		this.animationOrigin = this.skeletonAnimation.transform.parent;
		this.animationOrigin.gameObject.SetActive(false);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if ( other.tag.Equals("Ball") ) 
		{
			this.animationOrigin.gameObject.SetActive(true);
			// Only x follows the ball, and y keeps its scene value, so the splash stays at its
			// placed height.
			this.animationOrigin.position = new Vector2(other.transform.position.x, this.animationOrigin.position.y);
			this.spineAnimationState.SetAnimation(0, this.waterSplahsAnimationName, false);
			var _instance = RuntimeManager.CreateInstance(TOXIC_SPLASH);
			_instance.set3DAttributes(this.transform.To3DAttributes());
			_instance.start();
			_instance.release();
		}
	}
}
