/*
 * Plays a video from StreamingAssets by URL and lets callers poll whether it has reached its end.
 */
using UnityEngine;
using UnityEngine.Video;

public class VideoPlayerUtility : MonoBehaviour
{
    [SerializeField]
    private VideoPlayer videoPlayer;

    private bool videoFinished;

    public void Play(string name, string ext)
    {
        videoFinished = false;
        // Removing the handler before adding it keeps repeated Play calls from stacking handlers.
        videoPlayer.loopPointReached -= OnVideoFinished;
        videoPlayer.loopPointReached += OnVideoFinished;
        videoPlayer.source = VideoSource.Url;
        // Play("intro", "mp4") plays intro.mp4 from the StreamingAssets folder.
        videoPlayer.url = System.IO.Path.Combine(Application.streamingAssetsPath, name + "." + ext);
        videoPlayer.Play();
    }

    private void OnVideoFinished(VideoPlayer source)
    {
        videoFinished = true;
    }

    public bool CheckVideoState()
    {
        return videoFinished;
    }
}
