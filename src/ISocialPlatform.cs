/*
 * Abstract MonoBehaviour base that AchievementManager fetches from its instantiated platform
 * prefab and calls to unlock achievements.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ISocialPlatform : MonoBehaviour
{
    public abstract bool UnlockAchievement(AchievementManager.AchievementID achievementID);
    public abstract List<AchievementManager.AchievementID> GetUnlockAchievements();

    public abstract string GetAchievementID(AchievementManager.AchievementID achievementID);
}
