// Stand-in for the Google Play Games types that the copied BasicApi interfaces name and the copy lacks; nothing uses their content.
namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails { }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public struct SavedGameMetadataUpdate { }
}

namespace GooglePlayGames.BasicApi.Video
{
    public class VideoCapabilities { }

    public class VideoCaptureState { }
}
