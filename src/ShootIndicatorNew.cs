/*
 * Positions and animates the shot aim indicator, driving a circle, a dotted line and an arrow from
 * one fill percentage and angle. Callers send SetShootIndicator on each update and
 * DisableShootIndicator to hide it. The first call after hiding measures the character's on-screen
 * height to derive zoomFactor; a state machine then picks the left or right side by comparing the
 * angle with CommonConstants.DEG090. Crossing sides runs SwitchToState, which shrinks the parts,
 * flips them and regrows them.
 */
using System.Collections;
using Commons;
using UnityEngine;

public class ShootIndicatorNew : MonoBehaviour
{
    /// <summary>
    /// Character height, as a fraction of screen height, at which zoomFactor comes out as exactly
    /// 1.
    /// </summary>
    const float defZuckoSize = 0.119154f;

    public float zoomFactor = 1;

    [SerializeField] float timeout = 0.2f;
    [SerializeField] ShootIndicatorCircle circle;
    [SerializeField] ShootArrowDottedLine dotted;
    [SerializeField] ShootLineArrowIndicator arrow;


    float angle;

    float fillPercentage;
    MeshRenderer meshRender;
    RectTransform rect;

    State state;
    private void Start()
    {
        state = State.INACTIVE;
    }

    private void SetFill()
    {
        circle.SetUp(fillPercentage, angle, zoomFactor);
        dotted.SetDottedLenght(fillPercentage, zoomFactor);
        arrow.SetArrow(fillPercentage, angle, zoomFactor);
    }
    public void DisableShootIndicator()
    {
        gameObject.SetActive(false);
        // Deactivating also stops a running SwitchToState, and resetting the state keeps the
        // indicator from being left in SWITCHING.
        state = State.INACTIVE;
    }

    public void SetShootIndicator(Vector2 position, float fillPerc, float fillAngle)
    {


        // Setup only runs when the indicator was hidden; the renderer and RectTransform are looked
        // up once and then cached.
        if(!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
            if (meshRender == null)
                meshRender = FindObjectOfType<ZuckoAnimationController>().skeletonAnimation.GetComponent<MeshRenderer>();
            if (rect == null)
                rect = GetComponent<RectTransform>();
            fillPercentage = 0;
            angle = 0;
            var zuckoCanvasPos = Camera.main.WorldToScreenPoint(meshRender.bounds.center);
            var zuckoHeadPos = Camera.main.WorldToScreenPoint(meshRender.bounds.center + new Vector3(0, meshRender.bounds.size.y, 0));
            // Example: a center-to-head gap of 0.238 of screen height gives about 0.5, which
            // doubles the circle scale and the dot count.
            zoomFactor = defZuckoSize / ((zuckoHeadPos.y - zuckoCanvasPos.y)/ Screen.height);
            SetFill();
            state = State.INACTIVE;
        }



        rect.anchoredPosition = position /CanvasScalerScript.scaleFactor;
        angle = fillAngle;
        fillPercentage = Mathf.Clamp(fillPerc, 0, 1);
        
        switch (state)
        {
            case State.INACTIVE:
                if (angle > CommonConstants.DEG090)
                {
                    dotted.SetToLeft();
                    circle.SetToLeft();
                    state = State.LEFT;
                }
                else
                {
                    dotted.SetToRight();
                    circle.SetToRight();
                    state = State.RIGHT;
                }
                SetFill();
                break;
            case State.LEFT:
                if (angle > CommonConstants.DEG090)
                    SetFill();
                else
                {
                    state = State.SWITCHING;
                    StartCoroutine(SwitchToState(State.RIGHT));
                }
                break;
            case State.RIGHT:
                if (angle > CommonConstants.DEG090)
                {
                    state = State.SWITCHING;
                    StartCoroutine(SwitchToState(State.LEFT));
                }
                else
                    SetFill();
                break;
            // Updates arriving mid-switch draw nothing here, but the fields set above are still
            // refreshed and the coroutine reads them each frame.
            case State.SWITCHING:
                break;


        }

    }



    private IEnumerator SwitchToState(State newState)
    {
        // Each half of the switch takes timeout/2, 0.1 s with the default. The arrow keeps the
        // full fill throughout; only the circle and dotted line shrink and regrow.
        var animationTIme = timeout / 2;

        var startTime = Time.time;
        var t = (Time.time - startTime) / animationTIme;
        float newFIllpercernatage;
        while (t <= 1)
        {
            newFIllpercernatage = Mathf.Lerp(1, 0, t);
            circle.SetUp(newFIllpercernatage * fillPercentage, angle, zoomFactor);
            dotted.SetDottedLenght(newFIllpercernatage * fillPercentage, zoomFactor);
            arrow.SetArrow(fillPercentage, angle, zoomFactor);
            yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
            t = (Time.time - startTime) / animationTIme;
        }
        
        if (newState == State.LEFT)
        {
            dotted.SetToLeft();
            circle.SetToLeft();
        }
        else if(newState == State.RIGHT)
        {
            dotted.SetToRight();
            circle.SetToRight();
        }

        startTime = Time.time;
        t = (Time.time - startTime) / animationTIme;
        while (t <= 1)
        {
            newFIllpercernatage = Mathf.Lerp(0, 1, t);
            circle.SetUp(newFIllpercernatage * fillPercentage, angle, zoomFactor);
            dotted.SetDottedLenght(newFIllpercernatage * fillPercentage, zoomFactor);
            arrow.SetArrow(fillPercentage, angle, zoomFactor);
            yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
            t = (Time.time - startTime) / animationTIme;
        }
        // The state changes only at the end, so SetShootIndicator skips its own redraws until the
        // regrow finishes.
        state = newState;
        

    }

    public enum State { LEFT, RIGHT, INACTIVE, SWITCHING }

}
