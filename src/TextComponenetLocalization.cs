/*
 * Fills this object's Text from the localization table for its key and resizes it for the current
 * language. Text reloads on enable, on SetKey and on every onLanguageChange. Start waits for the
 * LocalizationManager instance before subscribing, and OnDestroy unsubscribes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VeldeFen.Debug;

[RequireComponent(typeof(Text))]
public class TextComponenetLocalization : MonoBehaviour
{
    [SerializeField]
    string key;
    Text myText;
    int defaultTextSize = -1;

    private const float fontSizeMultiplier = 1.6f;
    private bool isMenuText;
    IEnumerator Start()
    {
        myText = GetComponent<Text>();

        // Requires a parent and a grandparent; text under a grandparent named MenuButtons or
        // ButtonHolder counts as menu text, whose bold style is toggled per language.
        if (gameObject.transform.parent.transform.parent.name == "MenuButtons" || gameObject.transform.parent.transform.parent.name == "ButtonHolder")
        {
            isMenuText = true;
        }


        yield return new WaitUntil(() => LocalizationManager.instance != null);
        LocalizationManager.instance.onLanguageChange += LoadText;
        LoadText();

        yield return null;
    }

    void OnEnable()
    {
        myText = GetComponent<Text>();
        LoadText();
    }

    void LoadText()
    {
        if (myText == null)
            return;

        // -1 marks the size as not yet captured, so the original font size is stored once and
        // later scaling never compounds; size 20 becomes (int)(20 * 1.6) = 32 in Chinese, Japanese
        // or Korean and returns to 20 otherwise.
        if (defaultTextSize == -1)
        {
            defaultTextSize = myText.fontSize;
            Log.D("Default size => " + defaultTextSize.ToString());
        }

        if (LocalizationManager.instance == null)
            return;

        // StartCoroutine below cannot run on an inactive object; OnEnable reloads the text once
        // the object becomes active.
        if (!gameObject.activeInHierarchy)
            return;

        if (LocalizationManager.instance?.currentLanguage == SystemLanguage.ChineseSimplified ||
            LocalizationManager.instance?.currentLanguage == SystemLanguage.ChineseTraditional ||
            LocalizationManager.instance?.currentLanguage == SystemLanguage.Japanese ||
            LocalizationManager.instance?.currentLanguage == SystemLanguage.Korean)
        {

            myText.fontSize = (int)(defaultTextSize * fontSizeMultiplier);
            if (myText.fontStyle == FontStyle.Bold && isMenuText)
            {
                myText.fontStyle = FontStyle.Normal;
            }
        }
        else
        {
            myText.fontSize = defaultTextSize;
            if (myText.fontStyle == FontStyle.Normal && isMenuText)
            {
                myText.fontStyle = FontStyle.Bold;
            }
        }
        

        // The text arrives only after the manager's preload has finished, because
        // GetLocalizedValueAsync waits for it.
        StartCoroutine(LocalizationManager.instance.GetLocalizedValueAsync(key, text =>
        {
            myText.text = text;
        }));
    }

    public void SetKey(string key)
    {
        this.key = key;
        this.LoadText();
    }

    void OnDestroy()
    {
        if (LocalizationManager.instance != null)
            LocalizationManager.instance.onLanguageChange -= LoadText;
    }


}
