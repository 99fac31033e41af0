public partial class BtnInfoPlayer
{
	/// <summary>
	/// Three labels of a player's info button: lbNom, lbName and lbKill.
	/// </summary>
	public UILabel lbNom, lbName, lbKill;
}
