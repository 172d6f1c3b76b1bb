/*
 * Keeps a giraffe on an idle loop with an ambient sound and makes it drink now and then. A timer
 * sets a flag after 15–20 s and then every 15–30 s. The drink is started only from the idle loop's
 * Complete callback, so it always begins at the end of an idle cycle, never mid-loop. The idle
 * entry queued after drinking gets the same callback, which keeps the cycle going. The ambient
 * loop pauses while the menu is open and stops on destroy.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class ZirafaController : MonoBehaviour
{
    private const string LOOP = "event:/Animals/Giraffe_Idle_Animation_Loop";
    private const string DRINK_WATER = "event:/Animals/Giraffe_Sips_Water";

    [SerializeField]
    public SkeletonAnimation skeletonAnimation;

    [SerializeField, SpineAnimation] public string idleAnimationName;
    [SerializeField, SpineAnimation] public string drinkWaterAnimationName;

    private Spine.AnimationState spineAnimationState;
    private bool shouldDrinkWater;
    private float drinkWaterTimer;
    private FMOD.Studio.EventInstance giraffeLoopEventInstance;

    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        drinkWaterTimer = Random.Range(15f, 20f);

        // The entry loops, so Complete fires at the end of every cycle; most cycles see no flag
        // and do nothing.
        spineAnimationState.SetAnimation(0, idleAnimationName, true).Complete += LoopCycleComplete;
        giraffeLoopEventInstance = PlaySoundEvent(LOOP);
        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void MenuSwitch(bool paused)
    {
        giraffeLoopEventInstance.setPaused(paused);
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
        giraffeLoopEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    private void Update()
    {
        drinkWaterTimer -= Time.deltaTime;
        if (drinkWaterTimer < 0)
        {
            shouldDrinkWater = true;
            // The timer keeps running while the flag waits, and setting it again before a cycle
            // ends still gives one drink.
            drinkWaterTimer = Random.Range(15f, 30f);
        }
    }

    private void DrinkWater()
    {
        // The returned handle is not kept; the sip sound plays once and is released.
        PlaySoundEvent(DRINK_WATER);
        spineAnimationState.SetAnimation(0, drinkWaterAnimationName, false);
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0).Complete += LoopCycleComplete;
    }

    private void LoopCycleComplete(TrackEntry trackEntry)
    {
        if (shouldDrinkWater)
        {
            DrinkWater();
            // Cleared after DrinkWater has queued the new idle entry with the callback.
            shouldDrinkWater = false;
        }
    }

    private FMOD.Studio.EventInstance PlaySoundEvent(string eventName)
    {
        FMOD.Studio.EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(eventName);
        instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
        instance.start();
        instance.release();
        return instance;
    }
}
