using System.Collections;
using UnityEngine;
using BrarevelAssets;

// drives a MON's animator through its parameters, as CharacterAnimation does the player's
public class BaseMOBAnimation : MonoBehaviour
{
	public Animator animator;

	// view id of the unit the MON attacks now (-1 none)
	public int lastAttackedUnitID = -1;

	public void Idle()
	{
		animator.SetBool("IsRun", false);
		animator.SetBool("IsJump", false);
	}

	public void Run()
	{
		animator.SetBool("IsRun", true);
		animator.SetBool("IsJump", false);
	}

	public void Jump()
	{
		animator.SetBool("IsJump", true);
	}

	public void Death()
	{
		animator.SetBool("IsDeath", true);
	}

	// attackType: 1-based index of the MON's weapon; the clip's event makes the FXAnimator shoot
	public void Attack(int attackType)
	{
		animator.SetInteger("AttackType", attackType);
		SetBoolForMoment("IsAttack");
	}

	public void GetDamage()
	{
		SetBoolForMoment("IsDamage");
	}

	public void ShowStrikeFX(Vector3 targetPosition, Vector3 weaponPosition)
	{
		ManagerFX.instance.PlayEffect(EffectTypes.StoneBoom, (targetPosition + Vector3.up + weaponPosition) * 0.5f, Vector3.zero);
	}

	private void SetBoolForMoment(string parameter)
	{
		animator.SetBool(parameter, true);
		StartCoroutine(ResetBool(parameter));
	}

	private IEnumerator ResetBool(string parameter)
	{
		yield return null;
		yield return null;
		animator.SetBool(parameter, false);
	}
}
