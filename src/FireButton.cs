/*
 * A touch button that makes the player fire when a player exists. It sets the animator's "start"
 * flag and clears it again at the end of the frame.
 */
using UnityEngine;
using System.Collections;

public class FireButton : BaseGameButton
{
	public Animator FireAnimator;
    
	public override void  OnClickBtn()
	{
		if (GameController.player != null)
		{
			GameController.player.characterInputController.Fire();
            
            FireAnimator.SetBool("start", true);
            // The coroutine clears the flag after WaitForEndOfFrame, so it stays set for a single
            // frame.
            StartCoroutine(WaiteOneFrame());
		}
	}

    private IEnumerator WaiteOneFrame()
    {
        yield return new WaitForEndOfFrame();

        FireAnimator.SetBool("start", false);
    }

    protected override void Update()
    {
        base.Update();
    }
}
