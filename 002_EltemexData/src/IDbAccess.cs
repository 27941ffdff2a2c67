namespace Eltemex.Data{
	/// <summary>
	/// Implementers supply the DbAccess helper that callers use for database work.
	/// </summary>
	public interface IDbAccess {
		DbAccess GetDbAccess();
	}
} // End namespace
