/*
 * Player settings, flags and level progress are read and written through Belbelia.PlayerPrefs by
 * static methods that hold no state of their own, so every call goes straight to the store. Most
 * setters only change the value. Save is called by SetRadioTime (by default), SetRadioEpisode,
 * SetCurrentLanguage, ResetGameProgress and SaveGame. Some getters also write:
 * FirstTimeOnDeviceDemo clears its flag, and GetSensitivity and GetCurrentLanguage store the value
 * they return. Setting the last played level also sends it to CloudSyncManager.instance, and demo
 * builds cap that level using Utils.NUM_OF_DEMO_LEVELS.
 */
using System.Collections.Generic;
using UnityEngine;
using VeldeFen.GolfClubWasteland;
using VeldeFen.Debug;

/// <summary>
/// Static wrapper over Belbelia.PlayerPrefs. Every key is VERSION plus a fixed name, and booleans
/// are stored as 1/0 ints. Renaming VERSION or any key string makes saved values unreachable, and
/// every getter returns its default.
/// </summary>
public class GamePrefManager
{
    public const int SLECT_MODE_LEVEL_AFTER_RESET = 0;
    public const int SLECT_MODE_LEVEL = 3;
    private const int SAVE_VERSION = 1;
    private const int NUMBER_OF_LEVELS = 30;

    private const string VERSION = "V01";

    /// <summary>
    /// Index of the last played level. ResetGameProgress deletes it, after which it reads as 0.
    /// </summary>
    private const string LAST_PLAYED_LEVEL = VERSION + "com.veldefen.golfclubwasteland.LAST_PLAYED_LEVEL";

    /// <summary>
    /// Absent reads as -1, meaning no choice yet. SetSmartBalls writes 0 or 1, and SetIronMode
    /// writes 2.
    /// </summary>
    private const string BALLS_TYPE = VERSION + "com.veldefen.golfclubwasteland.BALLS_TYPE";

    private const string RADIO_VOL = VERSION + "com.veldefen.golfclubwasteland.RADIO_VOL";
    private const string IS_RADIO_ON = VERSION + "com.veldefen.golfclubwasteland.IS_RADIO_ON";
    private const string RADIO_EPISODE = VERSION + "com.veldefen.golfclubwasteland.RADIO_EPISODE";
    /// <summary>
    /// Radio playback position as a float, written by SetRadioTime.
    /// </summary>
    private const string RADIO_TIME = VERSION + "com.veldefen.golfclubwasteland.RADIO_TIME";
    /// <summary>
    /// Holds the subtitles on/off flag used by AreSubtitlesOn and SwitchSubtitles.
    /// </summary>
    private const string RADIO_SUBTITLE = VERSION + "com.veldefen.golfclubwasteland.RADIO_SUBTITLE";

    private const string SOUND_VOL = VERSION + "com.veldefen.golfclubwasteland.SOUND_VOL";
    private const string SENSITIVITY = VERSION + "com.veldefen.golfclubwasteland.SENSITIVITY";

    private const string SHULD_PLAY_INTRO = VERSION + "com.veldefen.golfclubwasteland.SHULD_PLAY_INTRO";
    private const string IS_FIRST_LAUNCH = VERSION + "com.veldefen.golfclubwasteland.IS_FIRST_LAUNCH";
    private const string IS_FIRST_LAUNCH_FOR_PLAYER = VERSION + "com.veldefen.golfclubwasteland.IS_FIRST_LAUNCH_FOR_PLAYER";

    /// <summary>
    /// The scene file name is appended to form one key per scene. A stored 0 means no score yet,
    /// because 0 is also the read default.
    /// </summary>
    private const string SCENE_SCORE_PREFIX = VERSION + "com.veldefen.golfclubwasteland.SCENE_SCORE_";
    private const string SCENE_BEST_SCORE_PREFIX = VERSION + "com.veldefen.golfclubwasteland.SCENE_BEST_SCORE_";

    private const string LANGUAGE = VERSION + "com.veldefen.golfclubwasteland.LANGUAGE_CURRENT";

