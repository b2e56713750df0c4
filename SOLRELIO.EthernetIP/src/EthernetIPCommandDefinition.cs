/*
 * Configuration for EtherNet/IP commands: the service, class, instance and attribute codes read
 * from XML fields, plus request and reply tag collections. ExecuteCommand passes these four codes
 * to each frame. Two subclasses preset codes in their constructors: the assembly definition sets
 * service and class, and the identity definition sets all four.
 */
using System;

using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    [Serializable]
    public class EthernetIPCommandDefinition : CommandDefinition
    {
        /// <summary>
        /// Protected so subclass constructors can preset them; the parsed property setters write
        /// the same fields.
        /// </summary>
        protected int _serviceCode;
        protected int _classId;
        protected int _instanceId;
        protected int _attributeId;
        /// <summary>
        /// Both collections start empty rather than null.
        /// </summary>
        EthernetIPParameterTagCollection _Request = new EthernetIPParameterTagCollection();
        EthernetIPParameterTagCollection _Reply = new EthernetIPParameterTagCollection();

        #region Parsed Values

        [ConfigXMLField("serviceCode")]
        public int ServiceCode
        {
            get { return _serviceCode; }
            set { _serviceCode = value; }
        }

        [ConfigXMLField("classID")]
        public int ClassId
        {
            get { return _classId; }
            set { _classId = value; }
        }

        [ConfigXMLField("instanceID")]
        public int InstanceId
        {
            get { return _instanceId; }
            set { _instanceId = value; }
        }

        [ConfigXMLField("attributeID")]
        public int AttributeId
        {
            get { return _attributeId; }
            set { _attributeId = value; }
        }
        #endregion Parsed Values

        #region Public Properties

        public EthernetIPParameterTagCollection Request 
        {
            get { return _Request; }
            set { _Request = value; }
        }

        public EthernetIPParameterTagCollection Reply
        {
            get { return _Reply; }
            set { _Reply = value; }
        }

        #endregion Public Properties
    }

    [Serializable]
    public class EthernetIPAssemblyCommandDefinition : EthernetIPCommandDefinition
    {
        public EthernetIPAssemblyCommandDefinition()
            : base()
        {
            // Instance and attribute stay 0 unless configuration sets them.
            _serviceCode = 0x0E;
            _classId = 0x04;
        }
    }

    [Serializable]
    public class EthernetIPIdentityCommandDefinition : EthernetIPCommandDefinition
    {
        public EthernetIPIdentityCommandDefinition()
            : base()
        {
            // All four codes are fixed, so an identity definition needs no codes in its
            // configuration.
            _serviceCode = 0x01;
            _instanceId = 0x01;
            _attributeId = -1;
            _classId = 0x01;
        }
    }
}
