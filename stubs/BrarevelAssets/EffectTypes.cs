// Stand-in for the Brarevel FX asset: the effect kinds the game names.
namespace BrarevelAssets
{
	public enum EffectTypes
	{
		StoneBoom
	}
}
