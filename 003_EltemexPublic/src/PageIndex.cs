/*
 * Holds pagination state and computes the page count, the current page and the number of records
 * on it from a total record count and a page size. The state round-trips through a "KEY:value;"
 * string via ToString and the string constructor, so it can be carried between requests. The
 * expected order is to set TotalRecordCount and RecordCountPerPage, choose an action with
 * SetAction, call ExecAction, then read GetRecordStart for the query offset.
 */
using System;

namespace Eltemex.Public{
	public class PageIndex{
		private PageAction action;
		private int totalDataRecordCount;

        private int totalRecordCount;
		private int totalPageCount;
		private int recordCountPerPage;
		private int curPageNo = 1;
		private int curPageRecordCount;

		private int jumpNo;

		private int maxRecordCount = 1000;
        
        public PageIndex()
		{
		}

		public PageIndex(string indexString)
		{

			// Keys match case-insensitively and unknown or empty segments are ignored, including
			// the empty one after ToString's trailing ';'. Missing keys keep their defaults, and a
			// non-integer value throws from Convert.ToInt32.
			string[] strArrPar = indexString.Split(';');
			
			foreach(string strPar in strArrPar)
			{
				string[] strArr = strPar.Split(':');

				switch(strArr[0].ToUpper())
				{
					case "TDRC":
						this.totalDataRecordCount = Convert.ToInt32(strArr[1]);
						break;
					case "TRC":
						this.totalRecordCount = Convert.ToInt32(strArr[1]);
						break;
					case "TPC":
						this.totalPageCount = Convert.ToInt32(strArr[1]);
						break;
					case "RCPP":
						this.recordCountPerPage = Convert.ToInt32(strArr[1]);
						break;
					case "CPN":
						this.curPageNo = Convert.ToInt32(strArr[1]);
						break;
					case "CPRC":
						this.curPageRecordCount = Convert.ToInt32(strArr[1]);
						break;
					case "MRC":
						this.maxRecordCount = Convert.ToInt32(strArr[1]);
						break;
				}
			}
			
		}

		public PageAction Action
		{
			get{return action;}
		}

		public int JumpNo
		{
			get{return jumpNo;}
		}

		public int TotalDataRecordCount
		{
			set{totalDataRecordCount = value;}
			get{return this.totalDataRecordCount;}
		}

		public int TotalRecordCount
		{
			set{totalRecordCount = value;}
			get{return totalRecordCount;}
		}

		public int TotalPageCount
		{
			get{return totalPageCount;}
		}

		public int RecordCountPerPage
		{
			set{recordCountPerPage = value;}
			get{return recordCountPerPage;}
		}

		public int CurPageNo
		{
			get{return curPageNo;}
		}

		public int CurPageRecordCount
		{
			set{curPageRecordCount = value;}
			get{return curPageRecordCount;}
		}

		public int MaxRecordCount
		{
			set{
				if(value < 0)
					value = 0;
				maxRecordCount = value;}
			get{return maxRecordCount;}
		}        

		/// <summary>
		/// Only the computed position is cleared; page size, the data total, the maximum, the
		/// action and jumpNo are kept.
		/// </summary>
		public void Reset()
		{
            totalRecordCount = 0;
			totalPageCount = 0;
			curPageNo = 1;
			curPageRecordCount = 0;
        }

		public void SetAction(PageAction action,int jumpNo)
		{
			this.action = action;
			//jumpNo不能小于1,并且只有当Action==Pagejump时,才设置当前跳转页
			if ((action == PageAction.PageJump)&&(jumpNo > 0))
			{
				this.jumpNo = jumpNo;
			}
		}

		 
		public void SetAction(string strAction,int jumpNo)
		{

			
			// An unrecognised action string leaves the previous action in place.
			switch(strAction.ToUpper())
			{
				case "PAGEPRE":
					action = PageAction.PagePre;
					break;
				case "PAGEFIRST":
					action = PageAction.PageFirst;
					break;
				case "PAGENEXT":
					action = PageAction.PageNext;
					break;
				case "PAGELAST":
					action = PageAction.PageLast;
					break;
				case "PAGEJUMP":
					action = PageAction.PageJump;
					break;
				
			}

			//jumpNo不能小于1,并且只有当Action==Pagejump时,才设置当前跳转页
			if ((action == PageAction.PageJump)&&(jumpNo > 0))
			{
				this.jumpNo = jumpNo;
			}
		}

