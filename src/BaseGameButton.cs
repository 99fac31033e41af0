/*
 * Makes a circular on-screen area act as a touch button. Each frame, while the top window is named
 * "GameWindow", it looks for a touch that began within half the outer sprite's width of the
 * button's screen position. It claims that finger and calls the overridable OnClickBtn. While the
 * claimed finger stays down, the click can repeat. When the finger lifts, it is released. With
 * IsBlockFinger set, claimed fingers are also passed to GameWindow.AddFinger and RemoveFinger.
 */
using UnityEngine;

public class BaseGameButton : MonoBehaviour
{	
	public bool IsBlockFinger = true;
	
	/// <summary>
	/// When true, OnClickBtn runs again on every frame that the claimed finger is still down, not
	/// only on the press.
	/// </summary>
	public bool IsContinuesClick;
	
	/// <summary>
	/// These are static, so they are shared by every button. Update sets bagClick to false while
	/// the game window is on top and to true otherwise.
	/// </summary>
	public static bool move_hin, bagClick; //info about is touch start on move joystick
	public static bool isDrugToAimSprite;

	public UIWidget OuterSprite;

    /// <summary>
    /// Holds the finger currently holding this button, or -1 when there is none. Start sets it to
    /// -1.
    /// </summary>
    int fingerId;
    /// <summary>
    /// Holds the hit radius in screen units and its square. Comparing squared lengths avoids a
    /// square root. For example, an outer sprite 100 wide gives outer 50 and outerSq 2500.
    /// </summary>
    float outer, outerSq;
    Vector2 pos;

	public virtual void OnClickBtn()
	{
		
    }
	
	// Use this for initialization
	void Start ()
	{
        outer = OuterSprite.localSize.x * 0.5f;
        outerSq = outer * outer;

		this.fingerId = -1;
	}
	
	// Update is called once per frame
	protected virtual void Update  ()
	{
        BaseWindow topWindow = WindowManager.instance.GetTopWindow();

        if (topWindow.gameObject.name == "GameWindow")
        {
            bagClick = false;

            // The screen position is worked out once and then kept. Vector2.zero marks it as not
            // yet known, so it is retried each frame until UICamera.currentCamera is set.
            if (pos == Vector2.zero)
            {
                if (UICamera.currentCamera != null)
                    pos = UICamera.currentCamera.WorldToScreenPoint(transform.position);
            }

            CheeckTouches();
        }
        else
            bagClick = true;
	}
	
	private void CheeckTouches()
	{
		Touch[] touches = Input.touches;

        CheckFinger(touches);
	}
    
    private void CheckFinger( Touch[] touches )
    {
        // With no finger claimed, the first touch that began inside the radius is claimed. Because
        // of the return, any later touches in the same frame are ignored.
        if (fingerId < 0)
        {
            for (int i = 0; i < touches.Length; i++)
            {
                if (touches[i].phase == TouchPhase.Began)
                {
                    Vector2 newPos = touches[i].position;

                    // Example: pos (200,300) and a touch at (230,340) differ by (30,40). That
                    // gives a squared length of 2500, which is no more than 2500, so the touch
                    // hits.
                    if ((newPos - pos).sqrMagnitude <= outerSq)
                    {
                        fingerId = touches[i].fingerId;

                        if (IsBlockFinger)
                        {
                            GameWindow.AddFinger(fingerId);
                        }

                        OnClickBtn();
                        return;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < touches.Length; i++)
            {
                // The claimed finger counts as still down only in the Began, Moved or Stationary
                // phase. If it has ended or been canceled, or is missing from Input.touches, the
                // loop falls through to the release below.
                if (touches[i].phase == TouchPhase.Began || touches[i].phase == TouchPhase.Moved || touches[i].phase == TouchPhase.Stationary)
                {
                    if (touches[i].fingerId == fingerId)
                    {
                        if (IsContinuesClick)
                        {
                            OnClickBtn(); // иногда не успевает обработать тнажатие на двери в месте где припанели, поэтому сделана агинал
                        }

                        return;
                    }
                }
            }

            if (IsBlockFinger)
            {
                GameWindow.RemoveFinger(fingerId);
            }

            // Resetting to -1 makes the next frame search for a new press.
            fingerId = -1;
        }
    }
}
