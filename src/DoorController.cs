/*
 * Cycles a door on a ten-step timer and opens it early when zucko enters an area. Even steps close
 * it and odd steps open it; each change toggles the blocking collider, plays a Spine animation
 * pair and fires a one-shot FMOD sound. Update records entering and leaving the area, and
 * SwitchDoor uses that to skip or hold steps.
 */
using FMOD.Studio;
using Spine.Unity;
using UnityEngine;

public class DoorController : MonoBehaviour {
    private const string DOOR_SOUND_EVENT = "event:/Props/Deli_Doors_Open_Close";
    private const string PARAM = "Doors Open and Close";
    [SerializeField] private Transform zuckoTransform;
    [SerializeField] private Collider2D zuckoOpenArea;
    /// <summary>
    /// Delay before each step; index wraps at 10, so ten entries are needed.
    /// </summary>
    [SerializeField] public float[] doorsSwitchInterval = new float[10];
    public SkeletonAnimation skeletonAnimation;
    [Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")] public string doorAnimationOPEN;
    [Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")] public string doorAnimationClose;
    [Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")] public string doorAnimationClosing;
    [Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")] public string doorAnimationOpening;
    public Collider2D doorColider;   
    public Spine.AnimationState spineAnimationState;
    private bool zuckoPassing;
    private bool zuckoPassed;
    private int index;

    /// <summary>
    /// Last sound started, kept so menu pause and OnDestroy can reach it.
    /// </summary>
    private EventInstance instance;
    
    void Start() {
        spineAnimationState = skeletonAnimation.AnimationState;

        Invoke("SwitchDoor", doorsSwitchInterval[0]);
        InGameGui.MenuSwitch += MenuSwitch;
    }

    void MenuSwitch(bool paused) {
        instance.setPaused(paused);
    }

    private void OnDestroy() {
        InGameGui.MenuSwitch -= MenuSwitch;
        instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Closed means the collider is enabled; the sound parameter is 0 for closing and 1 for
    /// opening.
    /// </summary>
    void SetDoorClosed(bool closed) {
        doorColider.enabled =  closed;
        PlaySoundEvent(closed ? 0 : 1);
    }
    
    private void Update() {
        // Leaving the area marks the pass done. Entering it opens a closed door at once, or just
        // replays the open pose.
        if (zuckoPassing && zuckoOpenArea.OverlapPoint(zuckoTransform.position) == false) {
            zuckoPassing = false;
            zuckoPassed = true;
        }
        else if (zuckoPassing == false && zuckoOpenArea.OverlapPoint(zuckoTransform.position)) {
            zuckoPassing = true;

            if (doorColider.enabled) {
                // open           
                spineAnimationState.SetAnimation(0, doorAnimationOpening, false);
                spineAnimationState.AddAnimation(0, doorAnimationOPEN, false, 0);

                SetDoorClosed(false);
            } else {
                // stay open
                spineAnimationState.SetAnimation(0, doorAnimationOPEN, false);
            } 
        }
    }

    /// <summary>
    /// No step is applied while zucko is in the area, though index still advances. After a pass,
    /// the next open step is skipped since the door is still open, and a close step both closes it
    /// and clears the flag.
    /// </summary>
    public void SwitchDoor() {        
        if (zuckoPassing == false) {
            // if door were open and zucko is not going through open it to close it
            if (index % 2 == 1 &&  zuckoPassed == false ) {
                SetDoorClosed( false);
                spineAnimationState.SetAnimation(0, doorAnimationOpening, false);
                spineAnimationState.AddAnimation(0, doorAnimationOPEN, false, 0);
            } // zucko was pass so open needs to be skiped
            else if (zuckoPassed && index % 2 == 1) {
                zuckoPassed = false;
            } else {
                SetDoorClosed( true);
                spineAnimationState.SetAnimation(0, doorAnimationClosing, false);
                spineAnimationState.AddAnimation(0, doorAnimationClose, false, 0);
                // if zucko passed open and closed reset to close again when zucko is in range
                if (zuckoPassed) {
                    zuckoPassed = false;
                }
            }
        }
        index++;
        index %= 10;
        Invoke("SwitchDoor", doorsSwitchInterval[index]);
    }
    
    
    /// <summary>
    /// release lets FMOD free the event once it stops, so the sound still plays out.
    /// </summary>
    private void PlaySoundEvent(int value) { 
        instance = FMODUnity.RuntimeManager.CreateInstance(DOOR_SOUND_EVENT); 
        instance.setParameterByName(PARAM, value);
        instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));         
        instance.start();
        instance.release();
    }
}
