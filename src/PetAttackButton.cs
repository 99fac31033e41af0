/*
 * A touch button that sets GameWindow.isAttackMode and switches the player's motor to offensive
 * mode. It also pulses its animator flag for one frame.
 */
using UnityEngine;
using System.Collections;

public class PetAttackButton : BaseGameButton
{
	
	float timeOfClick; 
	public Animator PetAttackAnimator;
	
    public override void OnClickBtn()
    {
        // Clicks within one second of the last accepted click are ignored. timeOfClick starts at
        // 0, so the first click only counts once Time.time passes 1.
        if (Time.time - timeOfClick > 1f)
        {
            this.timeOfClick = Time.time;

            PetAttackAnimator.SetBool("start", true);
            StartCoroutine(WaiteOneFrame());

			Debug.Log("Pet Attack Mode");
			
			GameWindow.isAttackMode = true;
			if(GameController.player != null)
				GameController.player.characterMotor.SetMONOffensiveMode();
		}
    }

    private IEnumerator WaiteOneFrame()
    {
        yield return new WaitForEndOfFrame();

        PetAttackAnimator.SetBool("start", false);
    }

    protected override void Update()
    {
        base.Update();
    }
}
