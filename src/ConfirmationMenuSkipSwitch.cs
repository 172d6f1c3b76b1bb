using System;

public class ConfirmationMenuSkipSwitch : FadePanel
{
    public void ShowConfirmationPanel(Action onConfirm, string message)
    {
        gameObject.SetActive(true);
        FadeInContent(null);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
