/*
 * Maps each AchievementManager.AchievementID to a trophy number held as a string and unlocks
 * trophies by that number. The constructor fills the table, Start runs the initialization and
 * trophy-pack registration hooks in that order, and UnlockAchievement looks the ID up through
 * GetAchievementID, parses the string to an int and passes it to UnlockTrophy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PS4Platform : ISocialPlatform
{
	/// <summary>
	/// Built in the constructor rather than in Awake or Start, so it exists as soon as Unity
	/// creates the component.
	/// </summary>
	Dictionary<AchievementManager.AchievementID, string> AchievementDictionary;


	bool isInit = false;

	PlayerInput playerInput;
	InputActionMap gameplayActionMap;

	void Start()
	{
		Initialize();
		RegisterTrophyPack();
	}

	public override List<AchievementManager.AchievementID> GetUnlockAchievements()
	{
		return null;
	}

	/// <summary>
	/// Worked example: Par10 maps to "3", int.Parse gives 3, and UnlockTrophy(3) is called. Returns
	/// true on every path that reaches the end; a missing key throws from GetAchievementID first.
	/// </summary>
	public override bool UnlockAchievement(AchievementManager.AchievementID achievementID)
	{
		Debug.Log("Unlocking trophy: " + achievementID.ToString());
		int achiID = int.Parse(GetAchievementID(achievementID));
		UnlockTrophy(achiID);
		return true;
	}

	public void RegisterTrophyPack()
	{
	}

	public void UnlockTrophy(int trophyId)
	{
	}

	void Initialize()
	{
	}

	/// <summary>
	/// Throws KeyNotFoundException for an ID without an entry, such as COUNT. The logs print the
	/// enum's own number beside the trophy number because the two differ, e.g. FirstHole is 0 in
	/// the enum but "10" here.
	/// </summary>
	public override string GetAchievementID(AchievementManager.AchievementID achievementID)
	{

		Debug.Log("Achievement name => " +achievementID);
		var trophyId = AchievementDictionary[achievementID];
		
		Debug.Log("Achievement Normal ID => " + (int)achievementID);
		Debug.Log("Achievement Normal Specific PS4 ID => " + trophyId);

		return trophyId;
	}

    /// <summary>
    /// Trophy numbers don't follow enum order: RyderCup, last in the enum, takes "0" and
    /// FirstHazard takes "27". Dictionary.Add throws on a duplicate key, so each ID may appear only
    /// once.
    /// </summary>
    public PS4Platform()
    {
		Dictionary<AchievementManager.AchievementID, string> dictionary = new Dictionary<AchievementManager.AchievementID, string>();
        dictionary.Add(AchievementManager.AchievementID.RyderCup, "0");
        dictionary.Add(AchievementManager.AchievementID.FirstHazard, "27");
        dictionary.Add(AchievementManager.AchievementID.FirstPar, "1");
        dictionary.Add(AchievementManager.AchievementID.Par5, "2");
        dictionary.Add(AchievementManager.AchievementID.Par10, "3");
        dictionary.Add(AchievementManager.AchievementID.Par15, "4");
        dictionary.Add(AchievementManager.AchievementID.Par20, "5");
        dictionary.Add(AchievementManager.AchievementID.Par25, "6");
        dictionary.Add(AchievementManager.AchievementID.Par29, "7");
        dictionary.Add(AchievementManager.AchievementID.HoleInOneX, "8");
        dictionary.Add(AchievementManager.AchievementID.AnimalLover, "9");
        dictionary.Add(AchievementManager.AchievementID.FirstHole, "10");
        dictionary.Add(AchievementManager.AchievementID.LoveLetter, "11");
        dictionary.Add(AchievementManager.AchievementID.CowsBack, "12");
        dictionary.Add(AchievementManager.AchievementID.BasketBall, "13");
        dictionary.Add(AchievementManager.AchievementID.SecretBasement, "14");
        dictionary.Add(AchievementManager.AchievementID.ArtLover, "15");
        dictionary.Add(AchievementManager.AchievementID.SquirrelBallHole, "16");
        dictionary.Add(AchievementManager.AchievementID.Slide, "17");
        dictionary.Add(AchievementManager.AchievementID.BreaksSpines, "18");
        dictionary.Add(AchievementManager.AchievementID.HittingTheBar, "19");
        dictionary.Add(AchievementManager.AchievementID.HitAllSigns, "20");
        dictionary.Add(AchievementManager.AchievementID.PartyAnimal, "21");
        dictionary.Add(AchievementManager.AchievementID.ButtonHitBarrels, "22");
        dictionary.Add(AchievementManager.AchievementID.StandingAround, "23");
        dictionary.Add(AchievementManager.AchievementID.Story, "24");
        dictionary.Add(AchievementManager.AchievementID.Challenge, "25");
        dictionary.Add(AchievementManager.AchievementID.IronWill, "26");
        AchievementDictionary = dictionary;
	}
}