		public void ExecAction()
		{
			// recordCountPerPage must be nonzero. 45 records at 10 per page give 4 pages, the last
			// holding 45%10 = 5 records; 40 records give 4 full pages, because a zero remainder
			// means a full last page.
			totalPageCount = totalRecordCount/recordCountPerPage;
			if(totalRecordCount%recordCountPerPage != 0)
				totalPageCount ++;
			
			// A stored page beyond the new page count is pulled back to the last page; with no
			// records, both the page and its count end at 0.
			if (curPageNo > totalPageCount)
			{
				curPageRecordCount = totalRecordCount%recordCountPerPage;
				if(curPageRecordCount == 0 && totalRecordCount > 0)
					curPageRecordCount = recordCountPerPage;
				curPageNo = totalPageCount;
			}
			else
				curPageRecordCount = recordCountPerPage;

		

			switch(action)
			{
				case PageAction.PageJump:
					// A jump to the last page or beyond lands on the last page with its partial
					// count, e.g. jump 7 with 4 pages of 45 records gives page 4 with 5 records.
					if (jumpNo < totalPageCount)
					{
						curPageNo = jumpNo;
						curPageRecordCount = recordCountPerPage;
						break;
					}
					curPageNo = totalPageCount;
					curPageRecordCount = totalRecordCount % recordCountPerPage;
					if(curPageRecordCount == 0 && totalRecordCount > 0)
						curPageRecordCount = recordCountPerPage;
					break;
				case PageAction.PageNext:
					if (curPageNo < totalPageCount)
					{
						curPageNo ++;						
					}
					if (curPageNo == totalPageCount)
					{
						curPageRecordCount = totalRecordCount % recordCountPerPage;
						if(curPageRecordCount == 0 && totalRecordCount > 0)
							curPageRecordCount = recordCountPerPage;
					}
					else
						curPageRecordCount = recordCountPerPage;
					break;
				case PageAction.PagePre:
					if (curPageNo > 1)
					{
						curPageNo --;
					}
					if (curPageNo == totalPageCount)
					{
						curPageRecordCount = totalRecordCount % recordCountPerPage;
						if(curPageRecordCount == 0 && totalRecordCount > 0)
							curPageRecordCount = recordCountPerPage;
					}
					else
						curPageRecordCount = recordCountPerPage;
					break;
				case PageAction.PageFirst:
					curPageNo = 1;
					if (curPageNo == totalPageCount)
					{
						curPageRecordCount = totalRecordCount % recordCountPerPage;
						if(curPageRecordCount == 0 && totalRecordCount > 0)
							curPageRecordCount = recordCountPerPage;
					}
					else
						curPageRecordCount = recordCountPerPage;
					break;
				case PageAction.PageLast:
					curPageNo = totalPageCount;
					if(totalPageCount == 0)
					{
						curPageRecordCount = 0;
						break;
					}
					curPageRecordCount = totalRecordCount % recordCountPerPage;
					if(curPageRecordCount == 0 && totalRecordCount > 0)
						curPageRecordCount = recordCountPerPage;
					break;
			}
			return;
		}

		/// <summary>
		/// 根据 curPageNo 和 recordCountPerPage 得到当前页第一条数据的索引
		/// </summary>
		/// <returns></returns>
		public int GetRecordStart()
		{
			// Zero-based offset of the page's first record: page 3 at 10 per page starts at 20.
			// Page 0 (no records) gives 0.
			int iStart = 0;
			if(curPageNo <= 0)
			{
				return iStart;
			}

			iStart = (curPageNo-1) * recordCountPerPage;
			return iStart;
		}

		/// <summary>
		/// Uses the same keys the string constructor reads; the action and jump page are not
		/// included.
		/// </summary>
		override public string ToString()
		{
			string outString;
			outString = "MRC:" + maxRecordCount.ToString();
			outString += ";TDRC:" + totalDataRecordCount.ToString();
			outString += ";TRC:" + totalRecordCount.ToString();
			outString += ";TPC:" + totalPageCount.ToString();
			outString += ";RCPP:" + recordCountPerPage.ToString();
			outString += ";CPN:" + curPageNo.ToString();
			outString += ";CPRC:" + curPageRecordCount.ToString();
			outString += ";";
			
			return(outString);
		}

		
	} //!class PageIndex
}
