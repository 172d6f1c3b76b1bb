/*
 * Holds an ISocialPlatform subclass with product, client and login-credential string fields, plus
 * a plain settings class of account, app, environment, user and locale strings. The unlock
 * override returns false and the ID override returns an empty string, so through this platform
 * AchievementManager still records an unlock in its own list and prefs but nothing else follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EpicInitializeConfig
{
    public string authLogin;
    public string authPassword;
    public string authType;
    public string epicAppId;
    public string epicEnv;
    public string epicUserName;
    public string epicUserId;
    public string epicLocale;
}

public class EpicGamesPlatform : ISocialPlatform
{
    /// <summary>
    /// Public, so Unity serializes it and shows it in the inspector; the other m_ strings are
    /// private without SerializeField and are not serialized.
    /// </summary>
    public string m_ProductVersion = "1.0";
    string m_ProductName = "Golf Club Wasteland";
    string m_ProductId = "YOUR_PRODUCT_ID";
    string m_ClientId = "YOUR_CLIENT_ID";
    string m_ClientSecret = "YOUR_CLIENT_SECRET";
    string m_SandboxId = "YOUR_SANDBOX_ID";
    string m_DeploymentId = "YOUR_DEPLOYMENT_ID";

    public string loginCredentialId;
    public string loginCredentialToken;

    private const float c_PlatformTickInterval = 0.1f;
    private float m_PlatformTickTimer = 0.0f;
    private bool hasInitialized = false;

    public override List<AchievementManager.AchievementID> GetUnlockAchievements()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Always reports failure; AchievementManager.TryToTriggerAchievement ignores this result, so
    /// the achievement stays marked complete locally.
    /// </summary>
    public override bool UnlockAchievement(AchievementManager.AchievementID achievementID)
    {
        return false;
    }

    public override string GetAchievementID(AchievementManager.AchievementID achievementID)
    {
        return "";
    }
}
