/*
 * Plays the weapon attack animation directly when offline, otherwise by RPC on every client, this
 * one included.
 */
using UnityEngine;

public class WeaponAnimation : Photon.MonoBehaviour
{

    public Animator weaponAnimator;


	public void Attack()
	{
		if(PhotonNetwork.offlineMode)
            AttackRPC();
        else photonView.RPC("AttackRPC", PhotonTargets.All);
	}
	
	[RPC]
	private void AttackRPC()
	{
        weaponAnimator.CrossFade("Base Layer.Attack1", 0.1f);
	}
}