    private const string RATE_US_SCORE = VERSION + "com.veldefen.golfclubwasteland.LAST_PLAYED_SCORE";
    private const string ANDROID_RATE_US_SHOWN = VERSION + "com.veldefen.golfclubwasteland.ANDROID_RATE_US_SHOWN";
    private const string IS_ICLOUD_ENABLED = VERSION + "com.veldefen.golfclubwasteland.IS_ICLOUD_ENABLED";

    private const string IS_FIRST_TIME_DEMO = VERSION + "com.veldefen.golfclubwasteland.IS_FIRST_TIME";
    private const string FINISHED_WITH_CHALLENGE = VERSION + "com.veldefen.golfclubwasteland.FINISHED_WITH_CHALLENGE";

    private const string SWITCH_INVERTED_CONTROLS = VERSION + "com.veldefen.golfclubwasteland.SWITCH_INVERTED_CONTROLS";
    private const string SWITCH_WINDOWS_MODE = VERSION + "com.veldefen.golfclubwasteland.SWITCH_WINDOWS_MODE";

    private const string SHOW_TUTORIAL = VERSION + "com.veldefen.golfclubwasteland.SHOW_TUTORIAL";

    private const string HAS_FINISHED_WHOLE_GAME = VERSION + "com.veldefen.golfclubwasteland.HAS_FINISHED_WHOLE_GAME";
    private const string ANIMAL_LOVER = VERSION + "com.veldefen.golfclubwasteland.ANIMAL_LOVER";

    private const string ARTBOOK_UNLOCKED = VERSION + "com.veldefen.golfclubwasteland.ARTBOOK_UNLOCKED";

    private const string SUBTITLES_SIZE_LARGE = VERSION + "com.veldefen.golfclubwasteland.SUBTITLES_SIZE_LARGE";

    #region Graphic Settings keys

    private const string GRAPHIC_SETTINGS_GRAIN_EFFECT = VERSION + "com.veldefen.golfclubwasteland.GRAIN_EFFECT";

    private const string GRAPHIC_SETTINGS_CHROMATIC_ABERRATION =
        VERSION + "com.veldefen.golfclubwasteland.CHROMATIC_ABERRATION";

    private const string GRAPHIC_SETTINGS_VIGNETTE_EFFECT = VERSION + "com.veldefen.golfclubwasteland.VIGNETTE_EFFECT";

    private const string GRAPHIC_SETTINGS_BLOOM = VERSION + "com.veldefen.golfclubwasteland.BLOOM";

    private const string GRAPHIC_SETTINGS_COLOR_GRADING = VERSION + "com.veldefen.golfclubwasteland.COLOR_GRADING";

    private const string GRAPHIC_SETTINGS_PARTICLES_SYSTEM = VERSION + "com.veldefen.golfclubwasteland.PARTICLE_SYSTEM";

    #endregion

    public static void Init()
    {
    }

    /// <summary>
    /// Returns true only while the flag is absent or 1. It writes 0 on every call, so any later
    /// call returns false. Nothing is saved here, so the change reaches storage only when some
    /// later Save runs.
    /// </summary>
    public static bool FirstTimeOnDeviceDemo()
    {
        int firstTimeDemo = Belbelia.PlayerPrefs.GetInt(IS_FIRST_TIME_DEMO, 1);
        Belbelia.PlayerPrefs.SetInt(IS_FIRST_TIME_DEMO, 0);
        return firstTimeDemo == 1;
    }

    public static float GetSensitivity()
    {
        // The default is InverseLerp(1, 10, 5) = 4/9, about 0.444, which is 5 on a 1 to 10 scale.
        float sensitivity = Belbelia.PlayerPrefs.GetFloat(SENSITIVITY, Mathf.InverseLerp(1, 10, 5));
        // Lerp clamps its t, so this round trip only clamps the stored value into 0 to 1. For
        // example, a stored 1.3 becomes 10 and then 1. The clamped value is written back.
        sensitivity = Mathf.InverseLerp(1, 10, Mathf.Lerp(1, 10, sensitivity));
        SetSensitivity(sensitivity);
        return sensitivity;
    }

