using System;
using UnityEngine;

// sits on the MON's animated model; the attack clip's animation event calls AttackEvent
public class FXAnimator : MonoBehaviour
{
	public event Action onPlayAnimation;

	public void AttackEvent()
	{
		// With no subscriber the event is null and calling it would throw.
		if (onPlayAnimation != null)
		{
			onPlayAnimation();
		}
	}
}
