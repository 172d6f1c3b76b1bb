/*
 * An enum of four squirrel states, in the gameplay namespace.
 */
namespace VeldeFen.GolfClubWasteland.Gameplay
{
	public enum Squirrel_State
	{
		Squeak,
		Tease_Goose,
		Stop_n_Squeek,
		Laugh
	}
}
