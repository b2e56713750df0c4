using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
	/// <summary>
	/// HART data source with a settable device address.
	/// </summary>
	public interface IHartDataSource : IDataSource
	{
		int Address { get; set; }
	}

	#region HartConnection classes
	/// <summary>
	/// The type of connection that is in use.
	/// </summary>
	public enum HartConnectionType
	{
		/// <summary>
		/// Not yet set.
		/// </summary>
		NONE = 0,

		/// <summary>
		/// Real RS-485 connection.
		/// </summary>
		RS_485,

		/// <summary>
		/// Real BEL-202 connection.
		/// </summary>
		BEL_202,

		/// <summary>
		/// Fake RS-485 connection.
		/// </summary>
		RS_485_SIM,

		/// <summary>
		/// Fake BEL-202 connection.
		/// </summary>
		BEL_202_SIM
	};

	/// <summary>
	/// The protocol and physical layer used to reach the device.
	/// </summary>
	public enum ConnectionType
	{
		/// <summary>
		/// The order matters because the members take implicit values counting up from 0.
		/// </summary>
		MODBUS_RTU = 0,
		MODBUS_ASCII,
		MODBUS_SERVICE,
		HART_RS485,
		HART_BEL202
	};

	/// <summary>
	/// The type of address being used (depends on frame type and type of command).
	/// </summary>
	public enum HartAddressType
	{
		/// <summary>
		/// Short address (5 bits).
		/// </summary>
		Short,

		/// <summary>
		/// Long address (38 bits).
		/// </summary>
		Long,
	};

	/// <summary>
	/// The values are flag-like bit positions (0x00, 0x02, 0x04) and are not consecutive.
	/// </summary>
	public enum DataSourceType
	{
		Device = 0x00,
		Static = 0x02,
		Reserved = 0x04
	};

	#endregion

	public enum AccessType
	{
		Read,
		Write,
		ReadWrite
	}
}
