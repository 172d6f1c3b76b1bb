/*
 * Confirmation panel that shows a message and runs the given action only when confirm is pressed;
 * either button hides it.
 */
using System;
using UnityEngine.UI;

public class ConfirmationMenuSkipSwitch : FadePanel
{
    [UnityEngine.SerializeField] private Text messageText;
    [UnityEngine.SerializeField] private Button confirmButton;
    [UnityEngine.SerializeField] private Button cancelButton;

    public void ShowConfirmationPanel(Action onConfirm, string message)
    {
        messageText.text = message;
        // Clears earlier listeners so a reused panel runs only the latest action.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() =>
        {
            // Hides before running onConfirm, so the action can reopen the panel without being
            // undone.
            Close();
            onConfirm();
        });
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(Close);
        gameObject.SetActive(true);
        FadeInContent(null);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
