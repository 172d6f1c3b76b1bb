/*
 * Shows a one-shot Spine ball animation at a requested position, facing forward or backward. Start
 * caches the animation state and hides the object, and PlayBallAnimation reactivates it and
 * restarts the animation on track 0.
 */
using Spine.Unity;
using UnityEngine;
using Commons;

public class SquirrelBallAnimController : MonoBehaviour
{
	public SkeletonAnimation skeletonAnimation;
	[SpineAnimation]
	public string animationName;

	private Spine.AnimationState spineAnimationState;

	// Start is called before the first frame update
	void Start()
	{
		this.spineAnimationState = this.skeletonAnimation.AnimationState;
		this.gameObject.SetActive(false);
	}

	public void PlayBallAnimation(Vector3 position, bool isForward)
	{
		this.gameObject.SetActive(true);
		this.transform.position = position;
		this.transform.localScale = isForward ? CommonConstants.HORIZONTAL_FORWARD_ORIENTATION : CommonConstants.HORIZONTAL_BACKWARD_ORIENTATION;
		this.spineAnimationState.SetAnimation(0, this.animationName, false);
	}

}
