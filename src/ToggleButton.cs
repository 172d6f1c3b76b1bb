/*
 * Two-state switch graphic. SetEnabled and SetDisabled slide the knob to +147.829 or -147.829 on x
 * and show the matching label. The locked flag makes both calls do nothing. SetUnavailable forces
 * the off state, grays the switch and then locks it. SetAvailable unlocks it and switches it on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
    private const float buttonPos = 147.829f;

    [SerializeField] private Image toggleImage;
    [SerializeField] private Text enableText;
    [SerializeField] private Text disabledText;
    private Coroutine animationCoroutine;
    private bool locked = false;

    public void SetEnabled()
    {
        if(locked)
            return;
        enableText.gameObject.SetActive(true);
        disabledText.gameObject.SetActive(false);
        Vector2 pos = toggleImage.rectTransform.anchoredPosition;
        pos.x = buttonPos;
        toggleImage.rectTransform.anchoredPosition = pos;
    }

    public void SetDisabled()
    {
        if(locked)
            return;
        enableText.gameObject.SetActive(false);
        disabledText.gameObject.SetActive(true);
        Vector2 pos = toggleImage.rectTransform.anchoredPosition;
        pos.x = -buttonPos;
        toggleImage.rectTransform.anchoredPosition = pos;
    }

    public void SetAvailable()
    {
        // Unlocking has to come first, or the SetEnabled call below would return early.
        locked = false;
        SetEnabled();
        GetComponent<Button>().interactable = true;
        GetComponentInChildren<Text>().color = Color.white;
        toggleImage.color = Color.white;
        disabledText.color = Color.white;
    }

    public void SetUnavailable()
    {
        // Runs before locked is set, since SetDisabled does nothing once locked.
        SetDisabled();
        GetComponent<Button>().interactable = false;
        GetComponentInChildren<Text>().color = Color.gray;
        toggleImage.color = Color.gray;
        disabledText.color = Color.gray;
        locked = true;
    }

}
