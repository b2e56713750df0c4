namespace SOLRELIO.HART
{
	/// <summary>
	/// Implicit values 0, 1, 2; inserting a member renumbers those after it.
	/// </summary>
	public enum AccessType
	{
		/// <summary>
		/// Read only.
		/// </summary>
		Read,
		/// <summary>
		/// Write only.
		/// </summary>
		Write,
		/// <summary>
		/// Read and write
		/// </summary>
		ReadWrite
	}
}
