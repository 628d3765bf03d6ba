using System.Collections.Generic;
using CyreVex;
using UnityEngine;

/// <summary>
/// Holds all global game settings.
/// </summary>
public static class GameSettings {

	/// <summary>
	/// These are defaults until a config arrives. The config callback overwrites MaxHearts,
	/// BonusHeartTime, TutorialRewarded, AdsLevel, ExtraSeconds and InvitedReward.
	/// </summary>
	public static int MaxHearts = 5;
	public static int MaxVIPHearts = 5;
	public static int BonusHeartTime = 300;
    
	public static int FinishTutorialLevel = 4; // An internal control used during the session to determine/force the player to finish or skip the tutorial
	public static int TutorialRewarded = 4; // Triggered one the tutorial is finished the first time.
	public static int AdsLevel = 10;
    
	public static int ExtraSeconds = 3;
	public static int LoginReward = 5;
	public static int InvitedReward = 1;
	
	/// <summary>
	/// This is null until the first config is applied, and Boot reads its Count right after loading
	/// config.
	/// </summary>
	public static List<LevelInfoParams> Levels;

	public const int MAX_ENDING_PHRASE = 60;
	public const int MAX_AI_TEXTS = 19;
	public const int MAX_CORRECT_TEXTS = 3;
	
	public static List<string> animationItems = new List<string>(){
		"book",
		"clock",
		"apple",
		"pizza",
		"light bulb",
		"door",
		"cellphone",
		"banana",
		"baseball bat",
		"mushroom",
		"hand",
		"first aid kit",
		"skull",
		"syringe",
		"wineBottle",
		"birthdayCake",
		"fire truck",
		"fire hydrant",
		"underwear",
		"goatee",
		"sock",
		"basketballshoes",
		"dumbbell",
		"megaphone",
		"basketball",
		"trumpet",
	    "piano",
	    "bottlecap",
	    "radio",
	    "guitar",
	    "broccoli",
	    "frying pan",
	    "onion",
	    "sandwich",
	    "Lion-cinematic",
	    "Camel",
	    "Unicorn",
		"feather"
	};

}
