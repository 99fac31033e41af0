/*
 * Character control modes that a CharacterMotor drives through Update, UpdateVertical, LateUpdate
 * and AddDeltaRotation; Activate makes a mode the motor's current one. The base and FPS modes do
 * nothing beyond that. The TPS mode moves the character controller relative to its facing and
 * applies vertical speed. It also turns finger drag into RPG_Camera control and aims by raycasting
 * through the on-screen aim sprite.
 */
using UnityEngine;

public class CharacterModeBase {
	public CharacterAnimation characterAnimation;
	public CharacterMotor characterMotor;
	/// <summary>
	/// Last ray cast from the camera through the aim sprite, set in the TPS LateUpdate.
	/// </summary>
	public Ray aimRay;
	
	public CharacterModeBase(CharacterMotor cMotor, CharacterAnimation cAnimation)
	{
		characterMotor = cMotor;
		characterAnimation = cAnimation;
	}
	
	public virtual void Update()
	{
	}
	
	public virtual void UpdateVertical()
	{
	}
	
	public virtual void Activate()
	{
		characterMotor.currectCharacterMode = this;
	}
	
	public virtual void AddDeltaRotation(Vector2 deltaRotation)
	{
	}
	
	public virtual void LateUpdate()
	{
	}
}

public class CharacterModeFPS : CharacterModeBase
{
	
	public CharacterModeFPS(CharacterMotor cMotor, CharacterAnimation cAnimation) : base(cMotor, cAnimation) {
	}
}

public class CharacterModeTPS : CharacterModeBase
{
	public CharacterModeTPS(CharacterMotor cMotor, CharacterAnimation cAnimation) : base(cMotor, cAnimation) {
		if (RPG_Camera.instance != null)
		{
			RPG_Camera.instance.isDragging = true;
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		// Moves only when the squared input exceeds 0.1 (length about 0.32) and the aim sprite is
		// not being dragged. Motion is the input in local space times Speed, factorMobility and
		// frame time, and its length becomes CurrentSpeed.
		if (characterMotor.HorizontalMove.sqrMagnitude > 0.1f && !BaseGameButton.isDrugToAimSprite)
		{
			Vector3 directionVector = new Vector3 (characterMotor.HorizontalMove.x, 0, characterMotor.HorizontalMove.y);
			
			Vector3 motion = characterMotor.transform.TransformDirection (directionVector) * characterMotor.Speed * characterMotor.factorMobility * Time.deltaTime;
			
			characterMotor.CharacterController.Move (motion);

			characterMotor.CurrentSpeed = motion.magnitude;
		}
		else
		{
			characterMotor.CurrentSpeed = 0;
		}
	}
	
	public override void UpdateVertical()
	{
		base.UpdateVertical();
		if (Mathf.Abs(characterMotor.VerticalSpeed) > 0.1f)
		{
			// Vertical speed is applied at three times its value, and speeds within ±0.1 are
			// skipped.
			characterMotor.CharacterController.Move (new Vector3(0, characterMotor.VerticalSpeed * Time.deltaTime * 3, 0));
		}
	}
	
	public override void LateUpdate()
	{
		if (UICamera.currentCamera == null)
		{
			return;
		}

		Vector3 aimScreenPosition = UICamera.currentCamera.WorldToScreenPoint(GameWindow.instance.aimSprite.transform.position);
				
		Ray ray = RPG_Camera.instance.cam.ScreenPointToRay(aimScreenPosition);
		aimRay = ray;
		// Picks the hit nearest the camera by squared distance, skipping the player, its pet and
		// projectiles. The character turns to the point only when moving or flagged as shooting,
		// and isShoot is then cleared. targetFromAim is set whenever any hit qualifies.
		RaycastHit[] hits = Physics.RaycastAll(ray);
		if (hits.Length == 0) {
			return;
		}
		RaycastHit hit = new RaycastHit();
		float distanceToHit = Mathf.Infinity;
		for (int i = 0; i < hits.Length; ++i)
		{
			if(hits[i].collider.gameObject == GameController.player.gameObject
			   || (GameController.playerPet != null && hits[i].collider.gameObject == GameController.playerPet.gameObject)
			   || hits[i].collider.gameObject.CompareTag("Projectile"))
			{
				continue;
			}
			
			float distance = (RPG_Camera.instance.transform.position - hits[i].point).sqrMagnitude;
			if (distance < distanceToHit) {
				distanceToHit = distance;
				hit = hits [i];
			}
		}
		
		if (distanceToHit < Mathf.Infinity)
		{
			if (!characterMotor.isStand || characterMotor.isShoot)
			{
				characterMotor.LookAt (hit.point);
				characterMotor.isShoot = false;
			}
			characterMotor.targetFromAim = hit.collider.gameObject;
		}
	}
		
	public override void AddDeltaRotation(Vector2 deltaRotation)
	{
		// The sign is -1 when inverted, and 0 while the aim sprite is dragged, which stops the
		// camera. With sensitivity 1 the scale is 0.5 + 0.5 = 1, giving a factor of -0.2.
		float inverseFingerControl = Settings.inverseFingerControl?-1:1;
		if (BaseGameButton.isDrugToAimSprite)
		{
			inverseFingerControl = 0;
		}
		RPG_Camera.instance.controlVector = deltaRotation * -0.2f * (0.5f + Settings.fingerControlSensitivity / 2) * inverseFingerControl;
	}

	/// <summary>
	/// Points RPG_Camera at the motor's TPS pivot in standard mode and shows the full body.
	/// </summary>
	public override void Activate()
	{
		base.Activate();
		
		RPG_Camera.instance.gameObject.SetActive(true);
		RPG_Camera.instance.StandartMode = true;
		RPG_Camera.instance.cameraPivot = characterMotor.TPSCameraPivot;
		characterAnimation.FullBody.SetActive (true);
	}
}
