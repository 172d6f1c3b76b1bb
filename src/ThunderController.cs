/*
 * Plays a short thunder animation and a one-shot zap sound at this object's position when the
 * hazard runs. It then reports the hazard finished at once, without waiting for the animation.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class ThunderController : InstantHazard
{
    private const string HAZARD_ELECTRICITY = "event:/AdditionalSounds/Golfer_Ball_Hits_Electric_Zap";

    public SkeletonAnimation skeletonAnimation;

    [SpineAnimation("", "skeletonAnimation")]
    public string shortThunderAnimationName;
    [SpineAnimation("", "skeletonAnimation")]
    public string longThunderAnimationName;

    private Spine.AnimationState spineAnimationState;

    // Start is called before the first frame update
    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
    }

    public override void ExecuteHazard()
    {
        spineAnimationState.SetAnimation(0, shortThunderAnimationName, false);
        var electricEvent = FMODUnity.RuntimeManager.CreateInstance(HAZARD_ELECTRICITY);
        // The sound takes the transform's position once and does not follow it. Release frees the
        // instance after it ends.
        electricEvent.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
        electricEvent.start();
        electricEvent.release();

        HazardFinished();
    }
}
