/*
 * Records which animals have been fed as bits in a stored string, and triggers the achievement
 * once all three bits are set.
 */
namespace VeldeFen.GolfClubWasteland.Gameplay.AchievementImplementation
{
	public static class AnimalLover
	{
		public enum Animal
		{
			URSULA,
			SQUIRREL,
			COW
		}

		public static void Feed(Animal animal)
		{
			int.TryParse(GamePrefManager.GetAnimalLover(), out int animalLover);
			// Each animal sets its own bit: URSULA 1, SQUIRREL 2, COW 4. Feeding the same animal
			// twice changes nothing. If the stored text fails to parse, the count starts from 0.
			animalLover |= 1 << (int)animal;
			GamePrefManager.SetAnimalLover(animalLover.ToString());
			if (animalLover == 0b111)
				TriggerAchievement(AchievementManager.AchievementID.AnimalLover);
		}

		private static void TriggerAchievement(AchievementManager.AchievementID achievementID)
		{
			AchievementManager.instance.TryToTriggerAchievement(achievementID);
		}
	}
}
