/*
 * A touch button that makes the player jump. This happens only when a player exists, has an input
 * controller and has more than zero hit points. It then sets the animator's "start" flag until the
 * end of the frame.
 */
using UnityEngine;
using System.Collections;

public class JumpButton : BaseGameButton
{
	public Animator JumpAnimator;

	public override void OnClickBtn()
	{
        if (GameController.player == null)
            return;

        if (GameController.player.characterInputController != null && GameController.player.gameUnitInfo.HitPoints > 0)
		{
			GameController.player.characterInputController.Jump();

            JumpAnimator.SetBool("start", true);
            StartCoroutine(WaiteOneFrame());
		}
	}

    private IEnumerator WaiteOneFrame()
    {
        yield return new WaitForEndOfFrame();

        JumpAnimator.SetBool("start", false);
    }
}
