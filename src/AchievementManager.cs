using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

using VeldeFen.GolfClubWasteland;
using VeldeFen.Debug;

public class AchievementManager : MonoBehaviour
{
    public enum AchievementID
    {
        FirstHole = 0,
        FirstHazard,
        FirstPar,
        Par5,
        Par10,
        Par15,
        Par20,
        Par25,
        Par29,
        CowsBack,
        SecretBasement,
		ButtonHitBarrels,
		BasketBall,
        BreaksSpines,
        LoveLetter,
        StandingAround,
        HittingTheBar,
        HitAllSigns,
        SquirrelBallHole,
        Slide,
        IronWill,
        HoleInOneX,
        PartyAnimal,
        ArtLover,
        Challenge,
        Story,
        AnimalLover,
        RyderCup,
        COUNT
    }

    private const int _HOLE_IN_ONE_CONST = 3;

    public SocialPlatformTarget platformTarget = SocialPlatformTarget.Steam;

    public static AchievementManager instance;
    List<AchievementID> completedAchievements;

    public SocialPlatforms achievementsPlatforms;

    public ISocialPlatform platform;

    private void Awake()
    {
        completedAchievements = new List<AchievementID>();

        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(this.gameObject);

            for (int i = 0; i < (int)AchievementID.COUNT; i++)
            {
                if (GamePrefManager.GetAchievementID(((AchievementID)i).ToString(), 0) == 1)
                {
                    completedAchievements.Add((AchievementID)i);
                }
            }

        }
        else if (instance != this)
            Destroy(gameObject);
    }

    private void Start()
    {
        // Loads addressables asset first
        StartCoroutine(Initiate());
    }

    public IEnumerator Initiate()
    {
        // Load social platforms 
        AsyncOperationHandle<SocialPlatforms> handle = Addressables.LoadAssetAsync<SocialPlatforms>("SocialPlatforms");
        handle.Completed += SetAchievementsPlatforms;

        yield return handle;
        // Instantiate platform by platform target
        platformTarget = SocialPlatformTarget.None;
#if UNITY_PS4
        platformTarget = SocialPlatformTarget.PS4;
#elif UNITY_XBOXONE
        platformTarget = SocialPlatformTarget.XBOX;
#else
        platformTarget = SocialPlatformTarget.Steam;
#endif
        if (platformTarget != SocialPlatformTarget.None)
        {
            var platform = achievementsPlatforms.GetPlatform(platformTarget);
            if (platform != null && platform.platformPrefab != null)
            {
                // Load platform instance
                AsyncOperationHandle<GameObject> platformCreated = Addressables.InstantiateAsync(platform.platformPrefab);
                platformCreated.Completed += SetPlatform;
                yield return platformCreated;
            }
        }

        yield return null;
    }

    public static bool IsReady()
    {
        if (instance == null)
            return false;

        if (instance.platform == null)
            return false;

        return true;
    }

    void SetAchievementsPlatforms(AsyncOperationHandle<SocialPlatforms> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            achievementsPlatforms = handle.Result;
        }
    }


    void SetPlatform(AsyncOperationHandle<GameObject> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            platform = handle.Result.GetComponent<ISocialPlatform>();
            platform.transform.SetParent(transform);
        }
        Log.D("[AchievementManager] Finish Load!");
    }

    public void TryTriggerInHoleAchievements()
    {
        TryToTriggerAchievement(AchievementID.FirstHole);

        int par = 0;
        int holeInOnde = 0;
        for (int i = 0; i < GameManager.instance.GetSceneListItems().Count; i++)
        {
            int score = GamePrefManager.GetSceneScore(GameManager.instance.GetSceneListItems()[i].FileName);
            if (score > 0 && score <= GameManager.instance.GetSceneListItems()[i].Pair)
                par++;
            if (score == 1)
                holeInOnde++;
        }

        if (holeInOnde >= _HOLE_IN_ONE_CONST)
            TryToTriggerAchievement(AchievementID.HoleInOneX);
        if (par > 0)
            TryToTriggerAchievement(AchievementID.FirstPar);
        else return;
        if (par >= 5)
            TryToTriggerAchievement(AchievementID.Par5);
        else return;
        if (par >= 10)
            TryToTriggerAchievement(AchievementID.Par10);
        else return;
        if (par >= 15)
            TryToTriggerAchievement(AchievementID.Par15);
        else return;
        if (par >= 20)
            TryToTriggerAchievement(AchievementID.Par20);
        else return;
        if (par >= 25)
            TryToTriggerAchievement(AchievementID.Par25);
        else return;
        if (par >= 29)
            TryToTriggerAchievement(AchievementID.Par29);
    }

    public void TryToTriggerAchievement(AchievementID achID)
    {
        Debug.Log("[ACHIEVEMENTS]: TRIGGERING ACHIEVEMENT ID " + achID.ToString());

        if (!completedAchievements.Contains(achID))
        {
            completedAchievements.Add(achID);
            GamePrefManager.SetAchievementID(achID.ToString(), 1);
            if (platform != null)
                platform.UnlockAchievement(achID);
        }
        else
        {
            Debug.Log("[ACHIEVEMENTS]: PLAYER ALREADY HAVE THIS ACHIEVEMENT ID " + achID.ToString());
        }
    }

    public bool IsTaskCompleted(AchievementID id)
    {
        return completedAchievements.Contains(id);
    }

    //Android
    #region Android
    string AndroidConvertToId(AchievementID achiID)
    {
        switch(achiID)
        {
            case AchievementID.FirstHole:
                return "CgkIpIKb6rwcEAIQAQ";
            case AchievementID.FirstHazard:
                return "CgkIpIKb6rwcEAIQAg";
            case AchievementID.FirstPar:
                return "CgkIpIKb6rwcEAIQAw";
            case AchievementID.Par5:
                return "CgkIpIKb6rwcEAIQBA";
            case AchievementID.Par10:
                return "CgkIpIKb6rwcEAIQBQ";
            case AchievementID.Par15:
                return "CgkIpIKb6rwcEAIQBg";
            case AchievementID.Par20:
                return "CgkIpIKb6rwcEAIQBw";
            case AchievementID.Par25:
                return "CgkIpIKb6rwcEAIQCA";
            case AchievementID.Par29:
                return "CgkIpIKb6rwcEAIQCQ";
            case AchievementID.BasketBall:
                return "CgkIpIKb6rwcEAIQDQ";
            case AchievementID.BreaksSpines:
                return "CgkIpIKb6rwcEAIQDg";
            case AchievementID.SecretBasement:
                return "CgkIpIKb6rwcEAIQCw";
            case AchievementID.ButtonHitBarrels:
                return "CgkIpIKb6rwcEAIQDA";
            case AchievementID.CowsBack:
                return "CgkIpIKb6rwcEAIQCg";
        }

        return "CgkIpIKb6rwcEAIQAQ";
    }
    #endregion

    //Console
    #region PS4
    public void OpenAchievements()
    {
        Log.D("OpenAchievements");
    }
    #endregion


    // Xbox One
    #region Xbox One
    public void ShowAchievements()
    {
        Log.D("SHOW ACHIEVEMENTS");
    }
    #endregion
}
