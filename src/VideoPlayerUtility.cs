using UnityEngine;

public class VideoPlayerUtility : MonoBehaviour
{
    public void Play(string name, string ext)
    {
    }

    public bool CheckVideoState()
    {
        return true;
    }
}
