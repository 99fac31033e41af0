/// <summary>
/// A window with no behaviour of its own beyond BaseWindow's.
/// </summary>
public class RewardWindow : BaseWindow
{
}
