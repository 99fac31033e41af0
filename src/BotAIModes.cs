/// <summary>
/// The three modes of a bot's AI: looking for, moving to, and attacking a target.
/// </summary>
public enum BotAIModes
{
	LookingForTarget,
	MovingToTarget,
	AttackingTarget
}
