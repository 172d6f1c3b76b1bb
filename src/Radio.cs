/*
 * Plays a looping two-episode FMOD radio show with subtitles. At startup it restores the saved
 * episode, position, volume and on/off setting, and it saves the position back when stopped or on
 * quit. The instance is created, started at volume zero and paused straight away, so every later
 * start is an unpause followed by a fade coroutine toward the stored target volume. Update swaps
 * to the other episode when one ends, which also reloads the subtitle source. Connection loss and
 * recovery add static and scan sounds that overlap the fade, and ConnectionLost blocks StartRadio
 * until it is cleared.
 */
using System.Collections;
using VeldeFen.Subtitles;
using FMODUnity;
using UnityEngine;
using VeldeFen.Debug;

public class Radio : MonoBehaviour, IPlayerSubtitle
{
    /// <summary>
    /// Mirrors the saved on/off preference; the start, stop and interference methods return early
    /// while it is false.
    /// </summary>
    public bool RadioEnabled { get; private set; }
    private const float FADE_TIME = 0.5f;

    [Header("Subtitles")]
    [SerializeField]
    private SubtitlePlayer subtitlePlayer;

    /// <summary>
    /// Single live instance; a second Radio destroys its own GameObject in Awake, and
    /// RecordRadioTime reads this field statically.
    /// </summary>
    public static Radio instance;

    /// <summary>
    /// The running fade, kept so that a new fade can stop it and two coroutines never fight over
    /// the volume.
    /// </summary>
    private Coroutine fadeCoroutine;

    private float radioVolume;
    private float radioTime;
    /// <summary>
    /// Pausing is set on the instance but never read back from it; Update and IsPlaying rely on
    /// this flag instead.
    /// </summary>
    private bool radioPaused;

    private FMOD.Studio.EventInstance radioInstance;

    private const string RADIO_EPISODE_1 = "event:/Radio/RNFM 1";
    private const string RADIO_EPISODE_2 = "event:/Radio/RNFM 2";
    private const string RADIO_STATIC = "event:/UI/Radio Static";
    private const string RADIO_SCAN = "event:/UI/Radio Scan";

    public bool ConnectionLost { get; private set; }

    public float PlayingTime
    {
        get
        {
            radioInstance.getTimelinePosition(out var pos);
            // FMOD reports milliseconds, so 90500 becomes 90.5 seconds.
            return (float)pos / 1000;
        }
    }

