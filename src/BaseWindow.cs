/*
 * Base for UI windows: it holds child panels, tracks whether it is shown, exposes visibility as
 * panel alpha and leaves lifecycle hooks to subclasses, with hiding routed through WindowManager.
 */
using System;
using UnityEngine;


[System.Serializable]
public class ChildPanel
{
    public UIPanel childPanel;
    public int relativeZ = 1;
};

public class BaseWindow : MonoBehaviour
{
    public ChildPanel[] childPanels;

    [NonSerialized]
	public bool isShown;

    protected UIPanel myPanel;

    void Awake()
    {
        myPanel = GetComponent<UIPanel>();
    }

	public bool isVisible
	{
	    // Visible means alpha is not approximately zero, and setting writes exactly 1 or 0.
	    get { return !Mathf.Approximately(GetComponent<UIPanel>().alpha, 0.0f); }
	    set { GetComponent<UIPanel>().alpha = value ? 1.0f : 0.0f; }

	}

	public virtual void Hide () {
		WindowManager.instance.HideWindow(this);
	}

	#region UI window

	public virtual void OnInit () {}
	
	public virtual void OnPreShow (object showParams = null) {}

	public virtual void OnShow (object showParams) {}

	public virtual void OnHide () {}
	#endregion
}
