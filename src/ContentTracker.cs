/*
 * On weak devices, Awake destroys this GameObject or deactivates it, depending on
 * weakDeviceAction; on other devices it does nothing.
 */
using UnityEngine;

public class ContentTracker : MonoBehaviour
{
    public WeakDeviceActions weakDeviceAction;

    void Awake()
    {
        if (!Settings.isWeakDevice)
        {
            return;
        }

        if (this.weakDeviceAction == WeakDeviceActions.destroy)
        {
            Object.Destroy(base.gameObject);
        }
        else
        {
            base.gameObject.SetActive(false);
        }
    }
}
