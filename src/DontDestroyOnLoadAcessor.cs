/*
 * Keeps the first instance as a static singleton that survives scene loads and renames its
 * GameObject after the class.
 */
using UnityEngine;

public class DontDestroyOnLoadAcessor : MonoBehaviour
{
    private static DontDestroyOnLoadAcessor _instance;
    public static DontDestroyOnLoadAcessor Instance { get => _instance; }

    private void Awake()
    {
        if (_instance != null)
        {
            // Destroy(this) removes only this component from a later duplicate; its GameObject
            // stays.
            Destroy(this);
            return;
        }

        gameObject.name = GetType().ToString();
        _instance = this;
        DontDestroyOnLoad(this);
    }
}
