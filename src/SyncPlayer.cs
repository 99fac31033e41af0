/*
 * Syncs this object's transform over Photon. The owner writes position, rotation and, when
 * syncedObject is set, its active flag. Remote copies either ease toward the latest values or,
 * with useHistory (set true in Awake), store snapshots in a four-slot ring. In the history mode
 * they render a point two send intervals in the past by interpolating between the snapshots around
 * it. When no snapshot is older than that point, they extrapolate for up to half a second.
 * MoveToTarget then applies the result, snapping on very small or very large gaps.
 */
using UnityEngine;

public class SyncPlayer : Photon.MonoBehaviour
{
    private struct MovementState
    {
        public Vector3 position;

        public Quaternion rotation;

        public Quaternion extraRotation;
    }

    private struct MovementHistoryEntry
    {
        public MovementState state;

        public double timestamp;
    }

    public GameObject syncedObject;

    private Transform cachedTransform;

    public bool useHistory;

    private Vector3 targetPosition;

    private Quaternion targetRotation;

    /// <summary>
    /// Ring buffer of snapshots; historyIndex always marks the newest one.
    /// </summary>
    private MovementHistoryEntry[] history;

    private int historyIndex;

    private double interpolationDelay;

    private bool syncedObjectActive;

    private Vector3 velocity;

    private float extrapolationTime;

    private Vector3 interpolatedPosition;

    private int lastUsedIndex = -1;

    private void Awake()
    {
        // Sets Photon's global send rate, which affects every object, not just this one.
        PhotonNetwork.sendRate = 15;
        cachedTransform = base.transform;
        history = new MovementHistoryEntry[4];
        if (!photonView.isMine)
        {
            // Two seed snapshots at time 0 give the search older entries before real data arrives.
            AddNewSnapshot(base.transform.position, base.transform.rotation, 0.0);
            AddNewSnapshot(base.transform.position, base.transform.rotation, 0.0);
        }
        useHistory = true;
        // Photon calls OnPhotonSerializeView only on a component that the photonView observes.
        if (photonView == null || photonView.observed != this)
        {
            Debug.LogWarning(this + " is not observed by this object's photonView!");
        }
    }

    private void Start()
    {
        if (MainMenuController.instance != null)
        {
            base.enabled = false;
        }
        // At 15 sends per second the delay is 2 / 15 ≈ 0.133 s of network time.
        interpolationDelay = 2.0 / PhotonNetwork.sendRate;
    }

    private void Update()
    {
        if (!photonView.isMine)
        {
            if (!useHistory)
            {
                // Fallback mode: covers 5 × deltaTime of the remaining gap each frame, with no
                // timestamps used.
                cachedTransform.position = Vector3.Lerp(cachedTransform.position, targetPosition, Time.deltaTime * 5f);
                cachedTransform.rotation = Quaternion.Lerp(cachedTransform.rotation, targetRotation, Time.deltaTime * 5f);
            }
            else
            {
                double renderTime = PhotonNetwork.time - interpolationDelay;
                UpdateTransformUsingHistory(renderTime);
            }
            if (syncedObject != null)
            {
                syncedObject.SetActive(syncedObjectActive);
            }
        }
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(cachedTransform.position);
            stream.SendNext(cachedTransform.rotation);
            if (syncedObject != null)
            {
                // The reader consumes this flag only when its own syncedObject is set, so both
                // sides must agree on it to keep the stream in order.
                stream.SendNext(syncedObject.activeSelf);
            }
        }
        else
        {
            targetPosition = (Vector3)stream.ReceiveNext();
            targetRotation = (Quaternion)stream.ReceiveNext();
            if (syncedObject != null)
            {
                syncedObjectActive = (bool)stream.ReceiveNext();
            }
            if (useHistory)
            {
                AddNewSnapshot(targetPosition, targetRotation, PhotonNetwork.time);
            }
        }
    }

    private void AddNewSnapshot(Vector3 position, Quaternion rotation, double timestamp)
    {
        // Advance first, then write, so historyIndex ends on the entry just stored.
        historyIndex++;
        if (historyIndex > history.Length - 1)
        {
            historyIndex = 0;
        }
        history[historyIndex].state.position = position;
        history[historyIndex].state.rotation = rotation;
        history[historyIndex].timestamp = timestamp;
    }

    private void UpdateTransformUsingHistory(double renderTime)
    {
        int olderIndex = -1;
        int newerIndex = historyIndex;
        // Walks backward from the slot before the newest until it wraps. The first entry older
        // than renderTime becomes olderIndex, and newerIndex is the entry after it in time.
        // newerIndex never stays -1, so the else branch runs only when no older entry is found.
        int searchIndex = historyIndex - 1;
        if (searchIndex < 0)
        {
            searchIndex = history.Length - 1;
        }
        while (searchIndex != historyIndex)
        {
            if (history[searchIndex].timestamp < renderTime)
            {
                olderIndex = searchIndex;
                break;
            }
            newerIndex = searchIndex;
            searchIndex--;
            if (searchIndex < 0)
            {
                searchIndex = history.Length - 1;
            }
        }
        if (olderIndex != -1 && newerIndex != -1)
        {
            double olderTime = history[olderIndex].timestamp;
            double newerTime = history[newerIndex].timestamp;
            // For times 10.000 and 10.066 with a render time of 10.033, t is 0.5. Vector3.Lerp and
            // Quaternion.Lerp clamp t, so a render time past the newer entry holds at it.
            float t = (float)((renderTime - olderTime) / (newerTime - olderTime));
            // Assumes snapshots are one send interval apart: a 0.2 step at 15 per second gives 3
            // units per second.
            velocity = (history[newerIndex].state.position - history[olderIndex].state.position) * PhotonNetwork.sendRate;
            extrapolationTime = 0f;
            lastUsedIndex = newerIndex;
            interpolatedPosition = Vector3.Lerp(history[olderIndex].state.position, history[newerIndex].state.position, t);
            cachedTransform.rotation = Quaternion.Lerp(history[olderIndex].state.rotation, history[newerIndex].state.rotation, t);
        }
        else if (extrapolationTime < 0.5f)
        {
            extrapolationTime += Time.deltaTime;
            interpolatedPosition += velocity * Time.deltaTime;
        }
        MoveToTarget();
    }

    private void MoveToTarget()
    {
        Vector2 targetXZ = new Vector2(interpolatedPosition.x, interpolatedPosition.z);
        Vector2 currentXZ = new Vector2(cachedTransform.position.x, cachedTransform.position.z);
        float sqrDistanceXZ = (targetXZ - currentXZ).sqrMagnitude;
        float heightDifference = Mathf.Abs(interpolatedPosition.y - cachedTransform.position.y);
        float y = cachedTransform.position.y;
        // Horizontally, it snaps when closer than 0.5 units (squared distance 0.25) or farther
        // than about 4.47 units (squared 20). Otherwise it moves at 40 units per second.
        currentXZ = ((!(sqrDistanceXZ < 0.25f) && !(sqrDistanceXZ > 20f)) ? Vector2.MoveTowards(currentXZ, targetXZ, Time.deltaTime * 40f) : targetXZ);
        // Vertically, it snaps when the gap is under 2 or over 20 units; otherwise it moves at 100
        // units per second.
        y = ((!(heightDifference < 2f) && !(heightDifference > 20f)) ? Mathf.MoveTowards(y, interpolatedPosition.y, Time.deltaTime * 100f) : interpolatedPosition.y);
        cachedTransform.position = new Vector3(currentXZ.x, y, currentXZ.y);
    }
}
