using System;
using UnityEngine;

public class StorySplashScreen : MonoBehaviour
{
    public static event Action<bool> SplashShown;

    public bool isEndDemo;

    public void SetUp(int level, bool showButton)
    {
    }

    public void SetPos(float pos)
    {
    }

    public void Select(Vector2 direction)
    {
    }

    public void Confirm()
    {
    }
}
