/// <summary>
/// Holds process-wide switches as static fields; never instantiated here.
/// </summary>
public class AppManager
{
	// bots may act (BotAI runs only while this is on)
	public static bool botsMayAct = true;
}
