/*
 * Base for device discovery. It collects found device identities into a list without duplicates,
 * filters that list by the configured connection type, gathers errors, and parses address range
 * strings. ConnectionProperties must be set, through Initialize or its public setter, before
 * GetDeviceList runs, because the filter reads it. Subclasses add found devices through
 * AddDeviceList and errors through AddErrors. Stop only sets IsStop, and Initialize clears it
 * again.
 */
namespace SOLRELIO.Network
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using SOLRELIO.Common;
    using SOLRELIO.Util;
    using SOLRELIO.Core;

    /// <summary>
    /// Base Class for Device Finders
    /// </summary>
    public class DeviceFinderBase
    {
        #region Protected members

        /// <summary>
        /// Never assigned in this class, so GetCurrentPollDevice returns null unless a subclass
        /// sets it.
        /// </summary>
        protected string _CurrentPollDevice;

        /// <summary>
        /// _DeviceList
        /// </summary>
        protected DeviceIdentifierList _DeviceList;

        /// <summary>
        /// SOLRELIO Logger
        /// </summary>
        protected ILogger _Log;

        #endregion

        #region Properties

        protected bool IsStop { get; set; }

        public NamedProperties ConnectionProperties { get; set; }

        /// <summary>
        /// Is in progress
        /// </summary>
        public bool _IsInProgress { get; set; }

        /// <summary>
        /// Time Remaining
        /// </summary>
        public int TimeRemaining { get; set; }

        /// <summary>
        /// Error Collection
        /// </summary>
        public DiagnosticInfoCollection ErrorCollection { get; set; }

        /// <summary>
        /// Gets or sets the SOLRELIO Application info
        /// </summary>
        public IDPIApplication SOLRELIOApplication
        {
            get;
            set;
        }
        #endregion


        /// <summary>
        /// Initializes a new instance of the DeviceFinderBase class.
        /// </summary>
        /// <param name="application">solrelio application</param>
        /// <param name="logger">logger</param>
        public DeviceFinderBase(IDPIApplication application, ILogger logger)
        {
            _Log = logger;
            SOLRELIOApplication = application;

            IsStop = false;
            _IsInProgress = false;
            // In this class only AddDeviceList adds to the list, and Initialize does not clear it,
            // so earlier finds stay in it.
            _DeviceList = new DeviceIdentifierList();
            ErrorCollection = new DiagnosticInfoCollection();
        }


        #region Public Methods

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
            // Clears a previous Stop so a new search can run; the stored device list is kept.
            IsStop = false;
        }

        public virtual DeviceIdentifierList GetDeviceList()
        {
            DeviceIdentifierList deviceList = new DeviceIdentifierList();

            // Builds a new list holding only devices whose CONNECTION_TYPE matches the one in
            // ConnectionProperties; _DeviceList itself is left unchanged.
            foreach (DeviceIdentity device in _DeviceList)
            {
                if (device["CONNECTION_TYPE"] == ConnectionProperties["CONNECTION_TYPE"])
                {
                    deviceList.Add(device);
                }
            }

            return deviceList;
        }

        public virtual void Stop()
        {
            // Only sets the flag; this class never reads IsStop.
            IsStop = true;
        }

        #endregion


        #region Protected Methods

        protected void AddDeviceList(DeviceIdentity deviceIdentifier)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");

            if (deviceIdentifier != null)
            {
                // An identity is added only when no stored entry has both the same CONNECTION_TYPE
                // and the same ADDRESS.
                if (!CheckDeviceExist(deviceIdentifier))
                {
                    _DeviceList.Add(deviceIdentifier);
                }
            }
        }

        /// <summary>
        /// Check Device Exist
        /// </summary>
        /// <param name="deviceIdentifier">Device Identifier</param>
        /// <returns>True/False</returns>
        private bool CheckDeviceExist(DeviceIdentity deviceIdentifier)
        {
            // A linear scan, so each add costs time in proportion to the list size; null entries
            // are skipped.
            foreach (DeviceIdentity device in _DeviceList)
            {
                if (device != null)
                {
                    if (device["CONNECTION_TYPE"] == deviceIdentifier["CONNECTION_TYPE"] && device["ADDRESS"] == deviceIdentifier["ADDRESS"])
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns error information
        /// </summary>
        public DiagnosticInfoCollection GetErrors()
        {
            // Returns the collection that AddErrors appends to; it is created in the constructor,
            // but the public setter can replace it.
            return ErrorCollection;
        }

        protected void AddErrors(DiagnosticInfo diagnosticInfo)
        {
            ErrorCollection.Add(diagnosticInfo);
        }

        /// <summary>
        /// An empty hook for subclasses to override; nothing in this class calls it.
        /// </summary>
        protected virtual void FillDeviceInfo(DiagnosticInfo diagnosticInfo, DeviceIdentity deviceInfo)
        {
        }

        /// <summary>
        /// Turns a comma-separated list of single numbers and dash ranges into every integer they
        /// cover; for example "1,3-5" gives 1, 3, 4, 5. A null or empty input gives an empty list.
        /// </summary>
        public List<int> ParseAddressList(string address)
        {
            List<int> intValues = new List<int>();

            if (string.IsNullOrEmpty(address))
                return intValues;

            // Items are neither sorted nor deduplicated, so "3,1-3" gives 3, 1, 2, 3.
            string[] items = address.Split(',');

            if (items != null)
            {
                foreach (string item in items)
                {
                    string[] ranges = item.Split('-');

                    if (ranges != null)
                    {
                        int first = 0;
                        if (ranges.Count() > 0)
                        {
                            // A part that fails to parse becomes 0, so "x-3" yields 0, 1, 2, 3.
                            int.TryParse(ranges[0], out first);
                        }
                        else
                        {
                            first = -1;
                        }

                        int second = 0;
                        if (ranges.Count() > 1)
                        {
                            int.TryParse(ranges[1], out second);
                        }
                        else
                        {
                            // A lone number is a range of one: "7" sets first and second to 7.
                            second = first;
                        }

                        if (first == -1)
                            return intValues;

                        // When second is below first, as in "5-3", the loop never runs and that
                        // item adds nothing.
                        for (int i = first; i <= second; i++)
                        {
                            intValues.Add(i);
                        }
                    }
                }
            }

            return intValues;
        }

        #endregion
    }
}
