public class BotController
{
	// test mode: bots' weapons deal damage online too and do not become the local player's weapon
	public static bool isTestBotsInGame;
}
