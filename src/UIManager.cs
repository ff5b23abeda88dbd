// The game's panel history under its other name: the same navigation as ScreenManager.
public static class UIManager
{
	public static ScreenManager GetInstance()
	{
		return ScreenManager.GetInstance();
	}
}
