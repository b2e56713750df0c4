/*
 * Holds one request or reply as four header fields and an optional payload, and converts it to and
 * from bytes. Pack writes service code, class id, instance id and attribute id as 4-byte values at
 * offsets 0, 4, 8 and 12, then appends Data from offset 16; Unpack reads the same layout back.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.IO.Ports;
using SOLRELIO;

namespace SOLRELIO.EthernetIP
{
    public class EthernetIPFrame
    {
        private uint _serviceCode = 0;
        public uint ServiceCode
        {
            get { return _serviceCode; }
        }

        private uint _classId;
        public uint ClassId
        {
            get { return _classId; }
        }

        private uint _instanceId;
        public uint InstanceId
        {
            get { return _instanceId; }
        }

        /// <summary>
        /// Defaults to -1 and is kept signed, so the default packs as bytes FF FF FF FF.
        /// </summary>
        private int _attributeId = -1;
        public int AttributeId
        {
            get { return _attributeId; }
        }

        private byte[] _Data = null;
        public byte[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Service, class and instance are stored as uint, so a negative argument becomes a large
        /// unsigned value; for example, -1 becomes 4294967295.
        /// </summary>
        public EthernetIPFrame(int serviceCode, int classId, int instanceId, int attributeId=-1)
        {
            _classId = (uint)classId;
            _instanceId = (uint)instanceId;
            _attributeId = attributeId;
            _serviceCode = (uint)serviceCode;
        }

        public byte[] Pack()
        {
            // BitConverter uses the machine's byte order, so on a little-endian host class id 68
            // packs as 44 00 00 00. With no Data the frame is exactly 16 bytes.
            int totalLength = 16;
            if(Data != null)
                totalLength += Data.Length;
            byte[] packedData = new byte[totalLength];
            Array.Copy(BitConverter.GetBytes(ServiceCode), 0, packedData, 0, 4);
            Array.Copy(BitConverter.GetBytes(ClassId), 0, packedData, 4, 4);
            Array.Copy(BitConverter.GetBytes(InstanceId), 0, packedData, 8, 4);
            Array.Copy(BitConverter.GetBytes(AttributeId), 0, packedData, 12, 4);
            if (Data != null)
                Array.Copy(Data, 0, packedData, 16, Data.Length);

            return packedData;
        }

        public static EthernetIPFrame Unpack(byte[] frameArray)
        {
            // Needs at least 16 bytes, since BitConverter throws ArgumentException when fewer than
            // four bytes remain at an offset. An array of exactly 16 bytes gives a frame whose
            // Data stays null.
            uint serviceCode = BitConverter.ToUInt32(frameArray, 0);
            uint classId = BitConverter.ToUInt32(frameArray, 4);
            uint instanceId = BitConverter.ToUInt32(frameArray, 8);
            int attributeId = BitConverter.ToInt32(frameArray, 12);
            
            EthernetIPFrame frame = new EthernetIPFrame((int)serviceCode, (int)classId, (int)instanceId, attributeId);
            // The payload is taken from offset 16, after the header fields, so Data holds only
            // the payload. As a result, Unpack(Pack()) gives back the same Data.
            if (frameArray.Length > 16)
            {
                  frame.Data = new byte[frameArray.Length - 16];
                  Array.Copy(frameArray, 16, frame.Data, 0, frameArray.Length - 16);
            }
            return frame;
        }
    }
}
