/*
 * Declares the read-only shape of a game event record, with its visibility and a running count.
 */
namespace GooglePlayGames.BasicApi.Events
{
	public enum EventVisibility
	{
		Hidden = 1,
		Revealed = 2
	}

	public interface IEvent
	{
		string Id { get; }
		string Name { get; }
		string Description { get; }
		string ImageUrl { get; }
		ulong CurrentCount { get; }
		EventVisibility Visibility { get; }
	}
}
