/*
 * UI helpers that open store pages in the Steam overlay through the SteamPlatform held by
 * AchievementManager, and briefly switch off this object's HorizontalLayoutGroup whenever it is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using VeldeFen.Debug;

public class SocialUtil : MonoBehaviour
{
    HorizontalLayoutGroup horizontalLayoutGroup;

    public void OpenSteamPage()
    {
        (AchievementManager.instance.platform as SteamPlatform).OpenSteamPage();
        Log.D("[OpenSteamPage]");
    }


    public void OpenCubSteamPage()
    {
        (AchievementManager.instance.platform as SteamPlatform).OpenSteamPageForCub();
        Log.D("[OpenSteamPage - CUB]");
    }

    private void OnEnable()
    {
        if (horizontalLayoutGroup == null)
        {
            horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
        }

        if (horizontalLayoutGroup != null)
        {
            horizontalLayoutGroup.enabled = false;
        }

        // Invoke finds the method by its name string, so renaming LateForceUpdate needs this
        // string changed too; the 0.1 second delay runs on scaled time.
        Invoke("LateForceUpdate", 0.1f);
    }

    void LateForceUpdate()
    {
        if (horizontalLayoutGroup != null)
        {
            horizontalLayoutGroup.enabled = true;
        }
    }
}
