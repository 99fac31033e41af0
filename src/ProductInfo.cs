/*
 * A bank store entry that shows its reward amount and starts a purchase. Clicking opens a loading
 * window, then passes the store product ID for the current platform and the coin and crystal
 * amounts to BankController.
 */
using UnityEngine;

public partial class ProductInfo : MonoBehaviour {

	public string ProductIdIOS;
	public string ProductIdGoogle;
	public string ProductIdAmazone;
	public int AmountCoins;
	public int AmountCrystals;
	public UIButton BtnBuy;

	void OnEnable()
	{
		// The crystal amount is shown only when the coin amount is zero.
		if(AmountCoins == 0){
			LabelAmount.text = AmountCrystals.ToString();
		}else{
			LabelAmount.text = AmountCoins.ToString();
		}
	}


	public void BtnClick(){


		WindowShowParams winParam = new WindowShowParams(false,null);
		WindowManager.instance.ShowWindow(typeof(LoadingWindow),winParam);
		// The purchase is not started if the loading window did not open.
		if(LoadingWindow.instance == null){
			return;
		}
		LoadingWindow.instance.HideLoaderBar();
		LoadingWindow.instance.labelInfo.text = "Waiting";


		
		// Any platform other than Google Play uses the Amazon product ID.
		if(Settings.currentPlatform == MarketPlatform.GooglePlay){//GooglePlay
			BankController.instance.BuyProductWithId(ProductIdGoogle,AmountCoins,AmountCrystals);
			Debug.Log("Btn_click");
		}else{//Amazone
			BankController.instance.BuyProductWithId(ProductIdAmazone,AmountCoins,AmountCrystals);
			Debug.Log("Btn_click");
		}

	}


	/// <summary>
	/// A true isFree disables and hides the buy button; false restores and shows it.
	/// </summary>
	public void BtnDisable(bool isFree){
		if(!isFree){
			BtnBuy.state = UIButtonColor.State.Normal;
			BtnBuy.gameObject.SetActive(true);
		}else{
			BtnBuy.state = UIButtonColor.State.Disabled;
			BtnBuy.gameObject.SetActive(false);
		}
	}

}
