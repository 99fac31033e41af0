/*
 * Keeps the battle chat: the last six lines are joined into one label, and each player view id has
 * a colour that tints that player's name. Each change goes through a public method. Online with a
 * PhotonView, it relays the change by RPC: colours are buffered so that players who join later get
 * them, and messages go to everyone present. Offline, it calls the RPC body directly. Typed text
 * comes from the touch keyboard, which Update polls each frame until it reports done.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle chat: one colour per player (view id), kill and typed messages shown in the chat label.
/// </summary>
public class ChatController : Photon.MonoBehaviour
{
	public static ChatController instance;

	public UILabel chatLabel;

	public Dictionary<int, string> playerChatColors = new Dictionary<int, string>();

	private const int MaxMessages = 6;
	private readonly string[] colors = { "FF4040", "40A0FF", "40FF40", "FFFF40", "FF40FF", "40FFFF", "FFA040", "FFFFFF" };
	private readonly List<string> messages = new List<string>();
	private TouchScreenKeyboard keyboard;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		// Clearing keyboard before using its text means a finished keyboard is read only once; new
		// input needs another OpenKeyboard call.
		if (keyboard != null && keyboard.done)
		{
			string text = keyboard.text;
			keyboard = null;
			if (!string.IsNullOrEmpty(text) && GameController.player != null)
			{
				int viewId = GameController.player.photonView.viewID;
				// A player who has no colour yet is shown in white.
				string color = playerChatColors.ContainsKey(viewId) ? playerChatColors[viewId] : "FFFFFF";
				string name = PhotonNetwork.offlineMode ? "Player" : PhotonNetwork.player.name;
				AddSimpleMessage("[" + color + "]" + name + "[-]: " + text);
			}
		}
	}

	// a colour no player has yet, "" when all are taken
	public string GetFreeColor()
	{
		foreach (string color in colors)
		{
			if (!playerChatColors.ContainsValue(color))
			{
				return color;
			}
		}
		return string.Empty;
	}

	public void SetPlayerColor(int viewId, string color)
	{
		if (IsOnline())
		{
			photonView.RPC("SetPlayerColorRPC", PhotonTargets.AllBuffered, viewId, color);
		}
		else
		{
			SetPlayerColorRPC(viewId, color);
		}
	}

	[RPC]
	private void SetPlayerColorRPC(int viewId, string color)
	{
		playerChatColors[viewId] = color;
	}

	public void RemovePlayerColor(int viewId)
	{
		if (IsOnline())
		{
			photonView.RPC("RemovePlayerColorRPC", PhotonTargets.AllBuffered, viewId);
		}
		else
		{
			RemovePlayerColorRPC(viewId);
		}
	}

	[RPC]
	private void RemovePlayerColorRPC(int viewId)
	{
		playerChatColors.Remove(viewId);
	}

	public void AddSimpleMessage(string message)
	{
		if (IsOnline())
		{
			photonView.RPC("AddSimpleMessageRPC", PhotonTargets.All, message);
		}
		else
		{
			AddSimpleMessageRPC(message);
		}
	}

	[RPC]
	private void AddSimpleMessageRPC(string message)
	{
		Debug.Log("Chat: " + message);
		messages.Add(message);
		// With MaxMessages at 6, adding a seventh line drops the oldest, so at most six lines
		// remain.
		if (messages.Count > MaxMessages)
		{
			messages.RemoveAt(0);
		}
		if (chatLabel != null)
		{
			chatLabel.text = string.Join("\n", messages.ToArray());
		}
	}

	public void OpenKeyboard()
	{
		keyboard = TouchScreenKeyboard.Open(string.Empty);
	}

	private bool IsOnline()
	{
		return !PhotonNetwork.offlineMode && photonView != null;
	}
}
