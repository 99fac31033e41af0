/*
 * Reports to the tutorial controller when the player's object enters this trigger, if a tutorial
 * is running, then disables this component.
 */
using UnityEngine;

public class DestinationPointCollider : MonoBehaviour
{
    public int OrderNumber;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == GameController.player.gameObject && GameTutorialController.instance != null)
        {
            GameTutorialController.instance.DestinationPointDone();
            base.enabled = false;
        }
    }
}
