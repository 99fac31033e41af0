/*
 * Turns callbacks into character actions and sounds: the attack and strike callbacks go to the
 * character motor, and the movement and weapon callbacks play named clips on the audio player.
 */
using UnityEngine;

public class WaitForAnimation : MonoBehaviour
{
    public CharacterMotor characterMotor;

    public AudioPlayer audioPlayer;

    private int stepIndex;

    private void Attack()
    {
        characterMotor.ContinueFireAfterAnimation();
    }

    private void StrikeFX()
    {
        characterMotor.StrikeFX();
    }

    public void Step()
    {
        // Footsteps alternate between two clips; from the start, stepIndex goes 1, 2, then 3 wraps
        // back to 1, so the clips play "step1", "step2", "step1".
        stepIndex++;
        if (stepIndex > 2)
        {
            stepIndex = 1;
        }
        audioPlayer.Play("step" + stepIndex);
    }

    public void LandAfterJump()
    {
        // Both step clips are played for the landing, independent of stepIndex.
        audioPlayer.Play("step1");
        audioPlayer.Play("step2");
    }

    private void Jump()
    {
        audioPlayer.Play("jump");
    }

    public void Pain()
    {
    }

    private void Sword()
    {
        audioPlayer.Play("sword");
    }

    private void Staff()
    {
        audioPlayer.Play("staff");
    }
}
