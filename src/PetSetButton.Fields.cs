public partial class PetSetButton
{
	/// <summary>
	/// The text label of the pet set button.
	/// </summary>
	public UILabel labelText;
}
