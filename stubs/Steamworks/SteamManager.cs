// Stand-in for the SteamManager script that starts the Steam client: here Steam counts as running.
public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get; set; } = true;
}
