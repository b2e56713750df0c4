/*
 * Base for device discovery: subclasses collect found identities into a shared list through
 * AddDeviceList, which drops entries matching an existing connection type and address, and record
 * failures with AddErrors. Initialize stores the connection properties and clears the stop flag,
 * Stop sets it, and GetDeviceList returns only entries whose connection type matches the current
 * properties. ParseAddressList expands comma-separated addresses and dash ranges into integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Core;

namespace SOLRELIO.Network
{
    public class DeviceFinderBase
    {
        #region Attributes

        /// <summary>
        /// Returned by GetCurrentPollDevice; only subclasses assign it.
        /// </summary>
        protected string _CurrentPollDevice;
        /// <summary>
        /// Accumulates every identity added across scans; nothing here removes entries.
        /// </summary>
        protected DeviceIdentifierList _DeviceList;

        protected ILogger _Log;
        #endregion

        public DeviceFinderBase(IDPIApplication application, ILogger logger)
        {
            _Log = logger;
            SOLRELIOApplication = application;
            IsStop = false;
            _IsInProgress = false;
            _DeviceList = new DeviceIdentifierList();
            ErrorCollection = new DiagnosticInfoCollection();
        }

        #region Properties
        /// <summary>
        /// Cleared by Initialize and set by Stop; this class itself never reads it.
        /// </summary>
        protected bool IsStop { get; set; }

        public NamedProperties ConnectionProperties { get; set; }

        public bool _IsInProgress { get; set; }

        public int TimeRemaining { get; set; }

        public DiagnosticInfoCollection ErrorCollection { get; set; }

        public IDPIApplication SOLRELIOApplication { get; set; }
        #endregion

        public virtual string GetCurrentPollDevice()
        {
            return _CurrentPollDevice;
        }

        public virtual bool IsInProgress()
        {
            return _IsInProgress;
        }

        public virtual void Initialize(NamedProperties connectionProperties)
        {
            ConnectionProperties = connectionProperties;
            IsStop = false;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without affecting the stored one;
        /// ConnectionProperties must be set first whenever the stored list is non-empty.
        /// </summary>
        public virtual DeviceIdentifierList GetDeviceList()
        {
            DeviceIdentifierList deviceIdList = new DeviceIdentifierList();

            foreach (DeviceIdentity deviceIdentifier in _DeviceList)
            {
                if (deviceIdentifier["CONNECTION_TYPE"] == this.ConnectionProperties["CONNECTION_TYPE"])
                    deviceIdList.Add(deviceIdentifier);
            }
            return deviceIdList;
        }

        public virtual void Stop()
        {
            IsStop = true;
        }

        /// <summary>
        /// Keeps the first identity for each connection type and address pair; later ones with the
        /// same pair are ignored even if other keys differ.
        /// </summary>
        protected void AddDeviceList(DeviceIdentity deviceIdentifier)
        {
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");

            if (deviceIdentifier != null && CheckDeviceExist(deviceIdentifier) == false)
            {
                _DeviceList.Add(deviceIdentifier);
            }
        }

        private bool CheckDeviceExist(DeviceIdentity deviceIdentifier)
        {
            foreach (DeviceIdentity listDeviceInfo in _DeviceList)
            {
                if (listDeviceInfo != null &&
                    listDeviceInfo["CONNECTION_TYPE"] == deviceIdentifier["CONNECTION_TYPE"] &&
                    listDeviceInfo["ADDRESS"] == deviceIdentifier["ADDRESS"])
                {
                    return true;
                }
            }
            return false;
        }

        public DiagnosticInfoCollection GetErrors()
        {
            return ErrorCollection;
        }

        protected void AddErrors(DiagnosticInfo diagnosticInfo)
        {
            ErrorCollection.Add(diagnosticInfo);
        }


        protected virtual void FillDeviceInfo(DiagnosticInfo diagnosticInfo, DeviceIdentity deviceInfo)
        {

        }

        /// <summary>
        /// Example: 1,3-5 gives 1, 3, 4, 5; duplicates such as 1,1-2 are kept, giving 1, 1, 2.
        /// </summary>
        public List<int> ParseAddressList(string address)
        {
            List<int> addressList = new List<int>();
            if (string.IsNullOrEmpty(address))
            {
                return addressList;
            }

            string[] multipleAddress = address.Split(',');

            if (multipleAddress != null)
            {
                foreach (string singleAddress in multipleAddress)
                {
                    // Only the first two dash pieces are used, so 1-2-3 behaves as 1-2.
                    string[] srAddress = singleAddress.Split('-');

                    if (srAddress != null)
                    {
                        int rangeStart = 0;
                        if (srAddress.Count() > 0)
                        {
                            // An unparsable or empty start becomes 0 because TryParse writes 0 on
                            // failure, so x-3 and -3 both give 0 to 3.
                            int.TryParse(srAddress[0], out rangeStart);
                        }
                        else
                        {
                            rangeStart = -1;
                        }

                        int rangeEnd = 0;
                        if (srAddress.Count() > 1)
                        {
                            // An unparsable or empty end becomes 0, so 7- adds nothing; a lone
                            // number such as 4 is used as both ends.
                            int.TryParse(srAddress[1], out rangeEnd);
                        }
                        else
                        {
                            rangeEnd = rangeStart;
                        }
                        if (rangeStart == -1)
                        {
                            return addressList;
                        }

                        // A start greater than the end, such as 5-2, adds nothing.
                        for (int i = rangeStart; i <= rangeEnd; i++)
                        {

                            addressList.Add(i);
                        }
                    }
                }
            }
            return addressList;
        }
    }
}
