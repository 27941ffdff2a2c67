/*
 * Declares the enums shared by the data layer: priority grades, the result codes that DbException
 * carries, stored-procedure return kinds, node types, record states, and the match and logic types
 * used in query conditions.
 */
namespace Eltemex.Data{
	public enum ImportantGrade {
		Lower,
		Normal,
		Higher,
		Super,
	}
	
	public enum TimeGrade{
		Lower,
		Normal,
		Higher,
		Super,
	}
	
	public enum DbResult {
		Successful,
		SystemError,
		SqlError,
		RecordExist,
		RecordNotExist,
		RecordHasModified,
		Unspecified,
	}
	
	public enum SpReturn {
		Empty,
		Param,
		DataSet,
		DataTable,
		DataReader,
	}
	
	/// <summary>
	/// Numbering starts at 1, so the default value 0 matches no member.
	/// </summary>
	public enum DataNodeType {
		DataForm = 1,
		DataList = 2,
		DataEnum = 3,
		DataParam = 4,
	}
	
	/// <summary>
	/// Unspecified is 0, so it is the value of an uninitialized field.
	/// </summary>
	public enum DbRecordState {
		Unspecified = 0,
		Origin      = 1,
		Modified    = 2,
		Updated     = 3,
	}
	
	/// <summary>
	/// 查询字段的匹配条件
	/// </summary>
	public enum MatchType {
		Equal,
		Like,
		Greater,
		Less,
	}
	
	/// <summary>
	/// 查询条件之间的逻辑关系
	/// </summary>
	public enum LogicType {
		And,
		Or,
	}
	
} // End namespace
