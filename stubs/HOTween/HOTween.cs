// Stand-in for HOTween (Holoville.HOTween): only Init, which the game calls; it keeps the settings it is given.
namespace Holoville.HOTween
{
	public static class HOTween
	{
		public static bool isPermanent;

		/// <summary>
		/// Only permanentInstance is kept; HOTween applies all three settings.
		/// </summary>
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
		{
			isPermanent = permanentInstance;
		}
	}
}
