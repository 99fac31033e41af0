/// <summary>
/// Kinds of MON; PetInfo.typePet stores one, with CloseDD as the default 0.
/// </summary>
public enum TypeMON
{
	CloseDD,
	RangeDD,
	Tank
}