    public static void SetSensitivity(float sensitivity)
    {
        Belbelia.PlayerPrefs.SetFloat(SENSITIVITY, sensitivity);
    }

    public static float GetSoundVol()
    {
        return Belbelia.PlayerPrefs.GetFloat(SOUND_VOL, 0.9f);
    }

    public static void SetSoundVol(float vol)
    {
        Belbelia.PlayerPrefs.SetFloat(SOUND_VOL, vol);
    }

    public static float GetRadioVol()
    {
        return Belbelia.PlayerPrefs.GetFloat(RADIO_VOL, 0.3f);
    }

    public static void SetRadioVol(float vol)
    {
        Belbelia.PlayerPrefs.SetFloat(RADIO_VOL, vol);
    }

    public static bool IsRadioOn()
    {
        return Belbelia.PlayerPrefs.GetInt(IS_RADIO_ON, 1) == 1;
    }

    public static void SetRadioOn(bool radioOn)
    {
        Belbelia.PlayerPrefs.SetInt(IS_RADIO_ON, radioOn ? 1 : 0);
    }

    public static float GetRadioTime()
    {
        var time = Belbelia.PlayerPrefs.GetFloat(RADIO_TIME, 0f);
        Log.D($"[Belbelia] [GamePrefManager] GetRadioTime: {time}");

        return time;
    }

    /// <summary>
    /// Passing save as false skips the Save call, so frequent position updates can be written to
    /// storage later.
    /// </summary>
    public static void SetRadioTime(float radioTime, bool save = true)
    {
        Log.D($"[Belbelia] [GamePrefManager] SetRadioTime: {radioTime}");

        Belbelia.PlayerPrefs.SetFloat(RADIO_TIME, radioTime);

        if (save)
        {
            Belbelia.PlayerPrefs.Save();
        }
    }

    public static int GetRadioEpisode()
    {
        // Episodes start at 1 when none is stored.
        return Belbelia.PlayerPrefs.GetInt(RADIO_EPISODE, 1);
    }

    public static void SetRadioEpisode(int episode)
    {
        Belbelia.PlayerPrefs.SetInt(RADIO_EPISODE, episode);
        Belbelia.PlayerPrefs.Save();
    }

    /// <summary>
    /// The default follows IsFirstLaunch, so before anything is written the intro plays only on a
    /// first launch. GameLaunchedFirstTime then stores false.
    /// </summary>
    public static bool GetShouldPlayIntro()
    {
        return Belbelia.PlayerPrefs.GetInt(SHULD_PLAY_INTRO, IsFirstLaunch() ? 1 : 0) == 1;
    }

    public static void SetShouldPlayIntro(bool shouldPlayIntro)
    {
        Belbelia.PlayerPrefs.SetInt(SHULD_PLAY_INTRO, shouldPlayIntro ? 1 : 0);
    }

    /// <summary>
    /// Stays true once any value is stored, including false. Utils.TurnOffIntroIfNecesarry uses it
    /// to act only while the key is absent.
    /// </summary>
    public static bool IsIntroEverWritten()
    {
        return Belbelia.PlayerPrefs.HasKey(SHULD_PLAY_INTRO);
    }

    /// <summary>
    /// Absent reads as inverted. The first SwitchInvertedControls call on a fresh store therefore
    /// writes 0.
    /// </summary>
    public static bool AreControlsInverted()
    {
        return Belbelia.PlayerPrefs.GetInt(SWITCH_INVERTED_CONTROLS, 1) == 1;
    }

    public static void SwitchInvertedControls()
    {
        // Reads the current value before writing its opposite, so an absent key counts as 1 and is
        // flipped to 0.
        Belbelia.PlayerPrefs.SetInt(SWITCH_INVERTED_CONTROLS, (AreControlsInverted() ? 0 : 1));
    }

    public static void SwitchWindowsMode()
    {
        Belbelia.PlayerPrefs.SetInt(SWITCH_WINDOWS_MODE, (IsWindowsMode() ? 0 : 1));
    }

