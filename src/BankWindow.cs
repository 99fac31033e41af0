/*
 * Bank screen that switches between a crystals view and a coins view. Enabling it also shows the
 * money indicators window and resets to the default state: crystals object shown, coins object
 * hidden, crystal button disabled and coin button enabled. The two click handlers set opposite
 * states, and CoinsClick repeats the enable-time state.
 */
using UnityEngine;

public partial class BankWindow : BaseWindow
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no instance is alive.
	/// </summary>
	public static BankWindow instance;
	public GameObject winCrytalsObj;
	public GameObject winCoinsObj;

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		
	}

	void OnEnable()
	{
		WindowShowParams showParams = new WindowShowParams(true);
		WindowManager.instance.ShowWindow(typeof(IndicatorsMoneyWindow), showParams);

		//чекилась галочка но нужно было скрыть элемент и активировать его подругу
		winCrytalsObj.SetActive(true);
		winCoinsObj.SetActive(false);
		myButtonCrystal.enabled = false;
		myButtonCoin.enabled = true;
	}

	void OnDestroy ()
	{
		instance = null;
	}

	public override void OnInit()
	{

	}

	public override void OnPreShow(object showParams = null)
	{
		
	}

	public override void OnShow(object showParams = null)
	{
	  
	}

	public override void OnHide()
	{
	    
	}

	public void CrystalsClick()
	{
		myButtonCrystal.enabled = true;
		myButtonCoin.enabled = false;
		winCrytalsObj.SetActive(false);
		winCoinsObj.SetActive(true);
	}

	public void CoinsClick()
	{
		myButtonCrystal.enabled = false;
		myButtonCoin.enabled = true;
		winCrytalsObj.SetActive(true);
		winCoinsObj.SetActive(false);
	}

	public void ShowCurrentWindow () {
		WindowShowParams showParams = new WindowShowParams(true);
		WindowManager.instance.ShowWindow(typeof(BankWindow), showParams);
	}

	public void BackToMenu()
	{
		// Brings the 3D lobby back before showing the start game window.
		MainMenuController.instance.ShowLobby3D();
		WindowShowParams showParams = new WindowShowParams(true);
		WindowManager.instance.ShowWindow(typeof(StartGameWindow), showParams);
	}
}
