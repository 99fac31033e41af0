// Stand-in for NGUI: UIButton, which runs the handlers the scene wired to onClick when it gets OnClick (see UICamera.Click).
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool colliderEnabled = true;
	string mNormalSprite;

	// As NGUI: off means the collider is off (no clicks reach the object) and the state is Disabled.
	public bool isEnabled
	{
		get { return enabled && colliderEnabled; }
		set
		{
			if (isEnabled != value)
			{
				colliderEnabled = value;
				state = value ? State.Normal : State.Disabled;
			}
		}
	}

	// As NGUI: the button's own sprite shows the normal sprite.
	public string normalSprite
	{
		get
		{
			UISprite s = GetComponent<UISprite>();
			return mNormalSprite ?? (s != null ? s.spriteName : null);
		}
		set
		{
			mNormalSprite = value;
			UISprite s = GetComponent<UISprite>();
			if (s != null)
			{
				s.spriteName = value;
			}
		}
	}

	public void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}
}
