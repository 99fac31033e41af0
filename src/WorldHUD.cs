using System.Collections;
using UnityEngine;

/// <summary>
/// HUD over the units in the world: their health bars and the flying numbers of hit point changes.
/// </summary>
public class WorldHUD : MonoBehaviour
{
	public static WorldHUD instance;

	public PlayerInfoHUD playerInfoPrefab;
	public UILabel flyLabelPrefab;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public PlayerInfoHUD AddPlayerInfo(GameUnit gameUnit)
	{
		PlayerInfoHUD playerInfo = (Instantiate(playerInfoPrefab.gameObject) as GameObject).GetComponent<PlayerInfoHUD>();
		playerInfo.transform.parent = transform;
		playerInfo.gameUnit = gameUnit;
		return playerInfo;
	}

	public void AddPlayerFlyHUD(GameUnit gameUnit, string text, float time)
	{
		UILabel label = (Instantiate(flyLabelPrefab.gameObject) as GameObject).GetComponent<UILabel>();
		label.transform.parent = transform;
		label.text = text;
		StartCoroutine(Fly(label, gameUnit, time));
	}

	// the label rises from the unit's head for time seconds, then goes
	private IEnumerator Fly(UILabel label, GameUnit gameUnit, float time)
	{
		for (float t = 0f; t < time && gameUnit.gameObject != null; t += Time.deltaTime)
		{
			label.enabled = PlaceOver(label.transform, gameUnit, 0.5f + t * 2f);
			yield return null;
		}
		Destroy(label.gameObject);
	}

	// puts a HUD element at the screen point over the unit's head; false when that point is behind the camera
	public static bool PlaceOver(Transform hudElement, GameUnit gameUnit, float height)
	{
		if (RPG_Camera.instance == null || UICamera.mainCamera == null)
		{
			return false;
		}

		Transform top = gameUnit.gameUnitInfo.topTransform;
		Vector3 topPosition = top != null ? top.position : gameUnit.gameObject.transform.position + Vector3.up * 2f;
		Vector3 screenPoint = RPG_Camera.instance.cam.WorldToScreenPoint(topPosition + Vector3.up * height);
		if (screenPoint.z < 0f)
		{
			return false;
		}

		Vector3 uiPoint = UICamera.mainCamera.ScreenToWorldPoint(screenPoint);
		hudElement.position = new Vector3(uiPoint.x, uiPoint.y, 0f);
		return true;
	}
}
