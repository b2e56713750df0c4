/*
 * Reads up to four integer codes from the device in one low-priority asynchronous read, stores
 * them in fields, and keeps them current through change events on device variables attached inside
 * the read callback. IsFeatureEnabled maps each query name to a comparison on those fields, with
 * the board code gating the gas and fork subtype checks. The fields are written by the read
 * callback and the change handlers and read by queries, so results depend on what has arrived so
 * far. InitializeFeature must run before queries give anything but false.
 */
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using System;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Derives the fitted option board, gas measurement type, fork type and interface type from
    /// device values, and answers name-based queries about them.
    /// </summary>
    public class OrionDeviceTypeFeature : FeatureBase, IFeature, IDisposable
    {

        /// <summary>
        /// -1 means the value has not been read yet; it matches no case in IsFeatureEnabled, so
        /// every query reports false until a value arrives.
        /// </summary>
        private int OutputOptionBoard = -1;
        /// <summary>
        /// These three fields share the -1 convention. GasMeasurementType only matters while the
        /// board code is 21, and ForkType only while it is 22.
        /// </summary>
        private int GasMeasurementType = -1;
        private int ForkType = -1;
        private int InterfaceType = -1;


        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="name">Feature name</param>
        /// <param name="value">Feature value</param>
        /// <param name="device">Device</param>
        /// <param name="logger">Logger</param>
        public OrionDeviceTypeFeature(string name, string value, IDevice device, ILogger logger)
            : base(name, value, device, logger)
        {
        }

        /// <summary>
        /// <see cref="IFeature.InitializeFeature"/>
        /// </summary>
        public override void InitializeFeature()
        {
            _Log.Info("Entering : OrionDeviceTypeFeature :: Initialize");


            ItemCollection dataCollection = new ItemCollection();
            // With no device, nothing is read, and initialization is never marked done.
            if (_Device == null)
                return;
            // An item is added only when the device configuration has a tag for it, so an absent
            // item is never read and its field stays -1 until its variable raises a change. If no
            // tag exists, the read is issued with an empty collection.
            if (_Device.FDADeviceConfiguration.GetDataItemTag("OutputOptionBoard") != null)
            {
                dataCollection.Add(new Item("OutputOptionBoard"));
            }
            if (_Device.FDADeviceConfiguration.GetDataItemTag("GasMeasurementType") != null)
            {
                dataCollection.Add(new Item("GasMeasurementType"));
            }
            if (_Device.FDADeviceConfiguration.GetDataItemTag("ForkType") != null)
            {
                dataCollection.Add(new Item("ForkType"));
            }
            if (_Device.FDADeviceConfiguration.GetDataItemTag("InterfaceType") != null)
            {
                dataCollection.Add(new Item("InterfaceType"));
            }

            // The read completes later on the callback, so this method returns and logs its exit
            // before any field is set.
            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Low }, dataCollection,
                new DeviceReadCallback(delegate(ReadResponse readResponse)
                {
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null)
                    {
                        UpdateResult(readResponse.ResultCollection);
                    }
                    else
                    {
                        _Log.Error("OrionDeviceTypeFeature :: Initialize : feature read failed.");
                    }
                    // These run whether or not the read succeeded, so after a failed read
                    // listeners are told the feature changed while every field may still be -1.
                    _IsInitialized = true;
                    // The change notification fires before the handlers below are attached, so a
                    // query made from a listener sees only the values from the read.
                    this.OnFeatureChanged(_FeatureName);
                    // After the initial read, GasMeasurementType is tracked through the
                    // ELVABEXDeviceSelect variable and not the GasMeasurementType item.
                    IVariable gasMeasurementTypeContainer = _Device.GetOrCreateVariable("ELVABEXDeviceSelect");
                    if (gasMeasurementTypeContainer != null)
                    {
                        gasMeasurementTypeContainer.ValueChanged += new ValueChangedDelegate(gasMeasurementTypeValue_ValueChanged);
                    }
                    // Each subscription is made once per completed read callback; calling
                    // InitializeFeature again attaches the handlers a second time.
                    IVariable forkTypeContainer = _Device.GetOrCreateVariable("ForkType");
                    if (forkTypeContainer != null)
                    {
                        forkTypeContainer.ValueChanged += new ValueChangedDelegate(forkTypeValue_ValueChanged);
                    }
                    IVariable interfaceTypeContainer = _Device.GetOrCreateVariable("InterfaceType");
                    if (interfaceTypeContainer != null)
                    {
                        interfaceTypeContainer.ValueChanged += new ValueChangedDelegate(interfaceTypeValue_ValueChanged);
                    }

                    IVariable OutputOptionBoardContainer = _Device.GetOrCreateVariable("OutputOptionBoard");
                    if (OutputOptionBoardContainer != null)
                    {
                        OutputOptionBoardContainer.ValueChanged += new ValueChangedDelegate(outputOptionBoardValueContainer_ValueChanged);
                    }
                }));

            _Log.Info("Exiting : OrionDeviceTypeFeature :: Initialize");
        }

        #region Private Methods

        /// <summary>
        /// Convert.ToInt32 turns a null value into 0, so an item present with a null value sets its
        /// field to 0. For GasMeasurementType this makes IsOrionGasDensity report true when the
        /// board is 21.
        /// </summary>
        private void UpdateResult(ItemValueResultCollection dataCollection)
        {
            try
            {
                // The items are converted in order inside one try block, so a value that fails to
                // convert stops the items after it from being applied.
                if (dataCollection.Contains("OutputOptionBoard"))
                {
                    ItemValueResult dataResult = dataCollection["OutputOptionBoard"];
                    OutputOptionBoard = Convert.ToInt32(dataResult.Value);
                }
                if (dataCollection.Contains("GasMeasurementType"))
                {
                    ItemValueResult dataResult = dataCollection["GasMeasurementType"];
                    GasMeasurementType = Convert.ToInt32(dataResult.Value);
                }
                if (dataCollection.Contains("ForkType"))
                {
                    ItemValueResult dataResult = dataCollection["ForkType"];
                    ForkType = Convert.ToInt32(dataResult.Value);
                }
                if (dataCollection.Contains("InterfaceType"))
                {
                    ItemValueResult dataResult = dataCollection["InterfaceType"];
                    InterfaceType = Convert.ToInt32(dataResult.Value);
                }
            }
            catch (Exception generalException)
            {
                _Log.Error("OrionDeviceTypeFeature :: Initialize : Exception Captured in OrionDeviceFeatureType" + generalException);
            }
        }

        /// <summary>
        /// These handlers have no try block, so a value that fails to convert raises its exception
        /// into whoever raised the event.
        /// </summary>
        private void gasMeasurementTypeValue_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            
            // The null check keeps the last known code when the event carries no value, unlike
            // UpdateResult, where null becomes 0.
            if (args.Value != null)
            {
                // Convert.ToInt32 parses string values and rounds floating-point ones, so both "4"
                // and 4.0 store 4, while a non-numeric string throws.
                GasMeasurementType = Convert.ToInt32(args.Value);
            }
        }

        private void forkTypeValue_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            
            if (args.Value != null)
            {
                ForkType = Convert.ToInt32(args.Value);
            }
        }

        private void interfaceTypeValue_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                InterfaceType = Convert.ToInt32(args.Value);
            }
        }

        private void outputOptionBoardValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                OutputOptionBoard = Convert.ToInt32(args.Value);
            }
        }

        /// <summary>
        /// <see cref="IFeature.IsFeatureEnabled"/>
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool IsFeatureEnabled(string name)
        {
            bool retValue = false;

            // Names are matched exactly and case-sensitively. An unmatched name falls to the
            // default case and returns false.
            switch (name)
            {
                // Worked example: with OutputOptionBoard 21 and GasMeasurementType 4, OrionELVABEX
                // and IsOrionMolecularWeight are true, while OrionForks and every fork subtype are
                // false whatever ForkType holds.
                case "OrionELVABEX":
                    // Board codes: 21 selects the ELVABEX options, 22 selects the fork options, and 23
                    // selects CDM.
                    retValue = OutputOptionBoard == 21 ? true : false;
                    break;
                case "OrionForks":
                    retValue = OutputOptionBoard == 22 ? true : false;
                    break;
                case "OrionCDM":
                    retValue = OutputOptionBoard == 23 ? true : false;
                    break;
                case "IsOrionGasDensity":
                    // The subtype checks only apply when the matching board is fitted; on any
                    // other board they report false.
                    if (OutputOptionBoard == 21)
                        retValue = GasMeasurementType == 0 ? true : false;
                    break;
                case "IsOrionSpecificGravity":
                    if (OutputOptionBoard == 21)
                        retValue = GasMeasurementType == 1 ? true : false;
                    break;
                case "IsOrionRelativeDensity":
                    if (OutputOptionBoard == 21)
                        retValue = GasMeasurementType == 2 ? true : false;
                    break;
                // The gas codes tested are 0, 1, 2, 4 and 8, each by equality, so a value such as
                // 3 or 5 matches no gas subtype and all five report false.
                case "IsOrionMolecularWeight":
                    if (OutputOptionBoard == 21)
                        retValue = GasMeasurementType == 4 ? true : false;
                    break;
                case "IsOrionGasBasic":
                    if (OutputOptionBoard == 21)
                        retValue = GasMeasurementType == 8 ? true : false;
                    break;
                // With board 22 and ForkType -1, because no fork value has arrived, every fork
                // subtype reports false, as does any code other than 0, 1, 2, 4 or 8.
                case "IsOrionForkDensity":
                    if (OutputOptionBoard == 22)
                        retValue = ForkType == 0 ? true : false;
                    break;
                case "IsOrionVisconic":
                    if (OutputOptionBoard == 22)
                        retValue = ForkType == 1 ? true : false;
                    break;
                case "IsOrionViscomaster":
                    if (OutputOptionBoard == 22)
                        retValue = ForkType == 2 ? true : false;
                    break;
                // ForkType 4 selects this case only by exact equality. A value that combines
                // codes, such as 6, matches neither Viscomaster case.
                case "IsOrionViscomasterDynamic":
                    if (OutputOptionBoard == 22)
                        retValue = ForkType == 4 ? true : false;
                    break;
                case "IsOrionViscAquametro":
                    if (OutputOptionBoard == 22)
                        retValue = ForkType == 8 ? true : false;
                    break;
                // Interface codes are 0 for STP, 1 for analog and 2 for remote, independent of the
                // board.
                case "IsAnalogInterface":
                    // These three ignore OutputOptionBoard, so an interface answer is given even
                    // when no board value has been read.
                    retValue = InterfaceType == 1 ? true : false;
                    break;
                case "IsSTPInterface":
                    retValue = InterfaceType == 0 ? true : false;
                    break;
                case "IsRemoteInterface":
                    retValue = InterfaceType == 2 ? true : false;
                    break;
                default:
                    // Unknown names are logged at debug level only, so a misspelled query silently
                    // yields false.
                    _Log.Debug("OrionDeviceTypeFeature :: IsFeatureEnabled : Requested feature name" + name + " is not implemented");
                    break;
            }
            // Every query, matched or not, is logged with its result, which shows which name and
            // value a caller saw.
            _Log.Debug("OrionDeviceTypeFeature :: IsFeatureEnabled : Is Feature Enabled for " + name + " result : " + retValue);
            return retValue;
        }

        #endregion

        #region IDispose
        /// <summary>
        /// Being an explicit interface implementation, this is reachable only through an
        /// IDisposable reference, and it passes straight to the base disposal.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
        }

        #endregion
    }
}
