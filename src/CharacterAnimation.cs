/*
 * Drives a networked character's Animator, materials and effects from calls made by movement and
 * combat code. Actions that every client must see (fire, jump, landing, line target) go to all
 * clients through a Photon RPC, or are called directly in offline mode. The weapon id is instead
 * sent buffered to other clients. Each frame, Update eases the Animator's RunDirection,
 * StrafeDirection and ActionId floats toward values stored by SetAction, toggles the shield
 * sphere, and keeps a line drawn to a chosen PhotonView. Death and Resurrect swap shaders and
 * spawn effects through coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterAnimation : Photon.MonoBehaviour {

	public static string[] aniStates = new string[] { "Base Layer.Stand", "Base Layer.Walk" };
	public static string aniDeathState = "Base Layer.dead";
	public static string aniDamageState = "Base Layer.GetDamage";

	public SkinnedMeshRenderer skinnedMeshRenderer;
	public Shader normalShader;
	public Shader deathShader;
	public GameObject deathFX;
	private GameObject deathFXGO;
	public GameObject RespawnFX;
	public Animator AnimatorController;
	public CharacterMotor characterMotor;
	public WaitForAnimation waitForAnimation;

	public GameObject FullBody;
	public GameObject WeaponBody;
	public GameObject CapBody;
	public GameObject Highlighter;
	public GameUnitInfo gameUnitInfo;
	public GameObject shieldSphere;

	/// <summary>
	/// False from JumpRPC until ResetJump or OnGroundRPC sets it back; while false, Update forces
	/// the Stand action and SetAction ignores Walk.
	/// </summary>
	private bool isGrounded = true;
	
	private Coroutine damageCoroutine = null;
	private int lineColorCounter = 0;
	private List<SkinnedMeshRenderer> bodySkinList;
	
	private Vector3 movementDirection = Vector3.zero;
	/// <summary>
	/// Holds the cast of the last CharacterAnimationEnum given to SetAction; Update eases the
	/// Animator's ActionId float toward it.
	/// </summary>
	private float actionId = 0;
	private bool visibleFullBody = false;
	private DrawLineUnit drawLineUnit = null;
	/// <summary>
	/// -1 means no line target; UpdateDrawLine then removes any drawn line.
	/// </summary>
	private int drawLineToPhotonViewId = -1;
	private PhotonView drawLinePhotonView = null;
	
	/// <summary>
	/// The setter acts only on the owning client, and only when the id changes and is either -1 or
	/// known to GameController. The value then reaches every client, this one included, through the
	/// RPC; nothing stores it locally before that.
	/// </summary>
	public int DrawLineToPhotonViewId
	{
		get { return drawLineToPhotonViewId; }
		set {
			if (value == drawLineToPhotonViewId)
				return;
			
			if (photonView.isMine)
			{
				if (GameController.instance.IsPresentPhotonViewId(value) || value == -1)
				{
					if (PhotonNetwork.offlineMode)
					{
						UpdateDrawLineToPhotonViewIdRPC(value);
					}
					else
					{
						photonView.RPC("UpdateDrawLineToPhotonViewIdRPC", PhotonTargets.All, value);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Negative ids clear the resolved view, which makes the next UpdateDrawLine destroy the line.
	/// </summary>
	[RPC]
	private void UpdateDrawLineToPhotonViewIdRPC(int photonViewId)
	{
		drawLineToPhotonViewId = photonViewId;
		if (photonViewId >= 0)
		{
			drawLinePhotonView = PhotonView.Find(photonViewId);
		}
		else
		{
			drawLinePhotonView = null;
		}
	}

	// Use this for initialization
	void Start () {
		// When no normal shader is assigned, the material's current shader is kept, or replaced by
		// Mobile/Diffuse when the Unity standard shader is off; SetVisibleFullBody and
		// ResurrectShader later restore this shader.
		if (normalShader == null)
		{
			normalShader = skinnedMeshRenderer.material.shader;
			
			if (!Settings.useUnityStandartShader)
			{
				skinnedMeshRenderer.useLightProbes = true;
				normalShader = Shader.Find("Mobile/Diffuse");
				skinnedMeshRenderer.material.shader = normalShader;
			}
		}
		
		if (characterMotor == null)
		{
			characterMotor = GetComponent<CharacterMotor>();
		}
		
		// Only the full body's renderer is listed, so RedDamage tints only that mesh.
		bodySkinList = new List<SkinnedMeshRenderer>();
		bodySkinList.Add(FullBody.GetComponent<SkinnedMeshRenderer>());
	}

	// Update is called once per frame
	void Update () {
		// While airborne this resets actionId to Stand's value and movementDirection to zero every
		// frame.
		if (!isGrounded)
		{
			SetAction (CharacterAnimationEnum.Stand, Vector3.zero);
		}
		
		// MoveTowards with a step of deltaTime*10 limits the change per frame: at 60 fps each
		// float moves at most about 0.167, so going from 0 to 1 takes about six frames.
		AnimatorController.SetFloat ("RunDirection", Mathf.MoveTowards(AnimatorController.GetFloat("RunDirection"), movementDirection.z, Time.deltaTime * 10));
		AnimatorController.SetFloat ("StrafeDirection", Mathf.MoveTowards(AnimatorController.GetFloat("StrafeDirection"), movementDirection.x, Time.deltaTime * 10));
		// While falling faster than 3 units per second (VerticalSpeed < -3), ActionId is eased
		// toward 0 instead of toward actionId.
		AnimatorController.SetFloat ("ActionId", Mathf.MoveTowards(AnimatorController.GetFloat("ActionId"), (characterMotor.VerticalSpeed < -3)?0:actionId, Time.deltaTime * 10));
		
		if (GameController.instance != null)
		{
			var isPlayerHasPet = IsPlayerHasAlivePet();
			
			// The shield is shown while the game is invulnerable and this character's pet is
			// alive, and hidden when either fails; SetActive is only called when the state must
			// change.
			if (GameController.instance.isInvul && isPlayerHasPet && !shieldSphere.activeSelf)
			{
				shieldSphere.SetActive(true);
			}
			else if (!GameController.instance.isInvul || !isPlayerHasPet)
			{
				if (shieldSphere.activeSelf)
				{
					shieldSphere.SetActive(false);
				}
			}

			UpdateDrawLine();
		}
	}
	
	/// <summary>
	/// For the owner, this checks GameController.playerPet. For a remote character, it takes the
	/// first enemy pet unit whose view owner matches this view's owner and tests HitPoints &gt; 0.
	/// It returns false when the list is null or nothing matches.
	/// </summary>
	private bool IsPlayerHasAlivePet()
	{
		if (photonView.isMine)
		{
			return GameController.playerPet != null && GameController.playerPet.gameUnitInfo.HitPoints > 0;
		}
		else
		{
			if (GameController.enemyPokemonGameUnits == null)
				return false;
			
			for(int i=0; i < GameController.enemyPokemonGameUnits.Count; i++)
			{
				if (GameController.enemyPokemonGameUnits[i].photonView.ownerId == photonView.ownerId)
				{
					return GameController.enemyPokemonGameUnits[i] != null && GameController.enemyPokemonGameUnits[i].gameUnitInfo.HitPoints > 0;
				}
			}
		}
		
		return false;
	}
	
	private void UpdateDrawLine()
	{
		if (drawLinePhotonView != null)
		{
			// The line is rebuilt when none exists or its end transform no longer matches the
			// target, and the old one is destroyed first. This keeps one line per character, named
			// after this view id.
			if (drawLineUnit == null || drawLineUnit.endPosition != drawLinePhotonView.transform)
			{
				if (drawLineUnit != null)
				{
					drawLineUnit.DestroyLine(true);
				}
				drawLineUnit = new DrawLineUnit("line_" + photonView.viewID, this.transform, drawLinePhotonView.transform, GameController.instance.lineMOBMaterial);
			}
		}
		else if (drawLineUnit != null)
		{
			drawLineUnit.DestroyLine(true);
			drawLineUnit = null;
		}
	}

	public void Fire()
	{
		if (PhotonNetwork.offlineMode)
		{
			FireRPC();
		}
		else
		{
			photonView.RPC ("FireRPC", PhotonTargets.All);
		}
	}

	[RPC]
	private void FireRPC()
	{
		AnimatorController.SetBool ("IsAttack", true);
		// UnFire clears IsAttack after two frames, so each fire sets the bool only briefly instead
		// of leaving it on.
		StartCoroutine (UnFire ());
	}

	IEnumerator UnFire()
	{
		yield return null;
		yield return null;
		AnimatorController.SetBool ("IsAttack", false);
	}

	/// <summary>
	/// Returns early when visibility is unchanged. Showing restores the normal shader. The owner's
	/// own character returns before the body, weapon and cap objects are toggled, so only remote
	/// copies hide them.
	/// </summary>
	public void SetVisibleFullBody(bool visible)
	{
		if (visibleFullBody == visible)
		{
			return;
		}
		visibleFullBody = visible;
		
		if (visible)
		{
			skinnedMeshRenderer.material.shader = normalShader;
		}
		
		gameUnitInfo.SetVisible(visible);
		
		if (photonView.isMine)
		{
			return;
		}
		
		FullBody.SetActive (visible);
		if (characterMotor.curWeaponPlayer != null)
		{
			characterMotor.curWeaponPlayer.gameObject.SetActive(visible);
		}
		CapBody.SetActive (visible);
	}

	/// <summary>
	/// Fades each listed renderer from gray to red over 0.15 s, then back to gray over another 0.15
	/// s. Time is clamped to 0.15, so the last frame of each half lands exactly on the end colour.
	/// </summary>
	IEnumerator RedDamage()
	{
		if (bodySkinList != null)
		{
			float colorLerp = 0.0f, damageTransitionTime = 0.15f, localDamageTransitionTime=0.0f;
			
			while (localDamageTransitionTime < damageTransitionTime)
			{
				localDamageTransitionTime += Time.deltaTime;
				if (localDamageTransitionTime > damageTransitionTime)
				{
					localDamageTransitionTime = damageTransitionTime;
				}
				colorLerp = localDamageTransitionTime / damageTransitionTime;
				
				for (int i1=0; i1 < bodySkinList.Count; i1++) {
					bodySkinList[i1].material.color = Color.Lerp(Color.gray, Color.red, colorLerp);
				}
				yield return null;
			}
			
			localDamageTransitionTime = 0.0f;
			while (localDamageTransitionTime < damageTransitionTime)
			{
				localDamageTransitionTime += Time.deltaTime;
				if (localDamageTransitionTime > damageTransitionTime)
				{
					localDamageTransitionTime = damageTransitionTime;
				}
				colorLerp = localDamageTransitionTime / damageTransitionTime;
				
				for (int i1=0; i1 < bodySkinList.Count; i1++) {
					bodySkinList[i1].material.color = Color.Lerp(Color.red, Color.gray, colorLerp);
				}
				yield return null;
			}
		}
	}
	
	public void GetDamage()
	{
		waitForAnimation.Pain();
		StartCoroutine (RedDamage ());
	}

	/// <summary>
	/// Ignored while airborne, or while the Animator already has IsJump or IsDeath set.
	/// </summary>
	public void Jump()
	{
		if (!isGrounded)
		{
			return;
		}
		
		if (!AnimatorController.GetBool ("IsJump") && !AnimatorController.GetBool ("IsDeath"))
		{
			if (PhotonNetwork.offlineMode)
			{
				JumpRPC();
			}
			else
			{
				photonView.RPC ("JumpRPC", PhotonTargets.All);
			}
		}
	}
	
	[RPC]
	private void JumpRPC()
	{
		AnimatorController.SetBool ("IsJump", true);
		isGrounded = false;
		StartCoroutine (ResetJump ());
	}

	/// <summary>
	/// After 0.2 s this clears IsJump and marks the character grounded, even if OnGround was never
	/// called.
	/// </summary>
	IEnumerator ResetJump()
	{
		yield return new WaitForSeconds (0.2f);
		AnimatorController.SetBool ("IsJump", false);
		
		isGrounded = true;
	}
	
	/// <summary>
	/// Does nothing when already grounded.
	/// </summary>
	public void OnGround()
	{
		if (isGrounded)
		{
			return;
		}
		
		if (PhotonNetwork.offlineMode)
		{
			OnGroundRPC();
		}
		else
		{
			photonView.RPC ("OnGroundRPC", PhotonTargets.All);
		}
	}
	
	[RPC]
	private void OnGroundRPC()
	{
		isGrounded = true;
		
		waitForAnimation.LandAfterJump();
	}

	public void SetAction(CharacterAnimationEnum animState, Vector3 direction)
	{
		// Walk requests are dropped while airborne; other actions still apply.
		if (!isGrounded && animState == CharacterAnimationEnum.Walk)
		{
			return;
		}
		// Converts the direction to local space, so z feeds RunDirection and x feeds
		// StrafeDirection. Example: a character facing world +X and moving along world +X gets
		// local (0,0,1), so RunDirection eases to 1.
		movementDirection = this.transform.InverseTransformDirection (direction);
		actionId = (int)animState;
	}

	public void ResurrectShader()
	{
		skinnedMeshRenderer.material.shader = normalShader;
		skinnedMeshRenderer.castShadows = true;
	}
	
	/// <summary>
	/// Guarded by IsDeath, so repeated calls do not restart the dissolve.
	/// </summary>
	public void Death()
	{
		if (!AnimatorController.GetBool ("IsDeath"))
		{
			AnimatorController.SetBool ("IsDeath", true);
			StartCoroutine (ChangeMaterialToDestruct ());
		}
	}
	
	/// <summary>
	/// Timeline: the death effect spawns after 0.5 s. After 1.53 s more, shadows go off and the
	/// death shader is applied. _Visible then falls from 1 to 0 over 0.97 s, because Lerp(0, 1,
	/// time/maxTime) clamps once time passes zero. The effect is destroyed 1.03 s later, about 4 s
	/// in all, and _MinHeight follows the current y each frame.
	/// </summary>
	IEnumerator ChangeMaterialToDestruct()
	{
		yield return new WaitForSeconds(0.5f);
		deathFXGO = Instantiate (deathFX, transform.position, transform.rotation) as GameObject;

		yield return new WaitForSeconds(1.53f);
		
		skinnedMeshRenderer.castShadows = false;
		skinnedMeshRenderer.material.shader = deathShader;
		skinnedMeshRenderer.material.SetFloat("_MinHeight", transform.position.y);
		skinnedMeshRenderer.material.SetFloat("_Height", 2);
		skinnedMeshRenderer.material.SetFloat("_Border", 0.4f);
		skinnedMeshRenderer.material.SetFloat("_Visible", 1);
		
		float time = 0.97f;
		float maxTime = time;
		float visible = 0;
		while (time > 0)
		{
			time -= Time.deltaTime;
			float funcVisible = time / maxTime;
			
			
			skinnedMeshRenderer.material.SetFloat("_Visible", Mathf.Lerp(visible, 1.0f, funcVisible));
			skinnedMeshRenderer.material.SetFloat("_MinHeight", transform.position.y);
			yield return null;
		}
		yield return new WaitForSeconds(1.03f);
		
		Destroy(deathFXGO);
	}
	
	public void SetWeaponId(int weaponId)
	{

		AnimatorController.SetFloat ("WeaponId", weaponId);
		
		// The Animator is always updated locally. The buffered RPC to others is sent only online
		// and for a network-instantiated view, so clients that join later replay it.
		if (photonView != null && photonView.instantiationId > 0 && !PhotonNetwork.offlineMode)
		{
			photonView.RPC("SetWeaponIdRPC", PhotonTargets.OthersBuffered, weaponId);
		}
		
	}
	
	[RPC]
	public void SetWeaponIdRPC(int weaponId)
	{
		AnimatorController.SetFloat ("WeaponId", weaponId);
	}

	public void Resurrect()
	{
		if (AnimatorController.GetBool ("IsDeath"))
		{
			AnimatorController.SetBool ("IsDeath", false);
			
			StartCoroutine (ShowResurrectFX ());
		}
	}
	
	IEnumerator ShowResurrectFX()
	{
		// On the owner, this waits each frame while the object is tagged MOB or until
		// characterMotor flags its resurrect point as updated; remote copies spawn the effect at
		// once. The flag is cleared after spawning.
		while (photonView.isMine && (gameObject.tag.Equals("MOB") || characterMotor.updatedResurrectPoint != true))
		{
			yield return null;
		}
		Instantiate (RespawnFX, characterMotor.resurrectPoint, transform.rotation);
		characterMotor.updatedResurrectPoint = false;
	}
}
