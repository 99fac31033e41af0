// Stand-in for the Brarevel FX asset: ManagerFX, created on first use; it shows nothing and keeps the last effect asked for.
using UnityEngine;

namespace BrarevelAssets
{
	public class ManagerFX
	{
		static ManagerFX mInstance;
		public EffectTypes lastEffect;
		public Vector3 lastPosition;
		public Vector3 lastRotation;
		public int playedCount;

		public static ManagerFX instance
		{
			get { return mInstance ?? (mInstance = new ManagerFX()); }
		}

		public void PlayEffect(EffectTypes type, Vector3 pos, Vector3 rot)
		{
			lastEffect = type;
			lastPosition = pos;
			lastRotation = rot;
			playedCount++;
		}
	}
}
