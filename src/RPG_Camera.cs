using UnityEngine;

/// <summary>
/// Third person camera: stays behind cameraPivot and turns around it with controlVector (finger drag).
/// </summary>
public class RPG_Camera : MonoBehaviour
{
	public static RPG_Camera instance;

	public Camera cam;
	// environment layers: the camera does not go through them
	public LayerMask LayerCast;
	// turning by controlVector is allowed
	public bool isDragging;
	public Vector2 controlVector;
	// follows cameraPivot
	public bool StandartMode;
	public Transform cameraPivot;

	private const float Distance = 4f;
	private Transform lastPivot;
	private float yaw;
	private float pitch = 15f;

	void Awake()
	{
		instance = this;
		if (cam == null)
		{
			cam = GetComponent<Camera>();
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void LateUpdate()
	{
		if (!StandartMode || cameraPivot == null)
		{
			return;
		}

		if (cameraPivot != lastPivot)
		{
			lastPivot = cameraPivot;
			yaw = cameraPivot.eulerAngles.y;
		}

		if (isDragging)
		{
			yaw += controlVector.x;
			pitch = Mathf.Clamp(pitch - controlVector.y, -30f, 60f);
		}

		Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
		Vector3 back = rotation * Vector3.back;
		float distance = Distance;
		RaycastHit hit;
		if (Physics.Raycast(cameraPivot.position, back, out hit, Distance, LayerCast))
		{
			distance = Mathf.Max(0.3f, hit.distance - 0.2f);
		}

		transform.rotation = rotation;
		transform.position = cameraPivot.position + back * distance;
	}
}
