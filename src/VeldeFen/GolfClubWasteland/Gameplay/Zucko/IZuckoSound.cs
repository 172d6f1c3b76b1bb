/*
 * Declares the sound calls a character controller can trigger for its actions.
 */
namespace VeldeFen.GolfClubWasteland.Gameplay.Zucko
{
	public interface IZuckoSound
	{
		void PlayScratching();
		void PlayLookAround();
		void PlayStretching();
		void PlayDancing();
		void PaySteps();
	}
}
