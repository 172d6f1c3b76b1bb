using UnityEngine;

public class PlatformInputManager : MonoBehaviour
{
    public static PlatformInputManager instance;

    private void Awake()
    {
        instance = this;
    }

    public static void SetCorrectControlSchemeForPlayer()
    {
    }

    public void SetActiveDeviceUID(int deviceId)
    {
    }
}
