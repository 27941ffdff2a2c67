namespace Eltemex.Public
{
	/// <summary>
	/// 公共函数
	/// </summary>
	public class Func
	{
		/// <summary>
		/// 取得完整的关键字：没有系统名（不含'.'）的关键字加上"System."
		/// </summary>
		public static string FullKey(string key)
		{
			if (key.IndexOf('.') < 0)
			{
				return "System." + key;
			}
			return key;
		}
	}
}
