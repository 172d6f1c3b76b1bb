/*
 * Base for seagull behaviours, holding the Spine component, the idle, walk and flight animation
 * names, and an animation state field for derived classes to set and use.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public abstract class SeagullAnimController : ResetableGameObject
{
    [Header("Animations")] public SkeletonAnimation skeletonAnimation;
    [SpineAnimation] public string idle1AnimationName;
    [SpineAnimation] public string idle2AnimationName;
    [SpineAnimation] public string idle3AnimationName;
    [SpineAnimation] public string walk1AnimationName;
    [SpineAnimation] public string walk2AnimationName;
    [SpineAnimation] public string startFlightAnimationName;
    [SpineAnimation] public string flightLoopAnimationName;
    protected Spine.AnimationState spineAnimationState;
}
