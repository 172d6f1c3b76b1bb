using System;
using System.Collections;
using System.Collections.Generic;
using VeldeFen.Debug;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace VeldeFen.GolfClubWasteland
{
    public class GameManager : MonoBehaviour
    {
        private const int LAST_PLAYABLE_LEVEL_INDEX = 33;

        private const int FIRST_LEVEL_RATE_US = 10;

        public static GameManager instance;

        private static int _CURRENT_LEVEL_INDEX;

        private bool firstTime = true;

        [SerializeField] private SceneSwitching.LevelsData levelsData;
        [SerializeField] private SceneSwitching.LevelsData levelsDataDemo;
        private AsyncOperationHandle<IList<UnityEngine.Object>> fontAssetsHandle;
        private AsyncOperationHandle<IList<UnityEngine.Object>> sharedAssetsHandle;

        private static AsyncOperationHandle<SceneInstance> sceneHandle;

        private static string lastLoadedSene = "";

        private static bool sharedAssetsAlreadyLoaded = false;
        public static bool endLoadSharedAssets = false;

        private const string GAMEPAD = "Gamepad";
        private UnityEngine.InputSystem.PlayerInput playerInput;

        public static List<SceneListItem> Levels { get; private set; }

        public static bool IsControllerInUse => GetIsControllerInUse();

        public static event Action<bool> OnInputDeviceChange;

        private static bool loadingInProgress;

        public static bool LoadingProgress => loadingInProgress;

        private static Dictionary<string, bool> alreadyloadedScenes;


        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                Levels = Utils.IsDemoBuild() ? levelsDataDemo.GetActiveScenes() : levelsData.GetActiveScenes();
                SceneManager.sceneLoaded += OnSceneLoaded;
                RegisterInputCallback();
                DontDestroyOnLoad(gameObject);
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }


        private void RegisterInputCallback()
        {
            UnityEngine.InputSystem.Users.InputUser.onChange += (InputUser user, InputUserChange change, InputDevice device) =>
            {
                if (loadingInProgress)
                    return;

                if (change == InputUserChange.ControlSchemeChanged && this != null && gameObject != null && gameObject.activeInHierarchy)
                {
                    StartCoroutine(ChangeInputScheme());
                }
            };
        }

        IEnumerator ChangeInputScheme()
        {
            while (!PreLoadScene.instance.IsSceneLoaded)
            {
                yield return null;
            }
            bool controllerIsUsed = IsControllerInUse;

            OnInputDeviceChange?.Invoke(controllerIsUsed);
            Cursor.visible = !controllerIsUsed;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                SceneManager.sceneLoaded -= OnSceneLoaded;
                if (sceneHandle.IsValid())
                {
                    Addressables.UnloadScene(sceneHandle, true);
                }
                instance = null;
            }
        }

        public static IEnumerator UnloadCurrentSceneAsync()
        {
            if (sceneHandle.IsValid())
            {
                yield return Addressables.UnloadSceneAsync(sceneHandle, true);
            }
            yield return null;
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Radio.RecordRadioTime(true);
            PlatformInputManager.SetCorrectControlSchemeForPlayer();
        }


        private bool CanLoadNext()
        {
            return _CURRENT_LEVEL_INDEX < Levels.Count;
        }

        public void LoadNext()
        {
            if (CanLoadNext())
            {
                Log.D("LoadNext " + _CURRENT_LEVEL_INDEX);
                LoadLevel(_CURRENT_LEVEL_INDEX + 1);
            }
        }

        public void ReloadLevel(bool isShort)
        {
            if (GamePrefManager.IsIronModeSelected())
            {
                return;
            }
            
            InGameGui.instance.ReloadLevelInteract(false);
            if (InGameGui.instance.IsEndScreenVisible)
                return;

            var sceneController = FindObjectOfType<SceneController>();
            if (sceneController != null)
            {
                sceneController.ResetLevelFromUI(isShort);
            }
            else
            {
                var endSceneController = FindObjectOfType<EndSceneController>();
                if (endSceneController != null)
                {
                    endSceneController.ResetLevel(isShort);
                }
            }
        }

        public void ReloadLevelInteract(bool isPressed)
        {
            if (GamePrefManager.IsIronModeSelected())
            {
                return;
            }
            
            InGameGui.instance.ReloadLevelInteract(isPressed);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                Log.D("OnResume");
                if (!firstTime)
                {
                    CloudSyncManager.instance.SyncLevelScore();
                }
                else
                {
                    firstTime = false;
                }
            }
            AnayliticManager.ReportGameLeave(pauseStatus, (int) Time.time);
        }

        void OnApplicationFocus(bool focus)
        {
        }

        void OnApplicationQuit()
        {
            GamePrefManager.SaveGame();
        }

        public int GetCurrentLevelIndex()
        {
            return _CURRENT_LEVEL_INDEX;
        }


        public void LoadLevel(int level, Action onLevelLoaded = null)
        {
            if (level < 0 || level >= Levels.Count)
            {
                UnityEngine.Debug.Log("This was the last level");
                return;
            }

            var levelName = Levels[level].FileName;
            _CURRENT_LEVEL_INDEX = level;
            GamePrefManager.SetLastPlayedLevel(level);
            StartCoroutine(LoadLevel(levelName, onLevelLoaded));
        }

        static IEnumerator LoadLevel(string levelName, Action onLevelLoaded = null)
        {

            if (alreadyloadedScenes == null)
            {
                alreadyloadedScenes = new Dictionary<string, bool>();
            }
            Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
            InGameGui.instance.ShowLoadingLevelLabel(true);
            loadingInProgress = true;
            sceneHandle = Addressables.LoadSceneAsync(levelName, LoadSceneMode.Single, false, 100);
            while (sceneHandle.Status == AsyncOperationStatus.None)
            {
                yield return null;
            }
            yield return sceneHandle.Result.ActivateAsync();
            lastLoadedSene = levelName;
            try
            {
                InGameGui.instance?.ShowLoadingLevelLabel(false);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("IngameGui.instance is null ");
                UnityEngine.Debug.LogException(e);
            }

            loadingInProgress = false;

            onLevelLoaded?.Invoke();
        }

        public void OpenMenuScene()
        {
            StartCoroutine(LoadLevel("Menu"));
        }

        internal bool IsAlreadyFinishedCurrentLevel()
        {
            return GamePrefManager.GetSceneScore(Levels[_CURRENT_LEVEL_INDEX].FileName)
                   != 0 || (InGameGui.instance && InGameGui.instance.wasResetLevel);
        }

        public bool IsLastPlayableLevel()
        {
            return _CURRENT_LEVEL_INDEX == LAST_PLAYABLE_LEVEL_INDEX;
        }

        public SceneListItem GetCurrentLevel()
        {
            return Levels[_CURRENT_LEVEL_INDEX];
        }

        public AthmosSoundType GetCurrentAtmosphere()
        {
            return Levels[_CURRENT_LEVEL_INDEX].AtmosSound;
        }

        public List<SceneListItem> GetSceneListItems()
        {
            return Levels;
        }

        public int GetLevelScore(string sceneName)
        {
            return GamePrefManager.GetSceneScore(sceneName);
        }

        public int GetBestLevelScore(string sceneName)
        {
            return GamePrefManager.GetBestSceneScore(sceneName);
        }

        public void LoadSceneSharedAssets()
        {
        }

        void ReleaseSharedAssets()
        {
            if(fontAssetsHandle.IsValid())
                Addressables.Release(fontAssetsHandle);
            if (sharedAssetsHandle.IsValid())
            {
                Addressables.Release(sharedAssetsHandle);
            }
        }

        public bool IsNewWikiUnlocked(int numberOfStrikers)
        {
            int countOfOpen      = 0;
            int countOfSatisfied = 0;
            
            int bestScore   = GetBestLevelScore(GetCurrentLevel().FileName);
            int wikiUnlock1 = GetCurrentLevel().WikiUnlock1;
            int wikiUnlock2 = GetCurrentLevel().WikiUnlock2;
            if (wikiUnlock1 > 0)
            {
                if (bestScore > 0 && bestScore <= wikiUnlock1)
                    ++countOfOpen;

                if (numberOfStrikers <= wikiUnlock1)
                    ++countOfSatisfied;
            }

            if (wikiUnlock2 > 0)
            {
                if (bestScore > 0 && bestScore <= wikiUnlock2)
                    ++countOfOpen;

                if (numberOfStrikers <= wikiUnlock2)
                    ++countOfSatisfied;
            }

            return countOfSatisfied > countOfOpen;
        }

        private static bool GetIsControllerInUse()
        {
            if (instance.playerInput == null)
            {
                instance.playerInput = FindObjectOfType<UnityEngine.InputSystem.PlayerInput>();
                if (instance.playerInput == null)
                    return false;
            }

            if (instance.playerInput.currentControlScheme == null)
                return false;

            return instance.playerInput.currentControlScheme.Contains(GAMEPAD);
        }

        public void TryToWriteScore(int score, bool skipAchievement)
        {
            GamePrefManager.SetSceneScore(Levels[_CURRENT_LEVEL_INDEX].FileName, score);
            GamePrefManager.SetBestSceneScore(Levels[_CURRENT_LEVEL_INDEX].FileName, score);
            CloudSyncManager.instance.SyncData();
            if (!skipAchievement && AchievementManager.instance != null)
            {
                AchievementManager.instance.TryTriggerInHoleAchievements();
            }

            if (GamePrefManager.GetSceneScore(Levels[FIRST_LEVEL_RATE_US].FileName) != 0)
            {
                GamePrefManager.SetScoreForRateUs(_CURRENT_LEVEL_INDEX == FIRST_LEVEL_RATE_US
                    ? 0
                    : score - Levels[_CURRENT_LEVEL_INDEX].Pair);
            }
        }

#if UNITY_EDITOR
        public static void PrepareUnityEditor()
#else
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void PrepareUnityEditor()
#endif
        {
            var currentSceneName = SceneManager.GetActiveScene().name;
            _CURRENT_LEVEL_INDEX = 0;
            while (_CURRENT_LEVEL_INDEX < Levels.Count && !currentSceneName.Equals(Levels[_CURRENT_LEVEL_INDEX].FileName))
            {
                _CURRENT_LEVEL_INDEX++;
            }

            if (_CURRENT_LEVEL_INDEX == Levels.Count)
            {
                var newLevel = new SceneListItem(true, 100, "New scene, not added to LevelsData!", currentSceneName);
                Levels.Add(newLevel);
                UnityEngine.Debug.LogWarning("Adding fake Level");
            }
		
            UnityEngine.Debug.Log($"Preparing Level with index {_CURRENT_LEVEL_INDEX}");
        }
    }
}
