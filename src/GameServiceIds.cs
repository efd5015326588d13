/// <summary>
/// Maps achievement and leaderboard enums to the fixed string identifiers used for the game
/// service. Each getter is a switch over its enum and returns an empty string for a value it does
/// not list.
/// </summary>
public static class GameServiceIds 
{
	public enum EAchievement 
	{
		FindBear,
		Get10Rosettes,
		Get1000Rosettes,
		RushHome,
		VeryBrave,
		LeafMeAlone,
		ANewLeaf,
		ChiefInspector,
		ThisIsBuggingMe,
		AFullNet,
		FirstPurchase,
		FullWardrobe,
		AGoodFriend,
		AGreatFriend,
		Thanks,
		AmateurCollector,
		ProfessionalCollector,
		DecisionsDecisions
	}

	public enum ELeaderboard
	{
		Chase,
		Bug,
		Rockpool,
		Spooky
	}

	/// <summary>
	/// Each listed achievement maps to a distinct "achievement_" string; an unlisted value, such as
	/// a cast integer, returns empty.
	/// </summary>
	public static string GetAchievementNameFromEnum(EAchievement achievement)
	{
		string achievementName = string.Empty;
		switch (achievement)
		{ 
		case EAchievement.FindBear: 				achievementName = "achievement_find_bear";	break;
		case EAchievement.Get10Rosettes: 			achievementName = "achievement_10_rosettes";break;
		case EAchievement.Get1000Rosettes: 			achievementName = "achievement_1000_rosettes"; break;
		case EAchievement.RushHome: 				achievementName = "achievement_rush_home";	break;
		case EAchievement.VeryBrave: 				achievementName = "achievement_very_brave";	break;
		case EAchievement.LeafMeAlone: 				achievementName = "achievement_leaf_me_alone";	break;
		case EAchievement.ANewLeaf: 				achievementName = "achievement_a_new_leaf";	break;
		case EAchievement.ChiefInspector: 			achievementName = "achievement_chief_inspector";	break;
		case EAchievement.ThisIsBuggingMe: 			achievementName = "achievement_this_is_bugging_me";	break;
		case EAchievement.AFullNet: 				achievementName = "achievement_a_full_net";	break;
		case EAchievement.FirstPurchase: 			achievementName = "achievement_first_purchase";	break;
		case EAchievement.FullWardrobe: 			achievementName = "achievement_full_wardrobe";	break;
		case EAchievement.AGoodFriend: 				achievementName = "achievement_a_good_friend";	break;
		case EAchievement.AGreatFriend: 			achievementName = "achievement_a_great_friend";	break;
		case EAchievement.Thanks: 					achievementName = "achievement_thanks";	break;
		case EAchievement.AmateurCollector: 		achievementName = "achievement_amateur_collector";	break;
		case EAchievement.ProfessionalCollector: 	achievementName = "achievement_professional_collector"; break;
		case EAchievement.DecisionsDecisions:		achievementName = "achievement_decisions_decisions"; break;
		} 
		return achievementName;
	}
	
	/// <summary>
	/// The case order differs from the enum order, but each value still maps to exactly one
	/// "leaderboard_" string, e.g. Chase to leaderboard_bear_chase.
	/// </summary>
	public static string GetLeaderboardNameFromEnum(ELeaderboard board)
	{
		string leaderboardName = string.Empty;
		switch (board)
		{
		case ELeaderboard.Bug:				leaderboardName = "leaderboard_bug_hunt"; break;
		case ELeaderboard.Chase:			leaderboardName = "leaderboard_bear_chase"; break;
		case ELeaderboard.Rockpool:			leaderboardName = "leaderboard_rockpool"; break;
		case ELeaderboard.Spooky:			leaderboardName = "leaderboard_spooky_forest"; break;
		} 
		return leaderboardName;
	}
}
