/*
 * Moves a RectTransform's anchoredPosition from 'from' to 'to' over 'time' seconds of unscaled
 * time, so it also runs while paused. An AnimationCurve shapes the motion; at the end the position
 * snaps to 'to' and the optional finish callback runs.
 */
using UnityEngine;
public class TweenPos : MonoBehaviour
{
    public Vector2 from;
    public Vector2 to;
    public float time;
    bool running;
    System.Action onFinish;

    [SerializeField] bool playOnStart = false;
    float startTime;
    Vector2 moveVector;
    public RectTransform rectTransform;
    [SerializeField] AnimationCurve curve;

    private void Start()
    {
        if (playOnStart)
        {
            running = true;
        }
        moveVector = to - from;

        if(rectTransform == null)
            rectTransform = GetComponent<RectTransform>();
    }

    public void Play(System.Action onFinish = null)
    {
        this.onFinish = onFinish;

        startTime = Time.unscaledTime;
        running = true;
        // Recomputed here so that changes to from or to made before Play take effect.
        moveVector = to - from;
        if (rectTransform == null)
            rectTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (running)
        {
            // With from (0,0), to (100,0), time 0.5 and 0.25 s elapsed, t = 0.5 and a linear curve
            // places the rect at (50,0). A time of 0 makes t infinite or NaN, which fails the test
            // below and snaps straight to 'to'.
            float t = (Time.unscaledTime - startTime) / time;
            if (t <= 1f)
            {
                rectTransform.anchoredPosition = from + curve.Evaluate(t) * moveVector;
            }
            else
            {
                rectTransform.anchoredPosition = to;
                running = false;
                onFinish?.Invoke();
            }
        }
    }
}
