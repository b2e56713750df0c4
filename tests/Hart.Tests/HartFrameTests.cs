/*
 * Packs a long-address HART request, checks its exact bytes and unpacks it again, then checks that
 * one flipped bit is caught by the check byte. The first two tests share PackWriteFrame. The third
 * builds a command from an XML file in the host's bin folder and writes through a channel on which
 * every call throws, expecting an error status.
 */
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.HART;
using SOLRELIO.Network;
using Xunit;

namespace Hart.Tests
{
    public class HartFrameTests
    {
        private static byte[] PackWriteFrame()
        {
            HartFrame frame = new HartFrame(HartFrameType.Long);
            frame.Delimiter = HartDelimiter.MasterToSlaveLong;
            frame.PreampleCount = 5;
            frame.MasterType = HartMasterType.PrimaryMaster;
            frame.ManufactureID = 0x26;
            frame.DeviceTypeCode = 81;
            frame.DeviceID = 0x123456;
            frame.Command = 18;
            frame.Data = new byte[] { 1, 2, 3 };
            return frame.Pack(HartMasterType.PrimaryMaster);
        }

        [Fact]
        public void LongFrameIsPackedAndReadBack()
        {
            byte[] bytes = PackWriteFrame();

            // After five 0xFF preambles come: delimiter 0x82; 0x26 with the primary master bit
            // 0x80, giving 0xA6; device type 81; the three ID bytes; command 18; byte count 3; the
            // data; and 0x14, the XOR of every byte from the delimiter to the last data byte.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x82, 0xA6, 81, 0x12, 0x34, 0x56, 18, 3, 1, 2, 3, 0x14 }, bytes);

            HartFrame read = new HartFrame();
            // Unpack takes the frame from the delimiter on, so the five preambles are skipped.
            read.Unpack(bytes.Skip(5).ToArray());
            Assert.False(read.CheckSumError);
            Assert.True(read.IsLongAddress);
            Assert.True(read.IsResponseToPrimaryMaster);
            Assert.Equal(0xA651123456, read.Address);
            Assert.Equal(18, read.Command);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Data);
        }

        [Fact]
        public void DamagedFrameReportsCheckByteError()
        {
            byte[] bytes = PackWriteFrame().Skip(5).ToArray();
            // Index 9 is the data byte 2; flipping 0x10 makes it 0x12, so the XOR of the frame no
            // longer matches the stored 0x14.
            bytes[9] ^= 0x10;

            HartFrame read = new HartFrame();
            read.Unpack(bytes);

            Assert.True(read.CheckSumError);
        }

        /// <summary>
        /// A channel whose line fails: every call throws.
        /// </summary>
        private sealed class FailingLine : RealProxy
        {
            public FailingLine() : base(typeof(IChannel)) { }

            public override IMessage Invoke(IMessage msg)
            {
                // The exception is rethrown through the transparent proxy, so any IChannel call
                // the command makes throws IOException.
                return new ReturnMessage(new IOException("HART line lost"), (IMethodCallMessage)msg);
            }
        }

        [Fact]
        public void RegisterSelectionWriteIsBadWhenTheLineFails()
        {
            HartTestHost host = new HartTestHost();
            HartConfiguration configuration = new HartConfiguration(Path.Combine(HartTestHost.BinFolder, "HartTestModbusCommands.xml"), host.TypeLoader, host.Log);
            configuration.Initialize();
            ReadModbusOverHartCommand command = new ReadModbusOverHartCommand(new HartDataSource(host.Log), configuration.CommandTagCollection["ReadModbusDataValue"],
                                                                              configuration, (IChannel)new FailingLine().GetTransparentProxy(), host.Log);
            ItemResult result;
            DiagnosticInfo diagnosticInfo;

            Assert.True(StatusCode.IsError(command.Write(new OperationContext(), new ItemValue("ModbusStartingAddress") { Value = 441 }, out result, out diagnosticInfo)));
        }
    }
}
