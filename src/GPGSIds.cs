/// <summary>
/// Holds achievement identifiers as compile-time string constants, so callers refer to each
/// achievement by a field name rather than by a literal.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Because these are const, their values are copied into calling code when it compiles, so
	/// changing one means rebuilding every user.
	/// </summary>
	public const string achievement_25th_par = "ACHIEVEMENT_ID_25TH_PAR";
	public const string achievement_5th_par = "ACHIEVEMENT_ID_5TH_PAR";
	public const string achievement_first_hole = "ACHIEVEMENT_ID_FIRST_HOLE";
	public const string achievement_1st_par = "ACHIEVEMENT_ID_1ST_PAR";
	public const string achievement_29th_par = "ACHIEVEMENT_ID_29TH_PAR";
	public const string achievement_20th_par = "ACHIEVEMENT_ID_20TH_PAR";
	public const string achievement_overrated_artist = "ACHIEVEMENT_ID_OVERRATED_ARTIST";
	public const string achievement_15th_par = "ACHIEVEMENT_ID_15TH_PAR";
	public const string achievement_only_art_remains = "ACHIEVEMENT_ID_ONLY_ART_REMAINS";
	public const string achievement_sisyphus = "ACHIEVEMENT_ID_SISYPHUS";
	public const string achievement_no_worries_it_happens = "ACHIEVEMENT_ID_NO_WORRIES_IT_HAPPENS";
	public const string achievement_hoop = "ACHIEVEMENT_ID_HOOP";
	public const string achievement_10th_par = "ACHIEVEMENT_ID_10TH_PAR";
	public const string achievement_moo = "ACHIEVEMENT_ID_MOO";
}
