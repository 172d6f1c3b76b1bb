using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VeldeFen.GolfClubWasteland
{
    /// <summary>
    /// The start of the game: waits for what the managers of the first scene load, preloads every
    /// language table, then opens the menu scene.
    /// </summary>
    public class PreLoadScene : MonoBehaviour
    {
        private const string MENU_SCENE = "Menu";

        public static PreLoadScene instance;

        public bool IsSceneLoaded { get; private set; }

        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private IEnumerator Start()
        {
            yield return new WaitUntil(() => LocalizationManager.instance != null && GameManager.endLoadSharedAssets);
            yield return LocalizationManager.PreloadLanguageAssets();
            GameManager.instance.OpenMenuScene();
            yield return new WaitUntil(() => SceneManager.GetActiveScene().name == MENU_SCENE);
            IsSceneLoaded = true;
        }
    }
}
