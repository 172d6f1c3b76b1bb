/*
 * Two-state toggle: SetInicalState places the knob and fill at once without calling back, while
 * SwitchState flips the state, tweens the knob to the matching position, scales the fill over
 * moveTime and then reports the new state through stateChangeCallback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VeldeFen.Debug;
using System;

public class RadioButton : MonoBehaviour
{
    public enum State { ON, OFF }

    [SerializeField] private Vector2 onPosition, offPosition;
    [SerializeField] private TweenPos tween;
    [SerializeField] private Image fill;
    private State currentState;
    public Action<State> stateChangeCallback;
    private readonly float moveTime = 0.4f;

    private Coroutine scaleCorotuine;


    public void SetInicalState(State inicState)
    {
        currentState = inicState;
        if (currentState == State.ON)
        {
            tween.rectTransform.anchoredPosition = onPosition;
            fill.transform.localScale = Vector2.one;
        } 
        else
        {
            tween.rectTransform.anchoredPosition = offPosition;
            fill.transform.localScale = Vector2.zero;
        }
        
    }
    
    public void SwitchState()
    {
        // Stopping the old scale routine and starting the tween from the current position let a
        // switch interrupt an unfinished one without jumping.
        if (scaleCorotuine != null) StopCoroutine(scaleCorotuine);
            

        tween.time = moveTime;
        tween.from = tween.rectTransform.anchoredPosition;
        if (currentState == State.ON)
        {
            currentState = State.OFF;
            scaleCorotuine = StartCoroutine(ScaleFill(Vector2.zero));
            tween.to = offPosition;
            tween.Play();
            
        }
        else
        {
            currentState = State.ON;
            scaleCorotuine = StartCoroutine(ScaleFill(Vector2.one));
            tween.to = onPosition;
            tween.Play();
        }

        // Runs after the state and both animations are set, and receives the new state.
        if (stateChangeCallback != null)
        {
            Log.D("REPORT STATE " + currentState.ToString());
            stateChangeCallback(currentState);
        }
            
    }

    /// <summary>
    /// Lerps from the fill's current scale, so an interrupted switch continues from there; t is
    /// recomputed from scaled Time.time after each yield, so the first frame uses t = 0, and the
    /// exact target is set once moveTime has passed.
    /// </summary>
    private IEnumerator ScaleFill(Vector2 newScale)
    {
        float StartTime = Time.time;
        float t = 0;
        Vector2 startScale =fill.transform.localScale;
        while (t < 1)
        {
            fill.transform.localScale = Vector2.Lerp(startScale, newScale, t);
            yield return null;
            t = (Time.time - StartTime) / moveTime;
        }
        fill.transform.localScale = newScale;

    }
}
