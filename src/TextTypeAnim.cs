/*
 * Reveals a localized string in typeText one character at a time, then fades it out. The lookup in
 * Start is synchronous, so the current language's table must already be loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/***
 * Used for a type writer animation
 */
public class TextTypeAnim : MonoBehaviour
{
    [SerializeField]
    Text typeText;
    [SerializeField] float animateTime = 2f; //Writer anim time
    [SerializeField] float fadeoutDelayTime = 1.5f;
    [SerializeField] float fadeoutTime = 1.5f;

    [SerializeField] string key;
    string myText;

    void Start()
    {
        myText = LocalizationManager.instance.GetLocalizedValue(key);
        typeText.text = ""; //reset
        StartCoroutine(animateText());
    }

    IEnumerator animateText()
    {
        int numberOfChars = myText.Length;
        // Spreads animateTime over all characters, so 2 seconds for 40 characters gives 0.05
        // seconds each. Spaces and line breaks are added without waiting, so the reveal finishes
        // sooner than animateTime when the text contains them.
        float delay = animateTime / numberOfChars;

        for (int i = 0; i < numberOfChars; ++i)
        {
            typeText.text += myText[i];
            if (myText[i] == ' ' || myText[i] == '\n') continue; //for spaces
            yield return new WaitForSeconds(delay);
        }

        yield return new WaitForSeconds(fadeoutDelayTime);

        // The last argument ignores time scale, so the fade also runs while the game is paused.
        typeText.CrossFadeAlpha(0f, fadeoutTime, true);
    }
}