    public bool IsPlaying
    {
        get
        {
            radioInstance.getPlaybackState(out var playbackState);
            // Uses the stored target volume rather than the current faded one, so a radio in the
            // middle of a fade-in already counts as playing.
            var playing = radioPaused == false && playbackState != FMOD.Studio.PLAYBACK_STATE.STOPPED &&
                          radioVolume > 0;
            return playing;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            PrepareSubtitles();
            SetRadioStart();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        ButtonForSubtitles.OnSubtitleSwitch -= UpdateSubtitleState;
        LocalizationManager.instance.onLanguageChange -= UpdateSubtitleState;

        radioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        radioInstance.release();
    }

    private void SetRadioStart()
    {
        RadioEnabled = GamePrefManager.IsRadioOn();
        radioTime = GamePrefManager.GetRadioTime();
        Log.D($"[Belbelia] [Radio] SetRadioStart: {radioTime}");
        radioVolume = GamePrefManager.GetRadioVol();
        SetRadioVolume(radioVolume);
        var currentEpisode = GamePrefManager.GetRadioEpisode();
        radioInstance = CreateRadioEventInstanceForEpisode(currentEpisode);
        // The cast applies before multiplying, so a saved 12.7 s resumes at 12000 ms.
        radioInstance.setTimelinePosition((int)radioTime * 1000);
        // Started silent and paused so that the first StartRadio fades in from zero at the
        // restored position.
        radioInstance.setVolume(0f);
        radioInstance.start();
        PauseRadio();
        UpdateSubtitleState();
    }

    private static FMOD.Studio.EventInstance CreateRadioEventInstanceForEpisode(int currentEpisode)
    {
        // Any episode value other than 2, including 0, selects episode 1.
        return RuntimeManager.CreateInstance(currentEpisode == 2 ? RADIO_EPISODE_2 : RADIO_EPISODE_1);
    }

    private void Update()
    {
        radioInstance.getPlaybackState(out var playbackState);
        // STOPPED or SUSTAINING while not paused means the episode has reached its end; a paused
        // or reset radio is left alone.
        if (!radioPaused &&
            (playbackState == FMOD.Studio.PLAYBACK_STATE.STOPPED || playbackState == FMOD.Studio.PLAYBACK_STATE.SUSTAINING))
        {
            SwitchEpisode();
        }
    }

    private void SwitchEpisode()
    {
        // Toggles 2 to 1 and anything else to 2, and saves position 0 so the new episode starts
        // from its beginning.
        var newEpisode = GamePrefManager.GetRadioEpisode() == 2 ? 1 : 2;
        GamePrefManager.SetRadioEpisode(newEpisode);
        GamePrefManager.SetRadioTime(0f, true);

        radioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        radioInstance.release();
        radioInstance = CreateRadioEventInstanceForEpisode(newEpisode);
        // The target volume is applied directly with no fade, and the new instance is not paused.
        radioInstance.setVolume(radioVolume);
        radioInstance.start();
        // Subtitles are chosen by episode, so they are reloaded after the saved episode changes.
        UpdateSubtitleState();
    }

    private void PauseRadio()
    {
        radioInstance.setPaused(true);
        radioPaused = true;
    }

    private void UnPauseRadio()
    {
        radioInstance.setPaused(false);
        radioPaused = false;
    }


    private void PrepareSubtitles()
    {
        // The subtitle player survives scene loads; the subscriptions added here are removed in
        // OnDestroy.
        subtitlePlayer.Initialize(this);
        DontDestroyOnLoad(subtitlePlayer.gameObject);
        UpdateSubtitleState();

        ButtonForSubtitles.OnSubtitleSwitch += UpdateSubtitleState;
        LocalizationManager.instance.onLanguageChange += UpdateSubtitleState;

        SetSubtitleSize();
    }

    #region External interface

    public void StartRadio()
    {
        // A lost connection blocks plain starts; SignalEstablished clears it and restarts through
        // StartWithInterference.
        if (!RadioEnabled || ConnectionLost) return;
        UpdateSubtitleState();

        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }

        // The fade begins from whatever volume the instance has, so an interrupted fade-out turns
        // around smoothly.
        UnPauseRadio();
        fadeCoroutine = StartCoroutine(FadeRadio(true));
    }

    public void StopRadio()
    {
        if (!RadioEnabled) return;
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }

