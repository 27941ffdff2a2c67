/*
 * Maps each letter of a pinyin-initial string to a first and last character, looked up by position
 * in three parallel constants.
 */
namespace Eltemex.Public
{
	/// <summary>
	/// 工具函数
	/// </summary>
	public class Tool
	{
		//拼音首字母，及GB2312中以其开头的第一个和最后一个汉字
		private const string pinyinLetters = "abcdefghjklmnopqrstwxyz";
		private const string firstHanzi = "啊芭擦搭蛾发噶哈击喀垃妈拿哦啪期然撒塌挖昔压匝";
		private const string lastHanzi = "澳怖错堕贰咐过祸骏阔络穆诺沤瀑群弱所唾误迅孕座";

		/// <summary>
		/// 取得拼音首字母串中每个字母对应的汉字范围：[i,0]为最小汉字，[i,1]为最大汉字。
		/// 没有汉字的字母，范围就是该字母本身
		/// </summary>
		public static string[,] GetHanziScope(string pinyinIndex)
		{
			string[,] scope = new string[pinyinIndex.Length, 2];
			for (int i = 0; i < pinyinIndex.Length; i++)
			{
				// The constants line up by position, so the letter at pos in pinyinLetters selects
				// the character at pos in firstHanzi and in lastHanzi. Letters i, u and v are
				// absent, so they fall back to themselves along with digits and other characters.
				// Case is ignored for the lookup but kept in that fallback.
				int pos = pinyinLetters.IndexOf(char.ToLower(pinyinIndex[i]));
				if (pos < 0)
				{
					scope[i, 0] = scope[i, 1] = pinyinIndex.Substring(i, 1);
				}
				else
				{
					scope[i, 0] = firstHanzi.Substring(pos, 1);
					scope[i, 1] = lastHanzi.Substring(pos, 1);
				}
			}
			return scope;
		}
	}
}
