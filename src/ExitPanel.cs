/*
 * Panel that fades in when shown, quits the application on request, and hides instantly on close.
 */
using UnityEngine;

public class ExitPanel : FadePanel
{
    public void Show()
    {
        gameObject.SetActive(true);
        FadeInContent(null);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
