/*
 * Turns swipes and taps on a screen-space rectangle into weapon switching, shown as a two-button
 * carousel. CheckFinger claims a touch that begins inside the rectangle and feeds its x position
 * to PositionButtons while it stays inside. An ended touch counts as a click. Dragging the button
 * past 30 units either way, or a click, places the other button 100 units beside it, makes that
 * button current and sets isSwitching. Update then slides both buttons 10 units per frame toward
 * the centre and calls Next or Prev once; at the end it snaps the new button and hides the old
 * one. Buttons shrink with distance from the centre.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ScrollEvents : MonoBehaviour
{

	public static ScrollEvents Instance;


	/// <summary>
	/// Finger tracked by this control; -1 means none.
	/// </summary>
	private int activeFingerId = 0; 
	/// <summary>
	/// Touch rectangle size in screen pixels, centred on buttonScreenPosition.
	/// </summary>
	private Vector2 touchAreaSize = Vector2.zero;
	private Vector2 buttonScreenPosition;
	private bool isInitialized = false;
	private float touchStartX = 0f;
	/// <summary>
	/// While true, touch input is ignored and Update animates the buttons toward the centre.
	/// </summary>
	private bool isSwitching;
	/// <summary>
	/// Previous x of the tracked finger; PositionButtons moves the button by the difference.
	/// </summary>
	private float lastTouchX;
	/// <summary>
	/// Index, 0 or 1, of the button that is centred or arriving.
	/// </summary>
	private int currentIndex;
	private float swipeDirection = 1f;
	/// <summary>
	/// Set once a drag moves the button more than 2 units; cleared when it has drifted back within
	/// 1 unit of centre.
	/// </summary>
	private bool isDragged;
	/// <summary>
	/// Keeps Next or Prev to one call per switch animation; reset on every frame that is not
	/// switching.
	/// </summary>
	private bool weaponChanged;
	/// <summary>
	/// When set, the next Update shows the current weapon name on the current button and clears the
	/// flag.
	/// </summary>
	public static bool NeedsRefresh = false;
	private static float scrollOffset = 51f;

	public Transform center;
	public Transform TopLeft;
	public Transform TopRight;
	public Transform BottomLeft;
	public Transform BottomRight;
	/// <summary>
	/// Screen-space projections of the corner transforms, filled in by Start.
	/// </summary>
	public Vector3 screenTopLeft;
	public Vector3 screenTopRight;
	public Vector3 screenBottomLeft;
	public Vector3 screenBottomRight;
	
	/// <summary>
	/// Publishes the instance, then waits frame by frame for the UI camera before projecting the
	/// corners. Width comes from the top edge and height from the right edge; top-left x 100 and
	/// top-right x 300 give a width of 200. Button 0 is centred, button 1 hidden and both scaled.
	/// </summary>
	System.Collections.IEnumerator Start()
	{
		ScrollEvents.Instance = this;
		yield return null;
		while (UICamera.mainCamera == null)
		{
			yield return null;
		}
		this.activeFingerId = -1;
		if (UICamera.mainCamera != null)
		{
			this.isInitialized = true;
			this.screenTopLeft = UICamera.mainCamera.WorldToScreenPoint(this.TopLeft.position);
			this.screenTopRight = UICamera.mainCamera.WorldToScreenPoint(this.TopRight.position);
			this.screenBottomLeft = UICamera.mainCamera.WorldToScreenPoint(this.BottomLeft.position);
			this.screenBottomRight = UICamera.mainCamera.WorldToScreenPoint(this.BottomRight.position);
			this.touchAreaSize = new Vector2(this.screenTopRight.x - this.screenTopLeft.x, this.screenTopRight.y - this.screenBottomRight.y);
			this.buttonScreenPosition = (this.screenTopLeft + this.screenBottomRight) * 0.5f;
			Debug.Log("_btnPosition" + this.buttonScreenPosition + "  center.position" + this.center.position);
		}
		this.Buttons[0].transform.localPosition = Vector3.zero;
		this.Buttons[1].gameObject.SetActive(false);
		for (int i = 0; i < 2; i++)
		{
			this.ButtonScale(i);
		}
	}
	
	/// <summary>
	/// After the end of the frame, replaces the touch area with OuterSprite's width and height.
	/// </summary>
	private IEnumerator WaitOneFraine()
	{
		yield return new WaitForEndOfFrame();
		this.touchAreaSize = new Vector2(this.OuterSprite.width, this.OuterSprite.height);
	}
	
	private void Update()
	{
		// All input and animation pause while BaseGameButton.bagClick is set.
		if (BaseGameButton.bagClick)
		{
			return;
		}
		if (ScrollEvents.NeedsRefresh)
		{
			this.Buttons[this.currentIndex].normalSprite = WeaponPlayer.GetWeaponGameName();
			ScrollEvents.NeedsRefresh = false;
		}
		// Fallback centre from this object's own position when Update sees the camera before Start
		// resumes; Start then overwrites it with the corner midpoint.
		if (!this.isInitialized)
		{
			if (UICamera.mainCamera != null)
			{
				this.isInitialized = true;
				this.buttonScreenPosition = UICamera.mainCamera.WorldToScreenPoint(base.transform.position);
			}
		}
		if (!this.isSwitching)
		{
			this.weaponChanged = false;
			this.CheeckTouches();
			// No finger held: a button left off-centre by a drag creeps back one unit per frame,
			// rescaling as it goes, until it is within 1 unit.
			if (this.activeFingerId == -1)
			{
				if (this.isDragged)
				{
					if (Mathf.Abs(this.Buttons[this.currentIndex].transform.localPosition.x) >= 1f)
					{
						if (this.Buttons[this.currentIndex].transform.localPosition.x > 0f)
						{
							this.Buttons[this.currentIndex].transform.localPosition += new Vector3(-1f, 0f, 0f);
						}
						else
						{
							this.Buttons[this.currentIndex].transform.localPosition += new Vector3(1f, 0f, 0f);
						}
						this.ButtonScale(this.currentIndex);
					}
					else
					{
						this.isDragged = false;
					}
				}
			}
		}
		else
		{
			// A positive position means the incoming button started on the right, after a left
			// drag or a click, so both buttons slide left and the weapon advances. Otherwise they
			// slide right and the weapon steps back.
			if (this.Buttons[this.currentIndex].transform.localPosition.x >= 1f)
			{
				this.Buttons[0].transform.localPosition += new Vector3(-10f, 0f, 0f);
				this.Buttons[1].transform.localPosition += new Vector3(-10f, 0f, 0f);
				if (!this.weaponChanged)
				{
					this.weaponChanged = true;
					this.Next();
				}
			}
			else
			{
				this.Buttons[0].transform.localPosition += new Vector3(10f, 0f, 0f);
				this.Buttons[1].transform.localPosition += new Vector3(10f, 0f, 0f);
				if (!this.weaponChanged)
				{
					this.weaponChanged = true;
					this.Prev();
				}
			}
			this.ButtonScale(0);
			this.ButtonScale(1);
			// The switch ends once the current button is within 10 units of centre. From 69 the
			// positions run 59, 49, 39, 29, 19, 9 and stop there.
			if (Mathf.Abs(this.Buttons[this.currentIndex].transform.localPosition.x) < 10f)
			{
				this.isSwitching = false;
				int newIndex;
				if (this.currentIndex == 0)
				{
					newIndex = 1;
				}
				else
				{
					newIndex = 0;
				}
				this.Buttons[this.currentIndex].transform.localPosition = Vector3.zero;
				this.Buttons[newIndex].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Advances the test weapon player and shows the new weapon name as the current button's
	/// sprite; without a test weapon player only the log runs.
	/// </summary>
	public void Next()
	{
		if (WeaponManager.instance.testObjectWeaponPlayer != null)
		{
			WeaponManager.instance.testObjectWeaponPlayer.SetNextGameWeapon(3);
			this.Buttons[this.currentIndex].normalSprite = WeaponPlayer.GetWeaponGameName();
		}
		Debug.Log(WeaponPlayer.GetWeaponGameName());
	}
	
	/// <summary>
	/// Mirror of Next that steps to the previous weapon.
	/// </summary>
	private void Prev()
	{
		if (WeaponManager.instance.testObjectWeaponPlayer != null)
		{
			WeaponManager.instance.testObjectWeaponPlayer.SetPreviousGameWeapon(3);
			this.Buttons[this.currentIndex].normalSprite = WeaponPlayer.GetWeaponGameName();
		}
		Debug.Log(WeaponPlayer.GetWeaponGameName());
	}
	
	/// <summary>
	/// Moves the current button by how far the finger moved since the last call. Past -30 the other
	/// button is placed 100 units to its right (at -31 that is 69) and becomes current, so Update
	/// slides left and calls Next. Past +30 it is placed 100 units to the left and Prev follows.
	/// </summary>
	private void PositionButtons(float touchX)
	{
		float delta = touchX - this.lastTouchX;
		this.lastTouchX = touchX;
		int otherIndex;
		if (this.currentIndex == 0)
		{
			otherIndex = 1;
		}
		else
		{
			otherIndex = 0;
		}
		this.Buttons[this.currentIndex].gameObject.transform.localPosition += new Vector3(delta, 0f, 0f);
		float x = this.Buttons[this.currentIndex].gameObject.transform.localPosition.x;
		if (!this.isDragged && Mathf.Abs(this.Buttons[this.currentIndex].transform.localPosition.x) > 2f)
		{
			this.isDragged = true;
		}
		if (x < -30f)
		{
			this.swipeDirection = -1f;
			this.Buttons[otherIndex].gameObject.SetActive(true);
			this.Buttons[otherIndex].transform.localPosition = this.Buttons[this.currentIndex].transform.localPosition + new Vector3(100f, 0f, 0f);
			this.currentIndex = otherIndex;
			this.isSwitching = true;
		}
		else if (x > 30f)
		{
			this.swipeDirection = 1f;
			this.isSwitching = true;
			this.Buttons[otherIndex].gameObject.SetActive(true);
			this.Buttons[otherIndex].transform.localPosition = this.Buttons[this.currentIndex].transform.localPosition + new Vector3(-100f, 0f, 0f);
			this.currentIndex = otherIndex;
		}
		this.ButtonScale(0);
		this.ButtonScale(1);
	}

	/// <summary>
	/// Scale falls linearly with distance from centre: x 50 gives 0.75, x 100 gives 0.5 and x 200
	/// gives 0.
	/// </summary>
	private void ButtonScale(int buttonIndex)
	{
		float x = this.Buttons[buttonIndex].gameObject.transform.localPosition.x;
		float scale = 1f - Mathf.Abs(x / 200f);
		this.Buttons[buttonIndex].gameObject.transform.localScale = new Vector3(scale, scale, scale);
	}
	
	/// <summary>
	/// A click always switches forward: the other button enters 100 units to the right, so Update
	/// slides left and calls Next.
	/// </summary>
	private void Button_Click()
	{
		int newIndex;
		if (this.currentIndex == 0)
		{
			newIndex = 1;
		}
		else
		{
			newIndex = 0;
		}
		this.isSwitching = true;
		this.Buttons[newIndex].gameObject.SetActive(true);
		this.Buttons[newIndex].transform.localPosition = this.Buttons[this.currentIndex].transform.localPosition + new Vector3(100f, 0f, 0f);
		this.currentIndex = newIndex;
		Debug.Log("BtnClick");
	}
	
	private void CheeckTouches()
	{
		Touch[] allTouches = Input.touches;
		this.CheckFinger(allTouches);
	}
	
	private void CheckFinger(Touch[] touches)
	{
		// With no tracked finger, claims the first touch that begins strictly inside the rectangle
		// and registers it with GameWindow.
		if (this.activeFingerId < 0)
		{
			for (int i = 0; i < touches.Length; i++)
			{
				if (touches[i].phase == TouchPhase.Began)
				{
					Vector2 position = touches[i].position;
					// With a centre x of 400 and a width of 200, x must lie strictly between 300
					// and 500.
					if (position.x > this.buttonScreenPosition.x - this.touchAreaSize.x / 2f && position.x < this.buttonScreenPosition.x + this.touchAreaSize.x / 2f && position.y > this.buttonScreenPosition.y - this.touchAreaSize.y / 2f && position.y < this.buttonScreenPosition.y + this.touchAreaSize.y / 2f)
					{
						this.activeFingerId = touches[i].fingerId;
						GameWindow.AddFinger(this.activeFingerId);
						this.touchStartX = position.x;
						this.lastTouchX = position.x;
						return;
					}
				}
			}
			return;
		}
		// A live tracked finger that leaves the rectangle is released; otherwise it drives
		// PositionButtons.
		for (int i = 0; i < touches.Length; i++)
		{
			if (touches[i].phase == TouchPhase.Began || touches[i].phase == TouchPhase.Moved || touches[i].phase == TouchPhase.Stationary)
			{
				if (touches[i].fingerId == this.activeFingerId)
				{
					Vector2 currentPosition = touches[i].position;
					if (currentPosition.x <= this.buttonScreenPosition.x - this.touchAreaSize.x / 2f || currentPosition.x >= this.buttonScreenPosition.x + this.touchAreaSize.x / 2f || currentPosition.y <= this.buttonScreenPosition.y - this.touchAreaSize.y / 2f || currentPosition.y >= this.buttonScreenPosition.y + this.touchAreaSize.y / 2f)
					{
						GameWindow.RemoveFinger(this.activeFingerId);
						this.activeFingerId = -1;
						return;
					}
					float touchX = touches[i].position.x;
					this.PositionButtons(touchX);
					return;
				}
			}
			// An ended tracked touch, or a cancelled one before any drag began, counts as a click.
			if (touches[i].phase == TouchPhase.Ended || !this.isDragged)
			{
				if (touches[i].fingerId == this.activeFingerId)
				{
					this.Button_Click();
					GameWindow.RemoveFinger(this.activeFingerId);
					this.activeFingerId = -1;
				}
			}
		}
		// Reached whenever no branch above returned, including when the tracked finger is missing
		// from the list; tracking resets to -1.
		GameWindow.RemoveFinger(this.activeFingerId);
		this.activeFingerId = -1;
	}
}
