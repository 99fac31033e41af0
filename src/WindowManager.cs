/*
 * Shows and hides the BaseWindow children of this object. It keeps them in a list ordered by when
 * each was last shown, and the last entry is the top window. ShowWindow also searches inactive
 * children, can hide the current top window, activates the window, calls OnInit once per window,
 * and then calls OnPreShow and OnShow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WindowManager : MonoBehaviour
{
	public static WindowManager instance;

	List<BaseWindow> shownWindows = new List<BaseWindow>();
	List<BaseWindow> initedWindows = new List<BaseWindow>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	// the windows are under the manager (UI root), shown or not; showParams true (or WindowShowParams.hidePrevious) hides the current top window
	public void ShowWindow(Type type, object showParams = null)
	{
		BaseWindow window = Array.Find(GetComponentsInChildren<BaseWindow>(true), type.IsInstanceOfType);
		BaseWindow top = GetTopWindow();
		// Showing the window that is already on top never hides it.
		if (top != null && top != window && (showParams is true || showParams is WindowShowParams { hidePrevious: true }))
		{
			HideWindow(top);
		}

		window.gameObject.SetActive(true);
		if (!initedWindows.Contains(window))
		{
			initedWindows.Add(window);
			window.OnInit();
		}

		window.OnPreShow(showParams);
		window.isVisible = true;
		window.isShown = true;
		// Removing before adding moves a window that is already shown to the top instead of
		// listing it twice.
		shownWindows.Remove(window);
		shownWindows.Add(window);
		window.OnShow(showParams);
	}

	public void HideWindow(BaseWindow window)
	{
		window.OnHide();
		window.isVisible = false;
		window.isShown = false;
		window.gameObject.SetActive(false);
		shownWindows.Remove(window);
	}

	public BaseWindow GetTopWindow()
	{
		return shownWindows.Count > 0 ? shownWindows[shownWindows.Count - 1] : null;
	}
}
