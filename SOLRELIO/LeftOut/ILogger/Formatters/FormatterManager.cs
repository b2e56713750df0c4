/*
 * Creates and tracks the formatters defined in the device configuration's "formatterSection".
 * Initialize builds one formatter per definition through the device's TypeLoader and Activator,
 * stores it under the definition name and subscribes to its OnInitialized. ReadFormatter,
 * ReadFormatters and ReadAll start initialization of formatters not yet initialized. Each
 * OnInitialized report raises OnAllFormattersReadComplete once no formatter is pending, then asks
 * the device to refresh formatted values. GetFormattedText formats through a named formatter or
 * falls back to ToString, Expire clears the initialized flags for a later re-read, and Dispose
 * unsubscribes and disposes each formatter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Network;
using System.Linq.Expressions;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
namespace SOLRELIO.Formatters
{
    public class FormatterManager : IFormatterManager, IDisposable
    {
        #region Variables
        private IDevice _Device;
        private ILogger _Log;
        /// <summary>
        /// Formatters keyed by definition name; Dispose sets this to null, after which the methods
        /// below log an error instead of using it.
        /// </summary>
        private Dictionary<string, IFormatter> _FormatterDictionary;
        private AllFormattersReadCompleteDelegate _OnAllFormatterReadComplete;
        #endregion

        #region Events

        #endregion

        #region Properties
        public event AllFormattersReadCompleteDelegate OnAllFormattersReadComplete
        {
            add { _OnAllFormatterReadComplete += value; }
            remove { _OnAllFormatterReadComplete -= value; }
        }
        #endregion

        #region Constrcutors
        public FormatterManager(IDevice device, ILogger logger)
        {
            _Device   = device;
            _Log      = logger;
            _FormatterDictionary = new Dictionary<string,IFormatter>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns false when the device, its configuration or the section is missing; otherwise it
        /// returns true unless a new definition fails to build. Null definitions are logged and
        /// skipped without changing the result. Names already present are skipped, so calling again
        /// only adds new definitions.
        /// </summary>
        public bool Initialize()
        {
            bool success = false;
            if (_Device == null || _Device.FDADeviceConfiguration == null)
            {
                _Log.Error("FormatterManager :: InitializeFormatters : Failed to initialize Formatter, FDADeviceConfiguration pointer is null");
                return success;
            }

            SOLRELIO.Configuration.Section groupSection = _Device.FDADeviceConfiguration.GetSection("formatterSection"); 
            if (groupSection == null)
            {
                _Log.Error("FormatterManager :: InitializeFormatters : Failed to initialize Formatter, error getting formatter or not defined");
                return success;
            }

            success = true;
            foreach (FormatterDefinition formatterDefinition in groupSection.Children)
            {
               
                if ( formatterDefinition == null)
                {
                    _Log.Info("FormatterManager :: InitializeFormatters : Failed to initialize a formatter, formatter Definition in null");
                    continue;
                }

                if(_FormatterDictionary.ContainsKey(formatterDefinition.Name))
                {
                    continue;
                }

                // The non-short-circuit &= keeps false after one failure while still building the
                // remaining definitions: true, false, true ends as false.
                success &= CreateFormatter(formatterDefinition);
            }

            return success;
        }

        /// <summary>
        /// Resolves the type from the definition's Type string and constructs it with device,
        /// definition and logger in that order, so the type needs a matching public constructor. A
        /// thrown constructor error is caught, and a type not implementing IFormatter yields null;
        /// both cases log and return false.
        /// </summary>
        private bool CreateFormatter(FormatterDefinition definition)
        {
            bool success = false;
            IFormatter formatter = null;

            if (_Device == null || _Device.TypeLoader == null)
            {
                _Log.Error(String.Format("FormatterManager :: InitializeFormatters : Failed to initialize a formatter {0}, TypeLoader is null", definition.Name));
                return success;
            }

            Type formatterInstanceType = _Device.TypeLoader.LoadType(definition.Type);

            if (formatterInstanceType == null)
            {
                _Log.Error(String.Format("FormatterManager :: InitializeFormatters : Failed to initialize a formatter Type for {0} and Type {1}", definition.Name, definition.Type));
                return success;
            }

            try
            {
                formatter = Activator.CreateInstance(formatterInstanceType, new object[] { _Device, definition, _Log }) as IFormatter;
            }
            catch (Exception e)
            {
                _Log.Exception(String.Format("FormatterManager :: InitializeFormatters : Failed to create Formatter Type instance for the type {0}", formatterInstanceType), e);
                return success;
            }

            if (formatter == null)
            {
                _Log.Error(String.Format("FormatterManager :: InitializeFormatters : Failed to create Formatter Type instance for the type {0}", formatterInstanceType));
                return success;
            }

            // Subscribing before any read lets each formatter's completion reach
            // OnFormatterInitialized.
            formatter.OnInitialized += new FormatterInitializedDelegate(OnFormatterInitialized);
            // Dictionary.Add throws on a duplicate name; Initialize checks ContainsKey first,
            // which also skips a second definition with the same name in one section.
            _FormatterDictionary.Add(definition.Name, formatter);
            success = true;

            return success;
        }

        /// <summary>
        /// Called once per formatter report: the all-complete event fires only when no formatter is
        /// pending, while the device refresh follows every report.
        /// </summary>
        private void OnFormatterInitialized()
        {
            if (_Device == null)
            {
                _Log.Error("FeatureManager::OnFeatureInitialized:Device is null, Failed to proceed");
                return;
            }

            if (IsAllFormatterRead() && _OnAllFormatterReadComplete != null)
            {
                _OnAllFormatterReadComplete();
            }
            if(_Device != null)
            {
                _Device.RefreshFormattedValue();
            }
        }

        /// <summary>
        /// True when no formatter has IsInitialized false, which includes an empty dictionary.
        /// </summary>
        private bool IsAllFormatterRead()
        {
            if (_FormatterDictionary == null)
            {

                _Log.Error("FormatterManager::IsAllFormatterRead:Failed to read all formatter, _FormatterDictionary is null");
                return false;
            }

            IFormatter pendingReadFormatter =
                _FormatterDictionary.Values.Where(F => !F.IsInitialized).FirstOrDefault();

            if (pendingReadFormatter != null)
            {
                return false;
            }

            return true;
            
        }

        /// <summary>
        /// Returns null, after logging why, for a missing dictionary, an empty name or an unknown
        /// name, so callers check for null rather than catch KeyNotFoundException.
        /// </summary>
        private IFormatter GetFormatter(string name)
        {
            if (_FormatterDictionary == null)
            {
                _Log.Error("FormatterManager :: GetFormatter : Failed to get formatter, formatter collection is null");
                return null;
            }

            if (String.IsNullOrEmpty(name))
            {
                _Log.Error("FormatterManager :: GetFormatter : Failed to get formatter, argument is null");
                return null;
            }

            if (!_FormatterDictionary.ContainsKey(name))
            {
                _Log.Error("FormatterManager :: GetFormatter : Failed to get formatter, Formatter is not initialized or not part of formatter section");
                return null;
            }

            return _FormatterDictionary[name];
        }

        /// <summary>
        /// Returns early only when the type name is empty and the value is also null; with just one
        /// of them missing it goes on. For example, an empty type with value 5 fails the lookup,
        /// logs, and returns "5".
        /// </summary>
        public String GetFormattedText(string formatterType, object value, string formatString)
        {
            string formattedText = String.Empty;

            if (String.IsNullOrEmpty(formatterType) && value == null)
            {
                _Log.Error("FormatterManager :: GetFormattedText : Failed to get formatter text, formatterType or value will be null");
                return formattedText;
            }

            IFormatter formatter = GetFormatter(formatterType);

            if (formatter != null)
            {
                formattedText = formatter.Format(value, formatString);
            }
            else
            {
                formattedText = value == null ? String.Empty : value.ToString();
                _Log.Error(string.Format("FormatterManager :: GetFormatterText : Failed to get formatter for the formatterType {0}", formatterType));
            }

            return formattedText;
        }

        public void ReadFormatter(string formatterName)
        {
            if (String.IsNullOrEmpty(formatterName))
            {
                _Log.Error("FormatterManager::ReadFormatters:Argument is null, failed to read the formatter");
                return;
            }

            IFormatter formatter = GetFormatter(formatterName);
            if (formatter == null)
            {
                _Log.Error("FormatterManager::ReadFormatters:Failed to read formatter, either formatter is not initialized or not defined in formatter sections");
                return;
            }

            // A formatter already initialized is left alone; a started one reports completion
            // through OnInitialized.
            if (!formatter.IsInitialized)
            {
                formatter.InitializeFormatter();
            }
        }

        /// <summary>
        /// A null list is logged and ignored; each name goes through ReadFormatter, which logs and
        /// skips empty or unknown names.
        /// </summary>
        public void ReadFormatters(List<string> formatters)
        {
            if (formatters == null)
            {
                _Log.Error("FormatterManager::ReadFormatters:Argument is null, failed to read the formatters");
                return;
            }

            foreach (string formatterName in formatters)
            {
                ReadFormatter(formatterName);
            }
        }

        public void ReadAll()
        {
            if (_FormatterDictionary == null )
            {
                _Log.Error("FormatterManager:ReadAll:Failed to read all features, FeatureDictionary is null");
                return;
            }

            foreach (string name in _FormatterDictionary.Keys)
            { 
                if (String.IsNullOrEmpty(name))
                { 
                    continue; 
                }

                ReadFormatter(name);
            }

            // An empty dictionary also counts as complete, so the event is raised even when no
            // formatter exists.
            if (_FormatterDictionary.Count == 0 || IsAllFormatterRead() )
            {
                if (_OnAllFormatterReadComplete != null)
                { 
                    _OnAllFormatterReadComplete(); 
                }
            }
        }

        /// <summary>
        /// Only clears the flags; nothing is re-read until ReadFormatter, ReadFormatters or ReadAll
        /// runs again.
        /// </summary>
        public void Expire()
        {
            if (_FormatterDictionary == null)
            {
                _Log.Error("FormatterManaager::Expire:Failed to expire the formatters, FormatterDictionary is null");
                return;
            }

            foreach (IFormatter formatter in _FormatterDictionary.Values)
            {
                if (formatter != null)
                { 
                    formatter.IsInitialized = false; 
                }
            }
        }
        #endregion

        #region Dispose Pattern
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Afterwards the dictionary and device are null, so a later Initialize fails its device
        /// check and returns false.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {

                if (_FormatterDictionary != null)
                {
                    var itrFormatterDictionary = _FormatterDictionary.GetEnumerator();

                    while (itrFormatterDictionary.MoveNext())
                    {
                        IFormatter formatter = itrFormatterDictionary.Current.Value;
                        if (formatter != null)
                        {
                            // A new delegate for the same method and target compares equal, so
                            // this removes the handler added in CreateFormatter.
                            formatter.OnInitialized -= new FormatterInitializedDelegate(OnFormatterInitialized);
                            formatter.Dispose();
                            formatter = null;
                        }
                    }
                    _FormatterDictionary.Clear();
                    _FormatterDictionary = null;
                }

                if (_Device != null)
                {
                    _Device = null;
                }
            }

        }

        #endregion
    }
}
