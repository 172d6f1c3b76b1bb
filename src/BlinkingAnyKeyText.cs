/*
 * Pulses a UI Text's alpha between 1 and 0.5 for as long as the object stays active, fading down
 * over one second of real time and then back up over another.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class BlinkingAnyKeyText : MonoBehaviour {
    [SerializeField]
    private Text text;

    private Color fullColor = new Color(1f, 1f, 1f, 1f);
    private Color transparentColor = new Color(1f, 1f, 1f, 0.5f);
	// Use this for initialization
	void Start () {
        StartCoroutine(Blinking());
    }

    /// <summary>
    /// Timing uses Time.realtimeSinceStartup, so the pulse keeps running while Time.timeScale is 0.
    /// The active check runs once per full down-and-up cycle.
    /// </summary>
    IEnumerator Blinking()
    {
        while (this.gameObject.activeInHierarchy)
        {
            float animtTime = 1f;
            float startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                // The blend factor goes from 0 toward 1, so 0.25 s in gives alpha 1 - 0.5 * 0.25 =
                // 0.875.
                text.color = Color.Lerp(fullColor, transparentColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                    yield return null;
            }
            // The last frame inside the loop stops short of a factor of 1, so the end color is set
            // exactly here.
            text.color = transparentColor;

            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < animtTime)
            {
                text.color = Color.Lerp(transparentColor, fullColor, (Time.realtimeSinceStartup - startTime) / animtTime);
                yield return null;
            }
            text.color = fullColor;
            yield return null;
        }
    }
}
