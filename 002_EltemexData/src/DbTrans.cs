/*
 * Groups the DbAccess objects of several IDbAccess holders, so one call begins, commits or rolls
 * back a transaction on each of them in the order they were added.
 */
using System;
using System.Collections ;
using System.Data ;
using System.Data.SqlClient;

namespace Eltemex.Data
{
	/// <summary>
	/// Summary description for DbTrans.
	/// </summary>
	public class DbTrans
	{
		private System.Collections.ArrayList dbSet = new System.Collections.ArrayList();
		public DbTrans(params IDbAccess[] dbAry)
		{
			// An empty argument list leaves the set empty, and every other entry is added as
			// given, with no duplicate check.
			if(dbAry.Length <=0)	return ;
			for(int i=0;i < dbAry.Length ;i ++)
			{
				dbSet.Add(dbAry[i].GetDbAccess());
			}
		}

		public void AddDbAccess(IDbAccess db)
		{
			// A DbAccess already present, compared with Equals, is not added again.
			for(int i=0;i<dbSet.Count;i++)
			{
				if(dbSet[i].Equals(db.GetDbAccess()))
					return ;
			}
			dbSet.Add(db.GetDbAccess());

		}
		/// <summary>
		/// 开始事务
		/// </summary>
		public void Begin()
		{
			foreach(DbAccess db in dbSet)
				db.BeginTrans();
		}
		/// <summary>
		/// 开始事务
		/// </summary>
		/// <param name="iso">指定事务的锁定行为的常数</param>
		public void Begin(IsolationLevel iso)
		{
			foreach(DbAccess db in dbSet)
				db.BeginTrans(iso);
		}
        /// <summary>
        /// 开始事务
        /// </summary>
        /// <param name="iso">指定事务的锁定行为的常数</param>
        public void Begin(string iso)
        {
            foreach (DbAccess db in dbSet)
                db.BeginTrans(iso);
        }

        /// <summary>
        /// 事务回滚，所有数据库操作取消
        /// </summary>
		public void RollBack()
		{
			foreach(DbAccess db in dbSet)
				db.RollbackTrans();
		}

		/// <summary>
		/// 提交事务
		/// </summary>
		public void Commit()
		{
			// Commits run in list order; if one throws, the ones after it are not reached.
			foreach(DbAccess db in dbSet)
				db.CommitTrans();
		}
	}
}
