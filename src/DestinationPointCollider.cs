using UnityEngine;

public class DestinationPointCollider : MonoBehaviour
{
    public int OrderNumber;

    private void OnTriggerEnter(Collider other)
    {
        if (!(other.gameObject != GameController.Player.gameObject) && !(GameTutorialController.Instance == null))
        {
            GameTutorialController.Instance.DestinationPointDone();
            base.enabled = false;
        }
    }
}
