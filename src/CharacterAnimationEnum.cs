/// <summary>
/// Two character animation states; Stand, value 0, is the default.
/// </summary>
public enum CharacterAnimationEnum
{
	Stand,
	Walk
}