    /// <summary>
    /// Absent reads as on, so the first SwitchWindowsMode call writes 0.
    /// </summary>
    public static bool IsWindowsMode()
    {
        return Belbelia.PlayerPrefs.GetInt(SWITCH_WINDOWS_MODE, 1) == 1;
    }

    /// <summary>
    /// The default is the name of Application.systemLanguage, for example "English". The result is
    /// written back and saved, so the first call fixes the language. Later system language changes
    /// are ignored while the key exists.
    /// </summary>
    public static string GetCurrentLanguage()
    {
        var language = Belbelia.PlayerPrefs.GetString(LANGUAGE, Application.systemLanguage.ToString());
        Log.W("The loaded language is " + language + ", you may need to call platform " +
                            " specific functions to recover console language. ");
        
        Log.D("The loaded language is " + language);

        SetCurrentLanguage(language);

        return language;
    }

    /// <summary>
    /// Saves immediately, unlike most setters here.
    /// </summary>
    public static void SetCurrentLanguage(string newLanguage)
    {
        Belbelia.PlayerPrefs.SetString(LANGUAGE, newLanguage);
        SaveGame();
    }

    #region Graphic settings system

    
    public static bool GetGrainEffectEnabled()
    {
        return Belbelia.PlayerPrefs.GetInt(GRAPHIC_SETTINGS_GRAIN_EFFECT, 1) == 1;
    }
    
