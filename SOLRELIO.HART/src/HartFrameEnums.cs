using System.Timers;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
	#region Enumerated types

	#region Hart Frame State
	/// <summary>
	/// This enum determines which step of a hart frame is being processed.
	/// </summary>
	public enum HartFrameState
	{
		/// <summary>
		/// The states follow the order of the fields in a HART frame, from preamble to check byte,
		/// and end at Ready once a frame is complete.
		/// </summary>
		None,

		/// <summary>
		/// Only relevant if the device is in Analog mode. The device can transmit preambles to establish the
		/// synchronization signal for the receive side.
		/// </summary>
		Preample,

		Delimiter,

		Address,

		Command,

		ByteCount,

		Status,

		Data,

		CheckByte,

		Ready,
	};
	#endregion

	#region HartDelimiter
	/// <summary>
	/// Short and long delimiters differ only in bit 0x80 (0x02 and 0x82, for example), so that bit
	/// tells the frame type; the low bits give the direction.
	/// </summary>
	public enum HartDelimiter : byte
	{
		// short frame
		BurstFrame = 0x01,
		MasterToSlave = 0x02,
		SlaveToMaster = 0x06,

		// long frame
		BurstFrameLong = 0x81,
		MasterToSlaveLong = 0x82,
		SlaveToMasterLong = 0x86,

		// masks
		ShortFrameMask = 0x07,
		/// <summary>
		/// Testing a delimiter against LongFrameMask picks out a long frame, and ShortFrameMask
		/// picks out the low three bits that say burst, master-to-slave or slave-to-master.
		/// </summary>
		LongFrameMask = 0x80
	};
	#endregion HartDelimiter

	#region HartMasterType
	/// <summary>
	/// The numbers are set explicitly, primary as 1 and secondary as 0, so the value can be used as
	/// a single master bit.
	/// </summary>
	public enum HartMasterType
	{
		/// <summary>
		/// Primary masters are the first to transmit on the network. The primary master will poll each
		/// secondary master (in the same wired network) according to a polling list received from the gateway.
		/// </summary>
		PrimaryMaster = 1,
		SecondaryMaster = 0,
	};
	#endregion HartMasterType
	#region HartFrameType
	public enum HartFrameType
	{
		Long,
		Short
	};
	#endregion HartFrameType
	#region HartErrorCode
	/// <summary>
	/// Only NoError and a read failure are defined, so other failure kinds cannot be told apart
	/// using this code.
	/// </summary>
	public enum HartErrorCode
	{
		NoError = 0x00,
		READ_ERROR = 0x01
	};
	#endregion HartErrorCode
	#region NetworkUsageStatus
	/// <summary>
	/// The current status of the HART data link (physical layer).
	/// </summary>
	public enum NetworkUsageStatus
	{
		None = 0,

		/// <summary>
		/// The network is idle.
		/// </summary>
		Idle,

		/// <summary>
		/// The primary master is sending a message to a slave.
		/// </summary>
		PrimaryMasterToSlave,

		/// <summary>
		/// The secondary master is sending a message to a slave.
		/// </summary>
		SecondaryMasterToSlave,

		/// <summary>
		/// The slave is sending a response to the primary master.
		/// </summary>
		SlaveToPrimaryMaster,

		/// <summary>
		/// The slave is sending a response to the secondary master.
		/// </summary>
		SlaveToSecondaryMaster,

		/// <summary>
		/// The slave is sending a burst message to the primary master.
		/// </summary>
		BurstToPrimaryMaster,

		/// <summary>
		/// The slave is sending a burst message to the secondary master.
		/// </summary>
		BurstToSecondaryMaster,
	};
	#endregion NetworkUsageStatus
	#endregion Enumerated types
}
