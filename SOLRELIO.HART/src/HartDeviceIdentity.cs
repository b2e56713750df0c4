/*
 * Builds a HART device identity on the dictionary-backed DeviceIdentity, giving missing connection
 * values defaults and composing a DeviceID path.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

using SOLRELIO.Common;

namespace SOLRELIO.HART
{
    public class HartDeviceIdentity : DeviceIdentity
    {
        #region Constructors

        public HartDeviceIdentity(IDictionary<string, string> dictionary) 
            : base(dictionary)
        {
            Initialize();

            // library specific part
            base.DeviceType = "PhysicalDevice";
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Self created ID int value for checking.  Just to make sure there is no dupilcation
        /// </summary>
        public Int32 HartDeviceID
        {
            get
            {
                // Stored as a string in the identity dictionary, so the getter converts it back
                // with Convert.ToInt32.
                return Convert.ToInt32(this["HartDeviceID"]);
            }
            set
            {
                this["HartDeviceID"] = value.ToString();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Keys missing from the dictionary get -1 as a marker: no ADDRESS gives Address -1, and
        /// likewise for DEVICE_TYPE_CODE and VERSION.
        /// </summary>
        private void Initialize()
        {
            // in case of not available
            if(!this.ContainsKey("ADDRESS"))
            {
                this.Address = -1;
            }

            try
            {
                this.DeviceID = "device://" + Dns.GetHostName() + "/" + this.ConnectionType 
                                                                + "/" + this.Port
                                                                + "/" + this.Address;
            }
            catch(Exception ex)
            {
                Console.WriteLine("Cathch exception", ex);
            }


            // in case of not avaialbe (maybe in weither case)
            if (!this.ContainsKey("DEVICE_TYPE_CODE"))
            {
                this.DeviceTypeCode = -1;
            }

            if (!this.ContainsKey("VERSION"))
            {
                this.SoftwareRevision = -1;
            }

        }



        #endregion

    }
}
