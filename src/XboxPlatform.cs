/*
 * ISocialPlatform subclass whose overrides return an empty ID, a null list and false, so
 * AchievementManager's unlocks through it are kept only in its own list and prefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.XInput;

public class XboxPlatform : ISocialPlatform
{
    public override string GetAchievementID(AchievementManager.AchievementID achievementID)
    {
        return "";
    }

    public override List<AchievementManager.AchievementID> GetUnlockAchievements()
    {
        return null;
    }

    public override bool UnlockAchievement(AchievementManager.AchievementID achievementID)
    {
        return false;
    }
}