        // PauseRadio runs only after the fade-out ends, so the audio keeps moving for the 0.5 s
        // fade; the position is saved at the fade's start.
        fadeCoroutine = StartCoroutine(FadeRadio(false, PauseRadio));
        GamePrefManager.SetRadioTime(PlayingTime, true);
    }

    public void ResetRadio()
    {
        PauseRadio();
        // Rewinds and stops at once; radioPaused keeps Update from treating this stop as an
        // episode end.
        radioInstance.setTimelinePosition(0);
        radioInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    private IEnumerator FadeRadio(bool active, System.Action callback = null, float delay = 0f)
    {
        // Realtime waits and unscaledTime keep the fade running while timeScale is zero.
        if (delay != 0)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        radioInstance.getVolume(out var startVol);
        var endVol = active ? radioVolume : 0f;
        var startTime = Time.unscaledTime;
        var perc = 0f;
        // perc is elapsed unscaled time over FADE_TIME, so 0.25 s into a fade from 0 to 0.8 sets
        // 0.4; the last step can overshoot, so endVol is set exactly afterwards.
        while (perc < 1)
        {
            radioInstance.setVolume(Mathf.Lerp(startVol, endVol, perc));
            yield return null;
            perc = (Time.unscaledTime - startTime) / FADE_TIME;
        }

        radioInstance.setVolume(endVol);

        // A fade stopped by a newer one never reaches this, so its PauseRadio is not called.
        callback?.Invoke();
    }

    public void SetRadioVolume(float vol)
    {
        radioInstance.setVolume(vol);
        radioVolume = vol;
        GamePrefManager.SetRadioVol(vol);
    }

    public void SetRadioEnabled(bool enable)
    {
        RadioEnabled = enable;
        GamePrefManager.SetRadioOn(enable);
    }

    private void OnApplicationQuit()
    {
        Log.D("OnApplicationQuit");
        RecordRadioTime();
    }

    public static void RecordRadioTime(bool save = true)
    {
        if (instance == null) return;
        var time = instance.PlayingTime;
        Log.D($"[Belbelia] [Radio] RecordRadioTime: {time}");
        // A zero reading is not saved, so a stopped or reset instance does not overwrite the
        // stored position.
        if (time != 0)
        {
            GamePrefManager.SetRadioTime(time, save);
        }
    }

    public void SignalLost()
    {
        ConnectionLost = true;
        StopWithInterference();
    }

    public void StopWithInterference()
    {
        if (!RadioEnabled) return;
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }

        // Interference sounds are skipped when the saved radio volume is zero; the radio fade
        // still runs.
        if (GamePrefManager.GetRadioVol() > 0)
        {
            StartCoroutine(PlayInterference(true));
        }

        // The one-second delay lets the static rise over the still-playing radio before it fades
        // out and pauses.
        fadeCoroutine = StartCoroutine(FadeRadio(false, PauseRadio, 1f));
        GamePrefManager.SetRadioTime(PlayingTime, true);
    }

    public void SignalEstablishedNoInterference()
    {
        ConnectionLost = false;
    }

    public void SignalEstablished()
    {
        ConnectionLost = false;
        StartWithInterference();
    }

    public void StartWithInterference()
    {
        if (!RadioEnabled) return;
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }

        // Silenced before unpausing so the radio comes in under the static and fades up after one
        // second.
        radioInstance.setVolume(0f);
        UnPauseRadio();

        if (GamePrefManager.GetRadioVol() > 0)
        {
            StartCoroutine(PlayInterference(false));
        }

        fadeCoroutine = StartCoroutine(FadeRadio(true, null, 1f));
    }

    #endregion

    #region Interference sounds

    private IEnumerator PlayInterference(bool stop)
    {
        // Both instances belong to this coroutine and are released at its end.
        var staticEvent = RuntimeManager.CreateInstance(RADIO_STATIC);
        var scanEvent = RuntimeManager.CreateInstance(RADIO_SCAN);
        staticEvent.setVolume(0f);
        scanEvent.setVolume(0f);
        staticEvent.start();
        scanEvent.start();
        var t = 0f;
        // Ramps t over about one unscaled second, static up to half volume and scan up to full.
        while (t < 1)
        {
            staticEvent.setVolume(t / 1 * 0.5f);
            scanEvent.setVolume(t / 1 * 1f);

            yield return Commons.CommonConstants.WAIT_FOR_END_OF_FRAME;
            t += Time.unscaledDeltaTime;
        }

        staticEvent.setVolume(0.5f);
        scanEvent.setVolume(1f);
        yield return new WaitForSecondsRealtime(FADE_TIME);

        if (!stop)
        {
            // When the radio is starting, halving t shortens the ramp down to about half a second,
            // e.g. t of 1.02 becomes 0.51.
            t /= 2;
        }

        while (t > 0)
        {
            staticEvent.setVolume(t / 1 * 0.5f);
            scanEvent.setVolume(t / 1 * 1f);

            yield return Commons.CommonConstants.WAIT_FOR_END_OF_FRAME;
            t -= Time.unscaledDeltaTime;
        }

        staticEvent.setVolume(0f);
        scanEvent.setVolume(0f);
        staticEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        scanEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        staticEvent.release();
        scanEvent.release();
    }

    #endregion
    
    private void UpdateSubtitleState()
    {
        // Subtitle text loads asynchronously for the current episode; the player is enabled only
        // when the callback delivers it.
        if (GamePrefManager.AreSubtitlesOn())
        {
            var episode = GamePrefManager.GetRadioEpisode();
            StartCoroutine(LocalizationManager.instance.GetRadioSubtitle(episode, ta =>
            {
                subtitlePlayer.SetSubtitleSource(ta);
                subtitlePlayer.SetEnabled(true);
            }));
        }
        else
        {
            subtitlePlayer.SetEnabled(false);
        }
    }
    
    public void SetSubtitleSize()
    {
        subtitlePlayer.SetSize(GamePrefManager.GetSubtitleSize());
    }
}
