namespace SOLRELIO.HART
{
	/// <summary>
	/// Defines the origin of the data.
	/// </summary>
	public enum DataSourceType
	{
		/// <summary>
		/// Data comes from a HART device.
		/// </summary>
		Device = 0,

		/// <summary>
		/// Static data is used in place of calling a HART device.
		/// This is primarily intended for configuration testing without an actual HART device present.
		/// </summary>
		Static = 2,

		/// <summary>
		/// Values are explicit and not consecutive; renumbering changes any integer cast or
		/// comparison.
		/// </summary>
		Reserved = 4
	}
}
