/*
 * Shows one tutorial instruction as a fading panel, with its text looked up from the localization
 * table by input type and gamepad family. ShowTask stores the completion callback before
 * activating the object, so the OnEnable that activation triggers can already use it for the
 * countdown. Text is rebuilt on language, device-connection and input-device events. For
 * time-limited steps the countdown survives disabling: OnDisable stamps pauseTime, OnEnable
 * resumes with the time left, and on expiry the panel fades out and then calls the stored
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VeldeFen.GolfClubWasteland;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UI;

public class InstructionStep : FadePanel
{
    [SerializeField]
    private GuideController.InstructionStep instructionStepID;
    [SerializeField]
    private float repeatInterval;
    [SerializeField]
    private Text message;
    [SerializeField]
    private bool isTimeLimited;
    [SerializeField]
    private float timerLimit;
    [SerializeField]
    private TutorialAnimations tutorialAnimations;

    private float startTimer;
    private float pauseTime;
    private Action timerCallback;

    public virtual void ShowTask(bool controller, Action timerCallback)
    {
        this.timerCallback = timerCallback;

        message.text = getInstructionText(controller);

        this.gameObject.SetActive(true);

        FadeInContent(() =>
        {
            StartCoroutine(_repeatAnim());
        });
    }

    private void ReloadText(bool controller)
    {
        message.text = getInstructionText(controller);

        // Also replays the tutorial animation for the new input type, when one is assigned.
        tutorialAnimations?.ShowAnimation(controller);
    }

    private string getInstructionText(bool controller)
    {
        Gamepad gamePad = Gamepad.current;

        string platformSuffix = "";
        // Only DualShock and XInput pads get a suffix, and HAZARD never does. For example, a
        // controller on a DualShock pad yields the key "InstructionStepController" + step name +
        // "_PS4".
        if (controller && instructionStepID != GuideController.InstructionStep.HAZARD)
        {
            if (gamePad is DualShockGamepad)
            {
                platformSuffix = "_PS4";
            }
            else if (gamePad is XInputController)
            {
                platformSuffix = "_XBOX";
            }
        }
        return LocalizationManager.instance.GetLocalizedValue("InstructionStep" + (controller ? "Controller" : "") + instructionStepID.ToString() + platformSuffix);
    }
    private void ReloadText()
    {
        ReloadText(GameManager.IsControllerInUse);
    }

    private void Awake()
    {
        // These subscriptions last for the object's whole life, so text stays current while the
        // panel is inactive; the input-device subscription in OnEnable exists only while active.
        LocalizationManager.instance.onLanguageChange += ReloadText;
        GuideController.onDeviceConnected += ReloadText;
    }

    private void OnDestroy()
    {
        LocalizationManager.instance.onLanguageChange -= ReloadText;
        GuideController.onDeviceConnected -= ReloadText;
    }

    void OnEnable()
    {
        GameManager.OnInputDeviceChange += ReloadText;

        if (isTimeLimited)
        {
            // Remaining time is the limit minus what ran before the last disable. With a limit of
            // 10, started at 100 and disabled at 104, the delay is 10 - (104 - 100) = 6. Once the
            // remainder is 1 second or less, the callback fires at once with no fade-out.
            float delay = timerLimit - (pauseTime - startTimer);
            if (delay > 1)
            {
                StartCoroutine(DelayTimer(delay, timerCallback));
            }
            else
            {
                timerCallback?.Invoke();
            }
        }

        tutorialAnimations?.ShowAnimation();

    }
    void OnDisable()
    {
        GameManager.OnInputDeviceChange -= ReloadText;
        pauseTime = Time.time;
    }

    private IEnumerator DelayTimer(float delay, Action callback)
    {
        // Backdates startTimer by the time already spent (10 - 6 = 4 above), so a later pause
        // measures elapsed time across every run.
        startTimer = Time.time - (timerLimit - delay);
        yield return new WaitForSeconds(delay);
        // Cleared before the fade so the next showing starts with the full limit.
        ResetTimers();
        FadeOutContent(callback);
    }

    public virtual void CompleteTask(Action fadeOutCallback = null)
    {
        // Runs the callback first, then stops the repeat chain and any pending countdown, so an
        // expired timer cannot fire after manual completion.
        fadeOutCallback?.Invoke();
        StopAllCoroutines();
    }

    public void HideTask()
    {
        if (this.gameObject.activeInHierarchy)
            FadeOutContent();
    }

    /// <summary>
    /// Each run waits repeatInterval and then starts a fresh copy of itself. The chain ends only
    /// when coroutines are stopped or the object is deactivated.
    /// </summary>
    private IEnumerator _repeatAnim()
    {
        yield return new WaitForSeconds(repeatInterval);
        StartCoroutine(_repeatAnim());
    }

    public void SetAlphaInstant(float alpha)
    {
        fadeContent.alpha = alpha;
    }

    public void ResetTimers()
    {
        startTimer = pauseTime = 0;
    }

    public GuideController.InstructionStep GetStepID()
    {
        return instructionStepID;
    }

}
