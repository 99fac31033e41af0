/// <summary>
/// Movement states, named like BaseMOBAnimation's Idle, Run and Jump calls.
/// </summary>
public enum MotorState
{
	Idle,
	Run,
	Jump
}
