/*
 * Shows a timed on-screen notification. Show resets the ring, fill and text background to zero
 * scale, clears the label, plays a one-shot FMOD sound and restarts AnimateShow. AnimateShow grows
 * the three images one after another, types the message while PulseBall throbs the fill, holds for
 * the given duration, then shrinks the images in reverse order and deactivates the object. The two
 * coroutines share the animatingText flag, which tells PulseBall when typing has ended. All timing
 * reads real time, so it runs regardless of Time.timeScale.
 */
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BallNotification : MonoBehaviour
{
    private const string NOTIFICATION_SOUND_EVENT = "event:/UI/Notification_one";

    /// <summary>
    /// Default number of seconds the finished message stays up before the hide animation starts;
    /// Show uses it when no duration is passed.
    /// </summary>
    public const float TURN_OFF_TIMER = 5f;
    [SerializeField] private Text messageLabel;
    [SerializeField] private Image textBackground, ballRing, ballFill;
    private string message;
    private bool animatingText;
    /// <summary>
    /// One cached wait, shared by all instances, used when ':' is followed by ')', so that pair
    /// pauses two seconds instead of the per-character delay.
    /// </summary>
    private static readonly WaitForSecondsRealtime _DELAY_ON_SMILEY = new WaitForSecondsRealtime(2);

    /// <summary>
    /// ANIM_TIME is the length of each grow or shrink step; TIME_TO_DISPLAY_TEXT is the total delay
    /// spread over the visible characters of a message.
    /// </summary>
    private const float ANIM_TIME = 0.25f, TIME_TO_DISPLAY_TEXT = 2;
    private Coroutine animateNotif, pulseTextRoutine;

    public void Show(string messageToDisplay, float duration = TURN_OFF_TIMER)
    {
        message = messageToDisplay;
        gameObject.SetActive(true);
        ballRing.transform.localScale = Vector3.zero;
        ballFill.transform.localScale = Vector3.zero;
        textBackground.transform.localScale = Vector3.zero;
        animatingText = false;
        messageLabel.text = "";
        // Stopping the running sequence lets a repeated Show restart from zero scale; the pulse
        // routine is stopped later, inside AnimateShow, before a new one starts.
        if (animateNotif != null)
            StopCoroutine(animateNotif);
        animateNotif = StartCoroutine(AnimateShow(duration));
        PlayNotificationSound();
    }


    public void OnDisable()
    {
        if (animateNotif != null)
            StopCoroutine(animateNotif);

        if (pulseTextRoutine != null)
            StopCoroutine(pulseTextRoutine);
    }

    IEnumerator AnimateShow(float duration)
    {
        float startTime = Time.realtimeSinceStartup;
        // Each step lerps from 0 toward 1 over ANIM_TIME, and the exact end scale is set after the
        // loop because the last frame usually stops short of it.
        while (Time.realtimeSinceStartup - startTime < ANIM_TIME)
        {
            ballRing.transform.localScale = Mathf.Lerp(0, 1, (Time.realtimeSinceStartup - startTime) / ANIM_TIME) * Vector3.one;
            yield return null;
        }
        ballRing.transform.localScale = Vector3.one;
        startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < ANIM_TIME)
        {
            ballFill.transform.localScale = Mathf.Lerp(0, 1, (Time.realtimeSinceStartup - startTime) / ANIM_TIME) * Vector3.one;
            yield return null;
        }
        ballFill.transform.localScale = Vector3.one;
        startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < ANIM_TIME)
        {
            textBackground.transform.localScale = Mathf.Lerp(0, 0.5f, (Time.realtimeSinceStartup - startTime) / ANIM_TIME) * Vector3.one;
            yield return null;
        }
        textBackground.transform.localScale = Vector3.one * 0.5f;
        if (pulseTextRoutine != null)
            StopCoroutine(pulseTextRoutine);
        animatingText = true;
        pulseTextRoutine = StartCoroutine(PulseBall());

        var instructionsCount = this.message.Count(c => c != ' ' && c != '\n');

        // Spaces and newlines are neither counted nor waited on. Example: "Hi :)" has 4 visible
        // characters, so 0.5 s each; 'H', 'i' and ':' wait 0.5 s and ')' after ':' waits 2 s, 3.5
        // s in all. With no visible characters the division gives infinity, but no wait uses it.
        var messageInstructionTime = TIME_TO_DISPLAY_TEXT / instructionsCount;
        for (var i = 0; i < message.Length; i++)
        {
            messageLabel.text += message[i];

            if (message[i] != ' ' && message[i] != '\n')
            {
                if (i > 0 && message[i] == ')' && message[i-1] == ':')
                    yield return _DELAY_ON_SMILEY;
                else
                    yield return new WaitForSecondsRealtime(messageInstructionTime);
            }
                
        }

        // Clearing the flag lets PulseBall finish its current cycle and then exit, leaving the
        // fill at full scale.
        animatingText = false;

        yield return new WaitForSecondsRealtime(duration);

        startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < ANIM_TIME)
        {
            textBackground.transform.localScale = Mathf.Lerp(0.5f, 0f, (Time.realtimeSinceStartup - startTime) / ANIM_TIME) * Vector3.one;
            yield return null;
        }
        textBackground.transform.localScale = Vector3.zero;
        startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < ANIM_TIME)
        {
            ballFill.transform.localScale = Mathf.Lerp(1, 0, (Time.realtimeSinceStartup - startTime) / ANIM_TIME) * Vector3.one;
            yield return null;
        }
        ballFill.transform.localScale = Vector3.zero;
        startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < ANIM_TIME)
        {
            ballRing.transform.localScale = Mathf.Lerp(1, 0, (Time.realtimeSinceStartup - startTime) / ANIM_TIME) * Vector3.one;
            yield return null;
        }
        ballRing.transform.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    IEnumerator PulseBall()
    {
        // Each cycle shrinks the fill to half scale over 0.5 s and grows it back over 0.5 s; the
        // flag is only checked between cycles.
        while (animatingText)
        {
            float startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < 0.5f)
            {
                ballFill.transform.localScale = Mathf.Lerp(1, 0.5f, (Time.realtimeSinceStartup - startTime) / 0.5f) * Vector3.one;
                yield return null;
            }
            ballFill.transform.localScale = Vector3.one * 0.5f;
            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < 0.5f)
            {
                ballFill.transform.localScale = Mathf.Lerp(0.5f, 1, (Time.realtimeSinceStartup - startTime) / 0.5f) * Vector3.one;
                yield return null;
            }
            ballFill.transform.localScale = Vector3.one;
        }
    }

    private void PlayNotificationSound()
    {
        EventInstance instance = RuntimeManager.CreateInstance(NOTIFICATION_SOUND_EVENT);
        instance.start();
        // Releasing right after start lets FMOD destroy the instance once it has finished playing,
        // so no handle is kept.
        instance.release();
    }

}
