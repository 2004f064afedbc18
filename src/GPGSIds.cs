/// <summary>
/// Constants passed to Google Play Games calls. Renaming one breaks its callers, and changing a
/// value changes which entry gets reported.
/// </summary>
public static class GPGSIds
{
  // Ids for achievement: Basically genius
  public const string achievement_basically_genius = "ACHIEVEMENT_BASICALLY_GENIUS_ID";

  // Ids for leaderboard: Best scores
  public const string leaderboard_best_scores = "LEADERBOARD_BEST_SCORES_ID";

  // Ids for achievement: Successful scientist
  public const string achievement_successful_scientist = "ACHIEVEMENT_SUCCESSFUL_SCIENTIST_ID";

  // Ids for achievement: Clever engineer
  public const string achievement_clever_engineer = "ACHIEVEMENT_CLEVER_ENGINEER_ID";

}
