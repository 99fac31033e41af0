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
        PhotonNetwork.sendRate = 15;
        cachedTransform = base.transform;
        history = new MovementHistoryEntry[4];
        if (!photonView.isMine)
        {
            AddNewSnapshot(base.transform.position, base.transform.rotation, 0.0);
            AddNewSnapshot(base.transform.position, base.transform.rotation, 0.0);
        }
        useHistory = true;
        if (photonView == null || photonView.observed != this)
        {
            Debug.LogWarning(string.Concat(this, " is not observed by this object's photonView!"));
        }
    }

    private void Start()
    {
        if (MainMenuController.instance != null)
        {
            base.enabled = false;
        }
        interpolationDelay = 2.0 / (double)PhotonNetwork.sendRate;
    }

    private void Update()
    {
        if (!photonView.isMine)
        {
            if (!useHistory)
            {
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
        int num = -1;
        int num2 = historyIndex;
        int num3 = historyIndex - 1;
        if (num3 < 0)
        {
            num3 = history.Length - 1;
        }
        while (num3 != historyIndex)
        {
            if (history[num3].timestamp < renderTime)
            {
                num = num3;
                break;
            }
            num2 = num3;
            num3--;
            if (num3 < 0)
            {
                num3 = history.Length - 1;
            }
        }
        if (num != -1 && num2 != -1)
        {
            double num4 = history[num].timestamp;
            double num5 = history[num2].timestamp;
            float t = (float)((renderTime - num4) / (num5 - num4));
            velocity = (history[num2].state.position - history[num].state.position) * PhotonNetwork.sendRate;
            extrapolationTime = 0f;
            lastUsedIndex = num2;
            interpolatedPosition = Vector3.Lerp(history[num].state.position, history[num2].state.position, t);
            cachedTransform.rotation = Quaternion.Lerp(history[num].state.rotation, history[num2].state.rotation, t);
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
        Vector2 vector = new Vector2(interpolatedPosition.x, interpolatedPosition.z);
        Vector2 vector2 = new Vector2(cachedTransform.position.x, cachedTransform.position.z);
        float sqrMagnitude = (vector - vector2).sqrMagnitude;
        float num = Mathf.Abs(interpolatedPosition.y - cachedTransform.position.y);
        float y = cachedTransform.position.y;
        vector2 = ((!(sqrMagnitude < 0.25f) && !(sqrMagnitude > 20f)) ? Vector2.MoveTowards(vector2, vector, Time.deltaTime * 40f) : vector);
        y = ((!(num < 2f) && !(num > 20f)) ? Mathf.MoveTowards(y, interpolatedPosition.y, Time.deltaTime * 100f) : interpolatedPosition.y);
        cachedTransform.position = new Vector3(vector2.x, y, vector2.y);
    }
}
