/*
 * Plays a rabbit's down loop until the player first passes the up trigger's x. It then plays the
 * look animation once and queues the down loop after it. The goneUp flag makes this happen once
 * until ResetState clears it and restarts the down loop.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class RabbitController : MonoBehaviour
{
    [Header("Graphics")]
    public SkeletonAnimation skeletonAnimation;

    [Header("ANIMATION NAMES")] [Space(20)] [SpineAnimation]
    public string downLoopAnimationName;

    [SpineAnimation] public string lookLoopAnimationName;

    [Header("Positions")] [Space(50)] [SerializeField]
    private Transform upTriggerPosition;

    private ZuckoController player;

    private Spine.AnimationState spineAnimationState;

    private bool goneUp;

    // Start is called before the first frame update
    void Start()
    {
        player = FindObjectOfType<ZuckoController>();
        spineAnimationState = skeletonAnimation.AnimationState;
        spineAnimationState.SetAnimation(0, downLoopAnimationName, true);
    }

    // Update is called once per frame
    void Update()
    {
        if (!goneUp)
        {
            if (player.GetPosition().x > upTriggerPosition.position.x)
            {
                goneUp = true;
                spineAnimationState.SetAnimation(0, lookLoopAnimationName, false);
                // A delay of 0 queues the loop to start when the look animation ends.
                spineAnimationState.AddAnimation(0, downLoopAnimationName, true, 0);
            }
        }
    }

    public void ResetState()
    {
        spineAnimationState.SetAnimation(0, downLoopAnimationName, true);
        goneUp = false;
    }
}
