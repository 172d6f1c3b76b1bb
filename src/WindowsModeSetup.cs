/*
 * Keeps one persistent instance that applies the saved windowed-mode preference on load, and
 * destroys later duplicates.
 */
using UnityEngine;

public class WindowsModeSetup : MonoBehaviour
{

    public static WindowsModeSetup instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            bool isWindowsMode = GetSavedWindowsMode();
            SetWindowsMode(isWindowsMode);
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private bool GetSavedWindowsMode()
    {
       return GamePrefManager.IsWindowsMode();
    }

     public void SetWindowsMode(bool isWindowsMode)
    {
        // Displays at 2.33 or wider, such as 2560x1080 at about 2.37, are set to 1920x1080;
        // narrower ones only set full-screen from the flag.
        if (Camera.main.aspect >= 2.33f)
        {
            Screen.SetResolution(1920, 1080, isWindowsMode);
        }
        else{
            Screen.fullScreen = isWindowsMode;
        }
    }
}
