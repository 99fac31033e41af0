public partial class BankWindow
{
	/// <summary>
	/// Bank window buttons: one for crystals, one for coins.
	/// </summary>
	public UIButton myButtonCrystal, myButtonCoin;
}
