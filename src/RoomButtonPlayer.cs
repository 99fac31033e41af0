/*
 * A MonoBehaviour whose public Init method takes no arguments and does nothing.
 */
using UnityEngine;

public class RoomButtonPlayer : MonoBehaviour
{
    public void Init()
    {

    }
}
