/// <summary>
/// Whether a hit affects a single target or all targets in a radius.
/// </summary>
public enum TypeCountTarget
{
	Single,
	AllInRadius
}
