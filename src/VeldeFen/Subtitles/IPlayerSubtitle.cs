/*
 * Exposes playback time and state so subtitles can follow a player.
 */
namespace VeldeFen.Subtitles
{
	public interface IPlayerSubtitle
	{
		float PlayingTime { get; }
		bool IsPlaying { get; }
	}
}
