/*
 * Passes animation events on to code. AnimFinished raises onAnimationFinished if anything has
 * subscribed. Each SyncSound call moves a counter up from -1, so the first call passes index 0 to
 * the sound controller.
 */
using UnityEngine;

public class IntroAnimation : MonoBehaviour {

    [SerializeField]
    public Animator animator;
 
    public System.Action onAnimationFinished;
    [SerializeField]
    public IntroAnimSoundCntroller IntroAnimSoundCntroller;
    private int syncIndex =-1 ;
    public void AnimFinished()
    {
        if (onAnimationFinished != null)
        {
            onAnimationFinished();
        }
    }
    
    public void SyncSound()
    {
        //For debugging
        int time =IntroAnimSoundCntroller.GetSoundTime();
        Debug.Log("Time ==> " + time);
        
        syncIndex++;
        IntroAnimSoundCntroller.SyncSound(syncIndex);
    }
}
