using System;
using UnityEngine;

public class SelectLevelScroll : MonoBehaviour
{
    public void SetUp(Action<int> callback)
    {
    }

    public void Refresh()
    {
    }

    public void SnapToElement(int index, Action callback = null, bool playSound = false)
    {
        callback?.Invoke();
    }

    public void SnapToElementInstant(int index)
    {
    }

    public int CalculateNearestToMiddle()
    {
        return 0;
    }

    public void unlockScroll()
    {
    }

    public void FadeIn()
    {
    }

    public void FadeOut(Action callback)
    {
        callback?.Invoke();
    }
}
