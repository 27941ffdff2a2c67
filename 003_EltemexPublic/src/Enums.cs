namespace Eltemex.Public
{
	/// <summary>
	/// 缓存项的过期方式
	/// </summary>
	public enum CacheType
	{
		NoExpire,
		TimeSpanExpire,
		FileChangeExpire,
		DbTableChangeExpire,
	}

	/// <summary>
	/// 翻页动作
	/// </summary>
	public enum PageAction
	{
		PagePre,
		PageFirst,
		PageNext,
		PageLast,
		PageJump,
	}
}
