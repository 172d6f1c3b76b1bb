/// <summary>
/// Names the kinds of ambient sound as fixed integer values.
/// </summary>
public enum AthmosSoundType
{
	Dogs = 0,
	Crows = 1,
	CrowsNBirds = 2,
	Thunder = 3,
	Regular = 4,
	Loading = 5
}
