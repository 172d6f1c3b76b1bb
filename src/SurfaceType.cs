/// <summary>
/// Separates normal ground from sand; Normal is the zero default.
/// </summary>
internal enum SurfaceType
{
	Normal = 0,
	Sand = 1
}
