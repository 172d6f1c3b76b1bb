using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public static MainMenu instance;

    public static bool IS_START_UP = true;

    private void Awake()
    {
        instance = this;
    }

    public void Restart()
    {
    }

    public void FadeInMain()
    {
    }
}
