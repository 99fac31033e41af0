/*
 * A touch button whose click is empty, so only the base finger tracking runs.
 */
using UnityEngine;

public class CameraChangeButton : BaseGameButton
{
    public override void OnClickBtn()
    {
    }
}
