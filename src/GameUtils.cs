public static class GameUtils {
	public static bool IsMobile()
	{
#if UNITY_ANDROID || UNITY_IPHONE
		return true;
#else
		return false;
#endif
	}
}
