/*
 * ScriptableObject asset listing an addressable prefab reference per SocialPlatformTarget;
 * AchievementManager loads it under the address "SocialPlatforms" and instantiates the prefab that
 * GetPlatform returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

[CreateAssetMenu(fileName = "SocialPlatforms", menuName = "Belbelia/Achievements/New Social Platforms")]
public class SocialPlatforms : ScriptableObject
{
    public List<Platform> platforms = new List<Platform>();

    /// <summary>
    /// Returns the first entry whose target matches, so later duplicates are ignored; logs an error
    /// and returns null when none matches.
    /// </summary>
    public Platform GetPlatform(SocialPlatformTarget targetPlatform)
    {
        foreach(Platform p in platforms)
        {
            if (p.targetPlatform == targetPlatform)
                return p;
        }
        Debug.LogError("Can't be able to find " + targetPlatform);
        return null;
    }
}

[System.Serializable]
public class Platform
{
    public SocialPlatformTarget targetPlatform;
    public AssetReference platformPrefab;
}
