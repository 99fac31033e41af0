/*
 * Loading window that is reachable through the static instance while it exists, and can hide its
 * loader bar.
 */
using UnityEngine;

public class LoadingWindow : BaseWindow
{
	public static LoadingWindow instance;

	public UILabel labelInfo;
	public GameObject loaderBar;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	public void HideLoaderBar()
	{
		loaderBar.SetActive(false);
	}
}
