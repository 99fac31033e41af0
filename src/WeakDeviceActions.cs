/// <summary>
/// What to do with an object on a weak device: destroy it or disable it.
/// </summary>
public enum WeakDeviceActions
{
	destroy,
	disable
}
