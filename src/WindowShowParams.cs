/// <summary>
/// Options passed when a window is shown: whether to hide the previous window, plus an optional
/// payload.
/// </summary>
public class WindowShowParams
{
	public bool hidePrevious;
	public object param;

	public WindowShowParams(bool hidePrevious, object param = null)
	{
		this.hidePrevious = hidePrevious;
		this.param = param;
	}
}
