/*
 * Unlocks achievements through the Steamworks.NET wrapper by mapping each
 * AchievementManager.AchievementID to an achievement API name. The constructor builds the table,
 * Awake registers the stats and achievement callbacks when SteamManager reports it is initialized,
 * and Update asks Steam for the current stats until a request is accepted. UnlockAchievement sets
 * the achievement and then stores stats so the change is sent to Steam. Two methods open store
 * pages in the overlay's web browser.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;


public class SteamPlatform : ISocialPlatform
{
    /// <summary>
    /// Each value is spelled the same as its enum member; RyderCup and COUNT have no key.
    /// </summary>
    Dictionary<AchievementManager.AchievementID, string> AchievementDictionary;

    /// <summary>
    /// Throws KeyNotFoundException for an ID without an entry, such as RyderCup; the value must
    /// equal the achievement's API name as set up on Steam.
    /// </summary>
    public override string GetAchievementID(AchievementManager.AchievementID achievementID)
    {
        return AchievementDictionary[achievementID];
    }

    /// <summary>
    /// Stays false until RequestCurrentStats returns true, so Update asks again each frame; it is
    /// also set true when Steam isn't initialized, which ends the checks.
    /// </summary>
    private bool m_bRequestedStats = false;

    /// <summary>
    /// Kept in fields so the registered callbacks stay alive as long as this component does.
    /// </summary>
    protected Callback<UserAchievementStored_t> achievementStored;
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;

    /// <summary>
    /// Runs when Unity creates the component, before Awake, so the table is ready even when Awake
    /// returns early.
    /// </summary>
    public SteamPlatform()
    {
        Dictionary<AchievementManager.AchievementID, string> dictionary = new Dictionary<AchievementManager.AchievementID, string>();
        dictionary.Add(AchievementManager.AchievementID.FirstHazard, "FirstHazard");
        dictionary.Add(AchievementManager.AchievementID.FirstPar, "FirstPar");
        dictionary.Add(AchievementManager.AchievementID.Par5, "Par5");
        dictionary.Add(AchievementManager.AchievementID.Par10, "Par10");
        dictionary.Add(AchievementManager.AchievementID.Par15, "Par15");
        dictionary.Add(AchievementManager.AchievementID.Par20, "Par20");
        dictionary.Add(AchievementManager.AchievementID.Par25, "Par25");
        dictionary.Add(AchievementManager.AchievementID.Par29, "Par29");
        dictionary.Add(AchievementManager.AchievementID.HoleInOneX, "HoleInOneX");
        dictionary.Add(AchievementManager.AchievementID.AnimalLover, "AnimalLover");
        dictionary.Add(AchievementManager.AchievementID.FirstHole, "FirstHole");
        dictionary.Add(AchievementManager.AchievementID.LoveLetter, "LoveLetter");
        dictionary.Add(AchievementManager.AchievementID.CowsBack, "CowsBack");
        dictionary.Add(AchievementManager.AchievementID.BasketBall, "BasketBall");
        dictionary.Add(AchievementManager.AchievementID.SecretBasement, "SecretBasement");
        dictionary.Add(AchievementManager.AchievementID.ArtLover, "ArtLover");
        dictionary.Add(AchievementManager.AchievementID.SquirrelBallHole, "SquirrelBallHole");
        dictionary.Add(AchievementManager.AchievementID.Slide, "Slide");
        dictionary.Add(AchievementManager.AchievementID.BreaksSpines, "BreaksSpines");
        dictionary.Add(AchievementManager.AchievementID.HittingTheBar, "HittingTheBar");
        dictionary.Add(AchievementManager.AchievementID.HitAllSigns, "HitAllSigns");
        dictionary.Add(AchievementManager.AchievementID.PartyAnimal, "PartyAnimal");
        dictionary.Add(AchievementManager.AchievementID.ButtonHitBarrels, "ButtonHitBarrels");
        dictionary.Add(AchievementManager.AchievementID.StandingAround, "StandingAround");
        dictionary.Add(AchievementManager.AchievementID.Story, "Story");
        dictionary.Add(AchievementManager.AchievementID.Challenge, "Challenge");
        dictionary.Add(AchievementManager.AchievementID.IronWill, "IronWill");
        AchievementDictionary = dictionary;
    }

    /// <summary>
    /// Returning early skips the callback registration, so none of the three handlers runs for this
    /// instance.
    /// </summary>
    private void Awake()
    {
        if(SteamManager.Initialized == false)
        {
            UnityEngine.Debug.LogError("Steam Manager hasn't be initialized");
            return;
        }
        UnityEngine.Debug.Log("<color=green>Steam Platform Loaded!</color>");

        achievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(UserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(UserStatsStored);
    }

    public override List<AchievementManager.AchievementID> GetUnlockAchievements()
    {
        throw new System.NotImplementedException();
    }

    private void Update()
    {
        if (!m_bRequestedStats)
        {
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // A false return leaves the flag unset and the next frame tries again; the received
            // stats arrive through the UserStatsReceived callback.
            bool bSuccess = SteamUserStats.RequestCurrentStats();
            m_bRequestedStats = bSuccess;
        }
    }

    /// <summary>
    /// Worked example: Par5 maps to "Par5", which SetAchievement marks unlocked; StoreStats then
    /// uploads it, after which OnAchievementStored logs. The returned value is SetAchievement's
    /// result, not StoreStats's.
    /// </summary>
    public override bool UnlockAchievement(AchievementManager.AchievementID AchievementID)
    {
        if (SteamManager.Initialized == false)
        {
            UnityEngine.Debug.LogError("[ACHIEVEMENTS] Steam Manager hasn't be initialized");
            return false; 
        }
        UnityEngine.Debug.Log(string.Format("[ACHIEVEMENTS] CALL STEAM WRAPPER FOR ACHIEVEMNT: {0} : {1}", AchievementID, AchievementID.ToString()));

        bool retValue = SteamUserStats.SetAchievement(GetAchievementID(AchievementID));
        SteamUserStats.StoreStats();
        return retValue;
    }

    private void OnAchievementStored(UserAchievementStored_t callback)
    {
        UnityEngine.Debug.Log("Achievement Stored");
    }
    private void UserStatsReceived(UserStatsReceived_t callback)
    {
    }
    private void UserStatsStored(UserStatsStored_t callback)
    {
    }


    public void OpenSteamPage()
    {
        OpenSteamBrowser("https://store.steampowered.com/app/1556870/Golf_Club_Wasteland/");
    }

    public void OpenSteamPageForCub()
    {
        OpenSteamBrowser("https://store.steampowered.com/app/1941410/The_Cub/");
    }

    public void OpenSteamBrowser(string link)
    {
        SteamFriends.ActivateGameOverlayToWebPage(link);
    }
}
