/// <summary>
/// Global loading flag shared by all callers; false until some code sets it.
/// </summary>
public static class IndicatorLoading
{
	public static bool isLoading;
}
