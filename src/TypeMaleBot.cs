/// <summary>
/// Kinds of bot: MaleMelee, MaleRange or Pet; MaleMelee is the default 0.
/// </summary>
public enum TypeMaleBot
{
	MaleMelee,
	MaleRange,
	Pet
}