    /// <summary>
    /// With a value, that value is stored. With null, the current value is flipped, and an absent
    /// key counts as on, so the first flip writes 0. The five other Toggle methods below follow the
    /// same pattern.
    /// </summary>
    public static void ToggleGrainEffect(bool? value = null)
    {
        if (value != null)
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_GRAIN_EFFECT, value == true ? 1 : 0);
        else
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_GRAIN_EFFECT, GetGrainEffectEnabled() ? 0 : 1);
    }

    public static bool GetChromaticAberrationEnabled()
    {
        return Belbelia.PlayerPrefs.GetInt(GRAPHIC_SETTINGS_CHROMATIC_ABERRATION, 1) == 1;
    }
    
    public static void ToggleChromaticAberration(bool? value = null)
    {
        if (value != null)
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_CHROMATIC_ABERRATION, value == true ? 1 : 0);
        else
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_CHROMATIC_ABERRATION, GetChromaticAberrationEnabled() ? 0 : 1);
    }
    
    public static bool GetVignetteEffectEnabled()
    {
        return Belbelia.PlayerPrefs.GetInt(GRAPHIC_SETTINGS_VIGNETTE_EFFECT, 1) == 1;
    }
    
    public static void ToggleVignetteEffect(bool? value = null)
    {
        if (value != null)
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_VIGNETTE_EFFECT, value == true ? 1 : 0);
        else
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_VIGNETTE_EFFECT, GetVignetteEffectEnabled() ? 0 : 1);
    }
    
    public static bool GetBloomEnabled()
    {
        return Belbelia.PlayerPrefs.GetInt(GRAPHIC_SETTINGS_BLOOM, 1) == 1;
    }
    
    public static void ToggleBloom(bool? value = null)
    {
        if (value != null)
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_BLOOM, value == true ? 1 : 0);
        else
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_BLOOM, GetBloomEnabled() ? 0 : 1);
    }

    public static bool GetColorGradingEnabled()
    {
        return Belbelia.PlayerPrefs.GetInt(GRAPHIC_SETTINGS_COLOR_GRADING, 1) == 1;
    }

    public static void ToggleColorGrading(bool? value = null)
    {
        if (value != null)
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_COLOR_GRADING, value == true ? 1 : 0);
        else
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_COLOR_GRADING, GetColorGradingEnabled() ? 0 : 1);
    }

    public static bool GetParticlesSystemEnabled()
    {
        return Belbelia.PlayerPrefs.GetInt(GRAPHIC_SETTINGS_PARTICLES_SYSTEM, 1) == 1;
    }


    public static void ToggleParticlesSystem(bool? value = null)
    {
        if (value != null)
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_PARTICLES_SYSTEM, value == true ? 1 : 0);
        else
            Belbelia.PlayerPrefs.SetInt(GRAPHIC_SETTINGS_PARTICLES_SYSTEM, GetParticlesSystemEnabled() ? 0 : 1);   
    }

    /// <summary>
    /// True if any of the six graphics keys exists. This tells a user's stored choice apart from
    /// the built-in defaults of on.
    /// </summary>
    public static bool HasAnyGraphicSettingSaved()
    {
        return Belbelia.PlayerPrefs.HasKey(GRAPHIC_SETTINGS_GRAIN_EFFECT) ||
        Belbelia.PlayerPrefs.HasKey(GRAPHIC_SETTINGS_CHROMATIC_ABERRATION) ||
        Belbelia.PlayerPrefs.HasKey(GRAPHIC_SETTINGS_VIGNETTE_EFFECT) ||
        Belbelia.PlayerPrefs.HasKey(GRAPHIC_SETTINGS_BLOOM) ||
        Belbelia.PlayerPrefs.HasKey(GRAPHIC_SETTINGS_COLOR_GRADING) ||
        Belbelia.PlayerPrefs.HasKey(GRAPHIC_SETTINGS_PARTICLES_SYSTEM)
        ;
    }
    
    #endregion

    /// <summary>
    /// Deletes the last level, the balls choice and the current score of each named scene, then
    /// saves. Best scores, settings and flags are kept, and scenes not in the list keep their
    /// scores. An empty list deletes only the first two keys. A null list throws in the foreach.
    /// </summary>
    public static void ResetGameProgress(List<string> levelNames)
    {
        Belbelia.PlayerPrefs.DeleteKey(LAST_PLAYED_LEVEL);
        Belbelia.PlayerPrefs.DeleteKey(BALLS_TYPE);

        foreach (var levelName in levelNames)
        {
            Belbelia.PlayerPrefs.DeleteKey(SCENE_SCORE_PREFIX + levelName);
        }

        Belbelia.PlayerPrefs.Save();
    }

    public static void SaveGame()
    {
        Log.D("GamePrefManager.Save() Start");
        Belbelia.PlayerPrefs.Save();
        Log.D("GamePrefManager.Save() End");
    }
    
    public static bool AreSubtitlesOn()
    {
        // Absent reads as on, so SwitchSubtitles first writes 0.
        return Belbelia.PlayerPrefs.GetInt(RADIO_SUBTITLE, 1) == 1;
    }

    public static void SwitchSubtitles()
    {
        int areSubtitlesOn = AreSubtitlesOn() ? 0 : 1;

        Belbelia.PlayerPrefs.SetInt(RADIO_SUBTITLE, areSubtitlesOn);
    }

    /// <summary>
    /// The tutorial shows until SetShowTutorial(false) is stored.
    /// </summary>
    public static bool ShowTutorial() => Belbelia.PlayerPrefs.GetInt(SHOW_TUTORIAL, 1) == 1;

    public static void SetShowTutorial(bool showTutorial) => Belbelia.PlayerPrefs.SetInt(SHOW_TUTORIAL, showTutorial ? 1 : 0);
    public static bool HasFinishedWholeGame() => Belbelia.PlayerPrefs.GetInt(HAS_FINISHED_WHOLE_GAME, 0) == 1;

    public static void FinishedWholeGame() => Belbelia.PlayerPrefs.SetInt(HAS_FINISHED_WHOLE_GAME, 1);

    /// <summary>
    /// Any positive stored value counts as finished.
    /// </summary>
    public static bool HasFinishedChallengeMode() => Belbelia.PlayerPrefs.GetInt(FINISHED_WITH_CHALLENGE, 0) >= 1;

    public static void SetHasFinishedChallengeMode() => Belbelia.PlayerPrefs.SetInt(FINISHED_WITH_CHALLENGE, 1);

    public static void SetAnimalLover(string value) => Belbelia.PlayerPrefs.SetString(ANIMAL_LOVER, value);

    public static string GetAnimalLover() => Belbelia.PlayerPrefs.GetString(ANIMAL_LOVER, "");

    /// <summary>
    /// In a demo build, stored values from NUM_OF_DEMO_LEVELS up come back as NUM_OF_DEMO_LEVELS -
    /// 1. With 6, a stored 6 or 9 returns 5. Since Utils.IsDemoBuild returns false, the stored
    /// value comes back unchanged.
    /// </summary>
    public static int GetLastPlayedLevel()
    {
        var th = Belbelia.PlayerPrefs.GetInt(LAST_PLAYED_LEVEL, 0);
        if (Utils.NUM_OF_DEMO_LEVELS <= th && Utils.IsDemoBuild())
        {
            return Utils.NUM_OF_DEMO_LEVELS - 1;
        }

        return th;
    }

    public static void SetSmartBalls(bool value) => Belbelia.PlayerPrefs.SetInt(BALLS_TYPE, value ? 1 : 0);

    public static void SetIronMode() => Belbelia.PlayerPrefs.SetInt(BALLS_TYPE, 2);

    /// <summary>
    /// Both 1 and 2 count as smart, so iron mode also reports smart balls.
    /// </summary>
    public static bool AreSmartBallsSelected() => Belbelia.PlayerPrefs.GetInt(BALLS_TYPE, -1) >= 1;

    public static bool IsIronModeSelected() => Belbelia.PlayerPrefs.GetInt(BALLS_TYPE, -1) == 2;

    /// <summary>
    /// True once any balls type is written, whether 0, 1 or 2.
    /// </summary>
    public static bool IsBallsTypeSelected() => !(Belbelia.PlayerPrefs.GetInt(BALLS_TYPE, -1) == -1);

    /// <summary>
    /// Returns the stored value with no demo cap.
    /// </summary>
    public static int GetLastPlayedLevelReal()
    {
        return Belbelia.PlayerPrefs.GetInt(LAST_PLAYED_LEVEL, 0);
    }
    /// <summary>
    /// In a demo build, the stored level is capped at NUM_OF_DEMO_LEVELS (6), one more than
    /// GetLastPlayedLevel returns. Cloud sync always receives the uncapped argument.
    /// CloudSyncManager.instance is used directly, so it must exist when this runs.
    /// </summary>
    public static void SetLastPlayedLevel(int lastPlayedLevel)
    {
        if (Utils.NUM_OF_DEMO_LEVELS <= lastPlayedLevel && Utils.IsDemoBuild())
        {
            Belbelia.PlayerPrefs.SetInt(LAST_PLAYED_LEVEL, Utils.NUM_OF_DEMO_LEVELS);
        }
        else
        {
            Belbelia.PlayerPrefs.SetInt(LAST_PLAYED_LEVEL, lastPlayedLevel);
        }

        CloudSyncManager.instance.SetLastLevel(lastPlayedLevel);
    }

    public static int GetSceneScore(string sceneName)
    {
        return Belbelia.PlayerPrefs.GetInt(SCENE_SCORE_PREFIX + sceneName, 0);
    }

    public static int GetBestSceneScore(string sceneName)
    {
        return Belbelia.PlayerPrefs.GetInt(SCENE_BEST_SCORE_PREFIX + sceneName, 0);
    }

    /// <summary>
    /// A lower score is better, and 0 means none is stored. With a stored 5, a new 4 is written and
    /// returns true, while a new 6 returns false. With a stored 0, any score is written. Returns
    /// whether the value changed.
    /// </summary>
    public static bool SetBestSceneScore(string sceneName, int sceneScore)
    {
        int previousSceneScore = GetBestSceneScore(sceneName);
        if (sceneScore < previousSceneScore || previousSceneScore == 0)
        {
            Belbelia.PlayerPrefs.SetInt(SCENE_BEST_SCORE_PREFIX + sceneName, sceneScore);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same rule as the best score, except that a new score of 0 or less never replaces a stored
    /// one. With a stored 4, a new 3 is written and a new 0 is ignored. With a stored 0, anything
    /// is written.
    /// </summary>
    public static void SetSceneScore(string sceneName, int sceneScore)
    {
        int previousSceneScore = GetSceneScore(sceneName);
        bool anyHoles = sceneScore > 0;
        if ((sceneScore < previousSceneScore && anyHoles) || previousSceneScore == 0)
        {
            Belbelia.PlayerPrefs.SetInt(SCENE_SCORE_PREFIX + sceneName, sceneScore);
        }
    }


    /// <summary>
    /// The caller's string is used as the key as-is, with no VERSION prefix, unlike every other key
    /// here.
    /// </summary>
    public static int GetAchievementID(string achievementID, int defaultValue)
    {
        return Belbelia.PlayerPrefs.GetInt(achievementID, defaultValue);
    }

    public static void SetAchievementID(string achievementID, int value)
    {
        Belbelia.PlayerPrefs.SetInt(achievementID, value);
    }


    /// <summary>
    /// Passes straight to the store's DeleteAll, so its reach is the whole store, not just the keys
    /// defined in this class.
    /// </summary>
    public static void DeleteAll()
    {
        Belbelia.PlayerPrefs.DeleteAll();
    }
    
    
    public static bool GetHasShowArtbookNotification()
    {
        return Belbelia.PlayerPrefs.GetInt(ARTBOOK_UNLOCKED, 0) == 1;
    }
    
    public static void SetHasShownArtbookNotification()
    {
        Belbelia.PlayerPrefs.SetInt(ARTBOOK_UNLOCKED, 1);
    }

    /// <summary>
    /// True means large subtitles. When the key is absent they are small.
    /// </summary>
    public static bool GetSubtitleSize() => Belbelia.PlayerPrefs.GetInt(SUBTITLES_SIZE_LARGE, 0) == 1;

    public static void SetSubtitleSize(bool large) => Belbelia.PlayerPrefs.SetInt(SUBTITLES_SIZE_LARGE, large ? 1 : 0);

    public static bool IsFirstLaunch() => Belbelia.PlayerPrefs.GetInt(IS_FIRST_LAUNCH, 1) == 1;

    public static bool IsFirstLaunchForPlayer() => Belbelia.PlayerPrefs.GetInt(IS_FIRST_LAUNCH_FOR_PLAYER, 1) == 1;

    /// <summary>
    /// IsFirstLaunch must be read before it is cleared below, so the intro flag is stored as false
    /// only on the first launch. Both launch flags are then cleared. Nothing is saved here.
    /// </summary>
    public static void GameLaunchedFirstTime()
    {
        if (IsFirstLaunch())
        {
            SetShouldPlayIntro(false);
        }
        
        Belbelia.PlayerPrefs.SetInt(IS_FIRST_LAUNCH, 0);
        Belbelia.PlayerPrefs.SetInt(IS_FIRST_LAUNCH_FOR_PLAYER, 0);
    }

    public static void SetScoreForRateUs(int lastPlayedScore)
    {
        Belbelia.PlayerPrefs.SetInt(RATE_US_SCORE, lastPlayedScore);
    }

    public static int GetScoreForRateUs()
    {
        // Returns 100 when no score is stored, including after ClearScoreForRateUs.
        return Belbelia.PlayerPrefs.GetInt(RATE_US_SCORE, 100);
    }

    internal static void ClearScoreForRateUs()
    {
        Belbelia.PlayerPrefs.DeleteKey(RATE_US_SCORE);
    }

    public static bool AndroidRateUsNotShown()
    {
        // Depends only on whether the key exists, so any stored value counts as shown.
        return !Belbelia.PlayerPrefs.HasKey(ANDROID_RATE_US_SHOWN);
    }

    public static void AndroidRateUsShown()
    {
        Belbelia.PlayerPrefs.SetInt(ANDROID_RATE_US_SHOWN, 1);
    }

    public static bool iCloudEnabled()
    {
        // Absent reads as enabled.
        return Belbelia.PlayerPrefs.GetInt(IS_ICLOUD_ENABLED, 1) == 1;
    }

    public static void setICloudEnabled(bool enabled)
    {
        Belbelia.PlayerPrefs.SetInt(IS_ICLOUD_ENABLED, enabled ? 1 : 0);
    }
}
