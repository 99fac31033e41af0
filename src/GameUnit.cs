/*
 * Wraps a scene object as a player or Pokemon unit, caching its components by type and linking a
 * Pokemon to its parent unit in both directions. Construction gives the object a network view id
 * when it has none. It also starts a coroutine that adds a health bar to the world HUD once the
 * HUD exists, choosing the sprite by whether the unit is the local player, the local pet or some
 * other unit. Highlighting moves the single highlighter owned by GameController, so it relies on
 * GameController.instance existing.
 */
using UnityEngine;
using System.Collections;


public class GameUnit
{
	public int level = 1;
	public GameObject gameObject;
	public GameUnitType gameUnitType;
	public PhotonView photonView;

	/// <summary>
	/// When a parent is given, the constructor links parent and child both ways.
	/// </summary>
	public GameUnit parentGameUnit;
	public GameUnit childGameUnit;

	public GameUnitInfo gameUnitInfo;
	public DamageReciver damageReciver;

	// For player
	public CharacterInputController characterInputController;
	public CharacterMotor characterMotor;
	public CharacterAnimation characterAnimation;
	public CharacterController characterController;
	public string offlineName;

	// for pokemon
	public BaseMOBAI baseMOBAI;
	public BaseMOBMotor baseMOBMotor;
	public BaseMOBAnimation baseMOBAnimation;
	public NavMeshAgent navMeshAgent;

	/// <summary>
	/// Keeps the highlight coroutine running; clearing it ends the loop on the next frame.
	/// </summary>
	private bool IsHighlightActive;




	public GameUnit(GameObject gameObject, GameUnitType gameUnitType, GameUnit parentGameUnit)
	{
		this.gameObject = gameObject;
		this.gameUnitType = gameUnitType;

		this.parentGameUnit = parentGameUnit;
		if (this.parentGameUnit != null)
		{
			this.parentGameUnit.childGameUnit = this;
		}

		if (gameUnitType == GameUnitType.Player)
		{
			this.characterInputController = this.gameObject.GetComponent<CharacterInputController>();
			this.characterMotor = this.gameObject.GetComponent<CharacterMotor>();
			this.characterAnimation = this.gameObject.GetComponent<CharacterAnimation>();
			this.characterController = this.gameObject.GetComponent<CharacterController>();
			this.gameUnitInfo = this.gameObject.GetComponent<GameUnitInfo>();
			// The view id is taken from the motor component, so a Player object must carry a
			// CharacterMotor.
			this.photonView = this.characterMotor.photonView;
		}
		else
		{
			this.baseMOBAI = this.gameObject.GetComponent<BaseMOBAI>();
			this.baseMOBMotor = this.gameObject.GetComponent<BaseMOBMotor>();
			this.baseMOBAnimation = this.gameObject.GetComponent<BaseMOBAnimation>();
			this.navMeshAgent = this.gameObject.GetComponent<NavMeshAgent>();
			this.gameUnitInfo = this.gameObject.GetComponent<GameUnitInfo>();
			this.gameUnitInfo.isPokemon = true;
			this.photonView = this.baseMOBMotor.photonView;
		}
		this.gameUnitInfo.gameUnit = this;
		this.damageReciver = this.gameObject.GetComponent<DamageReciver>();

		if (this.photonView.viewID == 0) // если мы создаем объкт который отсутствует в сцене (моб или игрок только созданный)
		{
			this.photonView.viewID = PhotonNetwork.AllocateViewID();	// то выделяет новое вью айди
		}

		// The coroutine runs on the GameUnitInfo component, so it stops if that object is
		// destroyed.
		this.gameUnitInfo.StartCoroutine(this.AddPlayerInfoAsync());

	}

	public void SetActiveHighlight(bool enable)
	{
		if (enable)
		{
			if (!this.IsHighlightActive)
			{
				this.IsHighlightActive = true;
				CapsuleCollider myCC = this.gameObject.GetComponent<CapsuleCollider>();
				float addHeight;
				// Gives how high the highlighter's top part sits above the unit: the capsule
				// height plus 3, so a capsule of 2 gives 5, or 3 when there is no capsule.
				if (myCC != null)
					addHeight = myCC.height + 3f;
				else
					addHeight = 3f;
				GameController.instance.StartCoroutine(this.HighlightObject(addHeight));
			}
		}
		else
		{
			this.IsHighlightActive = false;
		}
	}

	IEnumerator HighlightObject(float addHeight)
	{
		// Each frame it snaps the highlighter 0.1 above the unit. If a raycast reaching 10 units
		// down hits the camera's layers, it moves the highlighter onto that surface and places the
		// top part addHeight above the unit.
		while (this.IsHighlightActive && this.gameObject != null)
		{
			if (!GameController.instance.ObjHighlighter.gameObject.activeSelf)
			{
				GameController.instance.ObjHighlighter.gameObject.SetActive(true);

				GameController.instance.ObjHighlighter.topTransform.localPosition = new Vector3(0, 0, -addHeight);
			}

			GameController.instance.ObjHighlighter.transform.position = this.gameObject.transform.position + new Vector3(0, 0.1f, 0);

			Ray ray = new Ray(this.gameObject.transform.position + new Vector3(0, 0.1f, 0), Vector3.down);
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, 10, RPG_Camera.instance.LayerCast))
			{
				GameController.instance.ObjHighlighter.transform.position = hit.point + new Vector3(0, 0.1f, 0);

				GameController.instance.ObjHighlighter.topTransform.position = new Vector3(this.gameObject.transform.position.x,
																						   this.gameObject.transform.position.y + addHeight,
																						   this.gameObject.transform.position.z);
			}
			yield return null;
		}

		// The highlighter is hidden once highlighting is switched off or the unit's object is
		// destroyed.
		GameController.instance.ObjHighlighter.gameObject.SetActive(false);
	}

	IEnumerator AddPlayerInfoAsync()
	{
		while (WorldHUD.instance == null)
		{
			yield return null;
		}

		PlayerInfoHUD playerInfoHUD = WorldHUD.instance.AddPlayerInfo(this);

		// The local pet, the local player and every other unit each get their own health-bar
		// sprite.
		if (this == GameController.playerPet)
		{
			playerInfoHUD.healthBar.spriteName = "healthBar_2";
		}
		else if (this == GameController.player)
		{
			playerInfoHUD.healthBar.spriteName = "healthBar_1";
		}
		else
		{
			playerInfoHUD.healthBar.spriteName = "healthbarEnemi";
		}
	}
}
