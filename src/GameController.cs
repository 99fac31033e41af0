/*
 * Runs the match scene. A single scene-wide controller spawns the local player and, in offline
 * mode after the tutorial, bots at free resurrect points. It tracks other players and their
 * Pokemon in shared static lists, and on the master client it hands out chat colors. Other scripts
 * register and unregister remote units through the static Add and Remove methods, while lookups
 * such as IsPresentPhotonViewId and GetResurrectPoint read those same lists. A level loader
 * survives a scene switch, loads the stored level asynchronously and destroys itself once that
 * level arrives, and an indicator follows a unit until its timer runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PokemonData;

/// <summary>
/// Singleton object that contains references for necessary classes
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy; the static Add methods and GameUnit coroutines
	/// reach the scene through it, so they need the controller to exist first.
	/// </summary>
	public static GameController instance = null;

	/// <summary>
	/// Remote player units; OnDestroy sets this to null, which is why the Add methods recreate it
	/// and readers check for null.
	/// </summary>
	public static List<GameUnit> enemyGameUnits = new List<GameUnit>();


	public static List<GameUnit> enemyPokemonGameUnits = new List<GameUnit>();

	public bool flagEnabled;

	// Layermask only for environment
	public LayerMask LayerCastForMOBAI;
	public Material lineMOBMaterial;
	public GameObject highlightPrefab;
	public GameObject attackPrefabIndic;
	public int? killMeViewId = null;

	public static GameUnit player;
	public static GameUnit playerPet;

	/// <summary>
	/// Holds whether this client was master on the previous frame, so Update can catch the frame on
	/// which it becomes master.
	/// </summary>
	private bool IsMasterLastFrame;
	public Highlighter ObjHighlighter;


	public List<GameObject> botList;

	/// <summary>
	/// Time.time of the last bot spawn; because it starts at zero, the first bot can start once ten
	/// seconds of game time have passed.
	/// </summary>
	private float lastBotSpawnTime;
	private bool isSpawnBots;
	private LevelManager levelManager;

	public bool isGameOver;
	public bool isBattleStarted;
	public bool isInvul;
	public bool isCanCrit = true;
	public bool isCanParried = true;

	public float valueInvul = 1.00f;

	void Awake()
	{
		instance = this;

		// One shared highlighter is created up front and kept hidden; GameUnit.HighlightObject
		// shows and moves it.
		GameObject go = Instantiate(this.highlightPrefab) as GameObject;
		this.ObjHighlighter = go.GetComponent<Highlighter>();
		go.SetActive(false);

		this.botList = new List<GameObject>();


		// Bots are spawned only in offline play once the tutorial is finished, and this is decided
		// once for the controller's lifetime.
		isSpawnBots = PhotonNetwork.offlineMode && Settings.isGameTutorialDone();
	}

	void Start()
	{
		this.levelManager = FindObjectOfType<LevelManager>();
		// Spawns the local non-bot player; the coroutine itself waits for the level manager and,
		// on non-master clients, for other players.
		this.StartCoroutine(this.CreatePlayer(false));

		this.IsMasterLastFrame = PhotonNetwork.isMasterClient;

		// show game hud
		WindowManager.instance.ShowWindow(typeof(GameWindow), true);
		Resources.UnloadUnusedAssets();
	}

	void Update()
	{
		if (PhotonNetwork.isMasterClient)
		{
			// On the frame this client becomes master, it re-applies its own chat color once.
			if (!this.IsMasterLastFrame)
			{
				instance.StartCoroutine(this.ShareMasterColor());
				this.IsMasterLastFrame = PhotonNetwork.isMasterClient;
			}

			this.UpdateBotSpawn();
		}
		else
		{
			this.IsMasterLastFrame = false;
		}
	}

	private void UpdateBotSpawn()
	{
		if (!this.isSpawnBots || isGameOver)
		{
			// After game over, one bot is destroyed per frame, so a list of three bots empties
			// over three frames.
			if (isGameOver && botList.Count > 0)
			{
				if (PhotonNetwork.offlineMode)
				{
					Destroy(botList[0]);
				}
				else
				{
					PhotonNetwork.Destroy(botList[0]);
				}
				botList.RemoveAt(0);
			}

			return;
		}

		// While fewer than three remote units are registered, a new bot is started at most once
		// every ten seconds.
		if (enemyGameUnits == null || enemyGameUnits.Count < 3)
		{
			if (this.lastBotSpawnTime + 10 < Time.time)
			{
				this.lastBotSpawnTime = Time.time;
				this.StartCoroutine(this.CreatePlayer(true));
			}
		}
	}

	void OnDestroy()
	{
		instance = null;
		enemyGameUnits = null;
		enemyPokemonGameUnits = null;
		player = null;
		playerPet = null;
	}

	public void SetIndicatorAttack()
	{
		GameObject go = Instantiate(this.attackPrefabIndic) as GameObject;
		// Places the indicator above the pet at its configured height but never lower than 3, so a
		// height of 1.5 gives 3 and a height of 5 gives 5; parenting keeps it moving with the pet.
		go.transform.position = playerPet.gameObject.transform.position + Vector3.up * Mathf.Max(PetManager.instance.petInfoCurrentPet.height, 3);
		go.transform.parent = playerPet.gameObject.transform;
	}

	/// <summary>
	/// Returns true if the view id belongs to the local player, the local pet, or any tracked
	/// remote player or Pokemon, scanning both lists in turn.
	/// </summary>
	public bool IsPresentPhotonViewId(int viewId)
	{
		// если это объект локального пользователя
		if (player != null && player.photonView.viewID == viewId)
		{
			return true;
		}

		// если это TargetType.Player
		if (playerPet != null && playerPet.photonView.viewID == viewId)
		{
			return true;
		}

		// если это TargetType.EnemyPlayer
		if (enemyGameUnits != null)
		{
			for (int i = 0; i < enemyGameUnits.Count; i++)
			{
				if (enemyGameUnits[i].photonView.viewID == viewId)
				{
					return true;
				}
			}
		}

		// если это TargetType.EnemyPokemon
		if (enemyPokemonGameUnits != null)
		{
			for (int i = 0; i < enemyPokemonGameUnits.Count; i++)
			{
				if (enemyPokemonGameUnits[i].photonView.viewID == viewId)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Starts from a random resurrect point and walks forward, wrapping to zero, until it finds one
	/// with neither the local player nor a remote player inside a box of ±1 on x and z and ±2 on y.
	/// A free point is dropped onto whatever a downward raycast hits below it.
	/// </summary>
	public Vector3 GetResurrectPoint()
	{
		if (this.levelManager != null)
		{
			bool isBusyPos = false;

			int index = this.levelManager.ResurrectPoints.Length;
			// Before the tutorial is done, only the first point is considered.
			if (!Settings.isGameTutorialDone()) index = 1;

			int firstIndex = UnityEngine.Random.Range(0, index);
			for (int i = 0; i < index; i++)
			{
				isBusyPos = false;

				Vector3 respPos = this.levelManager.ResurrectPoints[firstIndex].transform.position;

				if (player != null)
				{
					if (Mathf.Abs(player.gameObject.transform.position.x - respPos.x) <= 1f)
					{
						if (Mathf.Abs(player.gameObject.transform.position.y - respPos.y) <= 2f)
						{
							if (Mathf.Abs(player.gameObject.transform.position.z - respPos.z) <= 1f)
							{
								isBusyPos = true;
							}
						}
					}
				}

				if (enemyGameUnits != null && !isBusyPos)
				{
					foreach (GameUnit g in enemyGameUnits)
					{
						if (Mathf.Abs(g.gameObject.transform.position.x - respPos.x) <= 1f)
						{
							if (Mathf.Abs(g.gameObject.transform.position.y - respPos.y) <= 2f)
							{
								if (Mathf.Abs(g.gameObject.transform.position.z - respPos.z) <= 1f)
								{
									isBusyPos = true;
									break;
								}
							}
						}
					}
				}

				if (!isBusyPos)
				{
					RaycastHit RH;
					if (Physics.Raycast(new Ray(levelManager.ResurrectPoints[firstIndex].transform.position, Vector3.down), out RH))
					{
						return RH.point;
					}
					else
					{
						return levelManager.ResurrectPoints[firstIndex].transform.position;
					}
				}

				// With 4 points and a random start of 2, the points are checked in the order 2, 3,
				// 0, 1.
				firstIndex++;
				if (firstIndex >= index) firstIndex = 0;
			}

			// If every point is occupied, firstIndex has wrapped back to its random start, and
			// that point's raw position is returned without the ground raycast.
			return levelManager.ResurrectPoints[firstIndex].transform.position;
		}

		Debug.Log("Point not found");
		// Without a level manager, the spawn falls back to the world origin.
		return Vector3.zero;
	}

	IEnumerator CreatePlayer(bool isBot)
	{
		// если бот, то задержка создания в случайном отрезке времени
		if (isBot)
		{
			yield return new WaitForSeconds(UnityEngine.Random.value + 1f);
		}

		// Waits for the level manager; a non-master client also waits until at least one other
		// player is registered.
		while (this.levelManager == null || (!PhotonNetwork.isMasterClient && (enemyGameUnits == null || enemyGameUnits.Count == 0)))
		{
			yield return null;
		}

		// пауза для отзывчивости при подключении и создания точек спавна
		if (!PhotonNetwork.isMasterClient)
		{
			yield return new WaitForSeconds(0.5f + UnityEngine.Random.value);
		}

		Vector3 respPos = GetResurrectPoint();
		GameObject go;

		// воссоздание мирового объекта, бот ли это или нет
		if (!PhotonNetwork.offlineMode)
			go = PhotonNetwork.Instantiate("Player/Male", respPos, Quaternion.identity, 0);
		else
		{
			go = Resources.Load("Player/Male") as GameObject;

			go = Instantiate(go, respPos, Quaternion.identity) as GameObject;

		}

		// удалить скрипт управления человеком или роутом
		if (!isBot)
			Destroy(go.GetComponent<BotAI>());
		else
		{
			go.GetComponent<CharacterMotor>().isBot = true;
			this.botList.Add(go);
		}

		PhotonNetwork.sendRate = Settings.rateSend;

		if (go != null)
		{
			// выношу сюда чтобы гарантировать передачу имени ровно после создания (баг из за лагов)
			if (!isBot)
				go.name = "OurPlayer";

			//Если создана была игра
			if (PhotonNetwork.isMasterClient)
			{
				// Waits one frame before requesting a chat color for the new object's view id.
				yield return null;
				instance.StartCoroutine("SetPlayerColor", go.GetPhotonView().viewID);
			}
		}
	}

	/// <summary>
	/// Registers a remote player's object; on the master client it also starts SetPlayerColor by
	/// name to give the player a free chat color.
	/// </summary>
	public static void AddOtherPlayer(GameObject gameObject)
	{
		if (enemyGameUnits == null)
		{
			enemyGameUnits = new List<GameUnit>();
		}
		enemyGameUnits.Add(new GameUnit(gameObject, GameUnitType.Player, null));

		if (PhotonNetwork.isMasterClient)
		{
			instance.StartCoroutine("SetPlayerColor", gameObject.GetPhotonView().viewID);
		}
	}

	/// <summary>
	/// Removes only the first entry whose object matches, and on the master client frees its chat
	/// color; an object that is not in the list is ignored.
	/// </summary>
	public static void RemoveOtherPlayer(GameObject gameObject)
	{
		if (enemyGameUnits == null) return;

		for (int i = 0; i < enemyGameUnits.Count; i++)
		{
			if (enemyGameUnits[i].gameObject == gameObject)
			{
				enemyGameUnits.RemoveAt(i);

				if (PhotonNetwork.isMasterClient)
					ChatController.instance.RemovePlayerColor(gameObject.GetPhotonView().viewID);
				break;
			}
		}
	}

	/// <summary>
	/// Registers a remote Pokemon; the GameUnit constructor links it as the child of the given
	/// parent unit.
	/// </summary>
	public static void AddOtherPokemon(GameObject gameObject, GameUnit parentGameUnit)
	{
		if (enemyPokemonGameUnits == null)
		{
			enemyPokemonGameUnits = new List<GameUnit>();
		}
		enemyPokemonGameUnits.Add(new GameUnit(gameObject, GameUnitType.Pokemon, parentGameUnit));
	}

	public static void RemoveOtherPokemon(GameObject gameObject)
	{
		if (enemyPokemonGameUnits == null) return;

		for (int i = 0; i < enemyPokemonGameUnits.Count; i++)
		{
			if (enemyPokemonGameUnits[i].gameObject == gameObject)
			{
				enemyPokemonGameUnits.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Returns null when the list is missing or the index is past the end, so with 2 enemies a num
	/// of 2 gives null.
	/// </summary>
	public static GameUnitInfo GetEnemyByNum(int num)
	{
		if (enemyGameUnits == null) return null;
		if (num > enemyGameUnits.Count - 1) return null;
		return enemyGameUnits[num].gameUnitInfo;
	}

	public static GameUnitInfo GetEnemyPetByNum(int num)
	{
		if (enemyPokemonGameUnits == null) return null;
		if (num > enemyPokemonGameUnits.Count - 1) return null;
		return enemyPokemonGameUnits[num].gameUnitInfo;
	}

	/// <summary>
	/// Waits until the chat controller exists and has a free color, then assigns a free color to
	/// the view id; GetFreeColor is called again for the assignment itself.
	/// </summary>
	IEnumerator SetPlayerColor(int viewid)
	{
		while (ChatController.instance == null)
		{
			yield return null;
		}

		while (ChatController.instance.GetFreeColor() == string.Empty)
		{
			yield return null;
		}

		if (ChatController.instance != null)
			ChatController.instance.SetPlayerColor(viewid, ChatController.instance.GetFreeColor());
	}

	/// <summary>
	/// Re-applies the color already recorded for the local player's view id through SetPlayerColor.
	/// </summary>
	IEnumerator ShareMasterColor()
	{
		while (ChatController.instance == null)
		{
			yield return null;
		}

		string mstrColor = ChatController.instance.playerChatColors[player.photonView.viewID];
		ChatController.instance.SetPlayerColor(player.photonView.viewID, mstrColor);
	}
}


public partial class LevelLoader : MonoBehaviour
{
	/// <summary>
	/// Index of the target scene; it stays -1 until LoadLevel sets it.
	/// </summary>
	static int loadedLevel = -1;
	public static int LoadedLevel
	{
		get
		{
			return LevelLoader.loadedLevel;
		}
	}

	public static bool isReconnectingToPhoton;
	public static string photonRoomToReconnect;

	/// <summary>
	/// DontDestroyOnLoad keeps this object alive through the load, so it can report progress each
	/// frame and react in OnLevelWasLoaded.
	/// </summary>
	IEnumerator Start()
	{
		DontDestroyOnLoad(this.gameObject);

		AsyncOperation ao = Application.LoadLevelAsync(LevelLoader.loadedLevel);
		while (!ao.isDone)
		{
			this.UpdateUI(ao.progress);

			yield return null;
		}
	}

	void OnLevelWasLoaded(int level)
	{
		// Only the arrival of the stored level ends loading; any other scene that loads is
		// ignored.
		if (level == LevelLoader.loadedLevel)
		{
			isLoading = false;
			Destroy(this.gameObject);

			if (isReconnectingToPhoton)
			{
				isReconnectingToPhoton = false;
			}
		}
	}

	public static void LoadLevel(int level, bool isReconPhoton = false)
	{
		LevelLoader.loadedLevel = level;
		isLoading = true;

		isReconnectingToPhoton = isReconPhoton;
		Resources.UnloadUnusedAssets();
		// Scene 2 is loaded synchronously first; the stored level is then loaded asynchronously
		// from Start.
		Application.LoadLevel(2);
	}

	void UpdateUI(float progress)
	{
		if (this.progressLoading != null)
		{
			this.progressLoading.value = progress;
			Debug.Log("progress=" + progress);
		}
	}
}


/// <summary>
/// Moves to a unit's top transform each frame and hides itself after timeForDeactivate seconds,
/// unless constatly is set.
/// </summary>
public class IndicatorTarget : MonoBehaviour
{
	// таймер деактивации объекта, если target == null то
	public float timeForDeactivate = 2;

	public Transform targetIndicator;

	/// <summary>
	/// When true, Update neither moves nor hides the indicator.
	/// </summary>
	public bool constatly;

	// таймер для плавающего контента (не знал как иначе реализовать)
	private float tick = 2.0f;
	private Transform target;

	void OnEnable()
	{
		if (this.targetIndicator != null)
		{
			this.target = this.targetIndicator.GetComponent<GameUnitInfo>().topTransform;
			// The timer restarts on every activation, so with the default of 2 the indicator hides
			// 2 seconds after each time it is enabled.
			this.tick = timeForDeactivate;
		}
	}

	void Update()
	{
		if (!constatly && this.targetIndicator != null)
		{
			if (this.target != null)
			{
				transform.position = this.target.position;
			}

			tick -= Time.deltaTime;
			if (tick <= 0)
			{
				this.gameObject.SetActive(false);
			}
		}
	}
}
