/*
 * Keeps one canvas alive across scene loads: the first instance survives loads, and any later copy
 * destroys itself in Awake. ResetingGame resets the radio and sound, opens the menu scene and
 * destroys the kept canvas. After that the static reference compares equal to null, so a new
 * canvas can take its place.
 */
using UnityEngine;
using VeldeFen;
using VeldeFen.GolfClubWasteland;

public class DontDestroyCanvas : MonoBehaviour
{
    private static DontDestroyCanvas instance;

    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else {
            if (instance != this)
                Destroy (gameObject);
        }
    }

    public static void ResetingGame()
    {
        Radio.instance.ResetRadio();
        SoundManager.DestroySoundManager();
        GameManager.instance.OpenMenuScene();
        if(instance != null)
           Destroy(instance.gameObject);
       
    }
}
