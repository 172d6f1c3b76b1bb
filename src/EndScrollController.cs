/*
 * Plays the closing sequence once StartEndGameSequence is called: the camera pans to the top
 * marker, the scene swaps from day to night, then it pans to the middle and bottom markers before
 * credits appear. Timers, coroutines and camera callbacks chain the steps, while a night sky
 * sprite fades in alongside.
 */
using System.Collections;
using VeldeFen;
using Commons;
using UnityEngine;


public class EndScrollController : MonoBehaviour {
    private const float CAMERA_Z = -25f;
    private const float SCROLL_CAMERA_Z = -25f;

    [Space(10), SerializeField] private Transform endScrollTopPosition;
    [SerializeField] private Transform endScrollmiddlePossition;
    [SerializeField] private Transform endScrollbottomPosition;

    [SerializeField] private GameObject dayScene;
    [SerializeField] private GameObject nightScene;
    [SerializeField] private SpriteRenderer nightSky;
    [SerializeField] private Transform topLimit;
    
    private CameraController cameraController;

    void Awake() {
        cameraController = FindObjectOfType<CameraController>();
        
        SetNightSkyAlpha(0);
    }
    
    void SetNightSkyAlpha(float alpha) {
        var c = nightSky.color;
        c.a = alpha;
        nightSky.color = c;
    }
    
    public void StartEndGameSequence() {
        // Read before FinishedWholeGame records the finish, so the scroll text can tell a first
        // completion.
        bool firstTimeFinish = GamePrefManager.HasFinishedWholeGame() == false;
        
        GamePrefManager.FinishedWholeGame();
        topLimit.position += Vector3.up * 100f;
        
        // Night fades in from 19 s over 12 s, and the text scroll starts at 6 s with duration 60,
        // both in scaled time alongside the camera pan.
        StartCoroutine(SwitchDayToNight(19f, 12f));
        StartCoroutine(_delayScrollTextStart(6f, 60f, firstTimeFinish));

        cameraController.GoToCenterCinematicView(endScrollTopPosition.position, SCROLL_CAMERA_Z, 30, ScrollAtTop, 0);
    }

    private void ScrollAtTop() {
        dayScene.SetActive(false);
        nightScene.SetActive(true);
        Invoke(nameof(GoToHome), 10);
    }
    
    private void GoToHome() {
        cameraController.GoToCenterCinematicView(endScrollmiddlePossition.position, SCROLL_CAMERA_Z, 41, ScrollAtHouse, 0);
    }

    private void ScrollAtHouse() {
        Invoke(nameof(GoToCredits), 13);
    }
    
    private void GoToCredits() {
        // Last played level is reset to 0 as the credits pan begins.
        cameraController.GoToCenterCinematicView(endScrollbottomPosition.position, SCROLL_CAMERA_Z, 3, () => InGameGui.instance.ShowEndGameCredits(40f), 0);
        GamePrefManager.SetLastPlayedLevel(0);
    }

    IEnumerator SwitchDayToNight(float delay, float moveTime) {
        yield return new WaitForSeconds(delay);

        var currentTime = Time.time;
        // Progress is elapsed time over moveTime, eased through the curve. The loop exits once
        // progress passes 1, so alpha is set to exactly 1 afterwards.
        for (var moveStep = (Time.time - currentTime) / moveTime; moveStep <= 1f; moveStep = (Time.time - currentTime) / moveTime) {
            var proccess =  CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(moveStep);
       
            SetNightSkyAlpha(proccess);
            
            yield return null;
        }
        SetNightSkyAlpha(1);
    }
    
    static IEnumerator _delayScrollTextStart(float delay, float duration, bool firstTimeFinish) {
        yield return new WaitForSeconds(delay);
        InGameGui.instance.ShowEndGameScroll(duration, firstTimeFinish);
    }
}
