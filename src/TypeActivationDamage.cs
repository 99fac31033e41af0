/// <summary>
/// An empty enum: its only possible value is the unnamed default 0.
/// </summary>
public enum TypeActivationDamage
{
}
