/*
 * Sends the game's analytics events to Unity Analytics through static helpers, so callers need no
 * instance or setup order. Level start and screen visits use the built-in AnalyticsEvent calls.
 * Every other method builds a Dictionary of named parameters and passes it with an event name to
 * Analytics.CustomEvent. Level end, restart, share and buy events put the level name into the
 * event name itself, so each level is reported as a separate event, while achievement and
 * whole-game events use one fixed name each.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnayliticManager
{
    public static void ReportLevelEnd(string levelName, int numberOfStrikes)
    {
        // The level name is appended with no separator, so levelName "3" gives the event
        // "level_end3" and each level becomes its own event name.
        string eventName = "level_end" + levelName;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The strike count is the only parameter, so events from different levels are told apart
        // by name alone.
        parameters.Add("number_of_strikes", numberOfStrikes);

        Analytics.CustomEvent(eventName, parameters);
    }

    public static void ReportLevelStart(string levelName)
    {
        AnalyticsEvent.LevelStart(levelName);
    }

    public static void ReportLevelReset(string levelName, int numberOfStrikes)
    {
        // Mirrors ReportLevelEnd, so "3" gives "level_restart3".
        string eventName = "level_restart" + levelName;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("number_of_strikes", numberOfStrikes);

        Analytics.CustomEvent(eventName, parameters);
    }

    public static void ReportScreenVisit(string screenName)
    {
        AnalyticsEvent.ScreenVisit(screenName);
    }

    public static void ReportSocialShare(string levelName)
    {
        // The level name goes both into the event name and into the "levelName" parameter.
        string eventName = "social_share" + levelName;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("levelName", levelName);

        Analytics.CustomEvent(eventName, parameters);
    }

    public static void ReportBuyFullGameClicked(string levelName)
    {
        // Unlike the other per-level events, this one keeps an underscore before the level name,
        // so "3" gives "buy_full_game_3".
        string eventName = "buy_full_game_" + levelName;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("levelName", levelName);

        Analytics.CustomEvent(eventName, parameters);
    }

    public static void ReportAchievementUnlocked(string achievementName)
    {
        // A fixed event name keeps all achievements under one event, separated only by the
        // "achievementName" parameter.
        string eventName = "achievement_unlocked";

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("achievementName", achievementName);

        Analytics.CustomEvent(eventName, parameters);
    }

    public static void ReportGameFinished(int time)
    {
        string eventName = "game_finished";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("time", time);

        Analytics.CustomEvent(eventName, parameters);
    }


    /// <summary>
    /// Reports the score and level count under one fixed "game_reset" event.
    /// </summary>
    public static void ReportGameProgresReset(int score, int numberOflevels)
    {
        string eventName = "game_reset";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("score", score);
        parameters.Add("numberLevels", numberOflevels);

        Analytics.CustomEvent(eventName, parameters);
    }

    public static void ReportGameStart(int score, string language, bool radio)
    {
        string eventName = "game_start";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("score", score);
        parameters.Add("language", language);
        parameters.Add("radio", radio);

        Analytics.CustomEvent(eventName, parameters);
    }

    /// <summary>
    /// Both values go into the parameters of one fixed "game_leave" event.
    /// </summary>
    public static void ReportGameLeave(bool leave, int time)
    {
        string eventName = "game_leave";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("time", time);
        parameters.Add("leave", leave);

        Analytics.CustomEvent(eventName, parameters);
    }
}
