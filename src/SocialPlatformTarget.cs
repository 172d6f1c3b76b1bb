/// <summary>
/// Lists the platforms a social integration can target, with None as the zero default.
/// </summary>
public enum SocialPlatformTarget
{
	None = 0,
	Steam = 1,
	EpicGames = 2,
	PS4 = 3,
	XBOX = 4
}
