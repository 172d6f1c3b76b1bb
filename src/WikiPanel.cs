using System;
using UnityEngine;

public class WikiPanel : FadePanel
{
    public void ShowWIki(int level)
    {
        gameObject.SetActive(true);
    }

    public void Close(Action callback)
    {
        FadeOutContent(() =>
        {
            gameObject.SetActive(false);
            callback?.Invoke();
        });
    }

    public void Select(Vector2 direction)
    {
    }

    public void SelectCancel()
    {
    }
}
