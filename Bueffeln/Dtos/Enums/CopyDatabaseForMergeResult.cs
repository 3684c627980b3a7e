namespace Bueffeln.Dtos.Enums
{
	/// <summary>
	/// The numbers are explicit, so they stay stable if the members are reordered.
	/// </summary>
	public enum CopyDatabaseForMergeResult
{
	Success = 0,
	Failed = 1,
	// Another name for the same result.
	NotSuccess = Failed,
}

}
