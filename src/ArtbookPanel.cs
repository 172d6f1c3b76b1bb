using System;
using UnityEngine;

public class ArtbookPanel : FadePanel
{
    public static event Action<bool> Visible;

    private Action closeAction;

    public void Preload(Action callback)
    {
        callback?.Invoke();
    }

    public void Show(Action closeAction)
    {
        this.closeAction = closeAction;
        gameObject.SetActive(true);
        Visible?.Invoke(true);
    }

    public void ShowInstant()
    {
        gameObject.SetActive(true);
        Visible?.Invoke(true);
    }

    public void Close(Action callback)
    {
        FadeOutContent(() =>
        {
            gameObject.SetActive(false);
            Visible?.Invoke(false);
            closeAction?.Invoke();
            callback?.Invoke();
        });
    }

    public void Select(Vector2 direction)
    {
    }
}
