using UnityEngine;
using System.Collections;

public class JumpButton : BaseGameButton
{
	public Animator JumpAnimator;

	public override void OnClickBtn()
	{
        if (GameController.instance == null)
            return;

        if (GameController.instance.characterInputController != null && GameController.instance.gameUnitInfo.HitPoints > 0)
		{
			GameController.instance.characterInputController.Jump();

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
