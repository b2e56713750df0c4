/*
 * Handles the frequency output 1 page, where the SetFrequencyOutputScaling item decides between
 * moving on to Channel D and going through the FO1 scaling method option flow. Enter sets that
 * item to false, so the scaling option flow is taken unless the user changes it. In OnNext, true
 * leads to ChannelDFlow or ChannelDNotLicensedFlow and clears hot items; false adds
 * IOFO1ScalingMethodOptionFlow. Nothing is written to the device on this page.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL {
    /// <summary>
    /// This class is used to handle Option selection related process for IO Frequency Input : FO1
    /// </summary>
    internal class IOFrequencyOutput1Page : MethodPage {
        #region Constructor(s)

        public IOFrequencyOutput1Page(ILogger logger) : base(logger) {
            _Log = logger;
        }

        #endregion

        public override void Enter() {
            // base.Enter runs first. A missing controller only logs, and the item is not reset.
            base.Enter();
            if (Controller == null) {
                _Log.Error("IOFrequencyOutput1Page :: Enter : verification is failed.");
                return;
            }
            DataItem setOutputScaling = Controller.GetItem("SetFrequencyOutputScaling");
            if (setOutputScaling != null) {
                // The item is set to false each time Enter runs, whatever the user chose before.
                setOutputScaling.SetValue(false);
            }
            else {
                _Log.Error("IOFrequencyOutput1Page :: Enter : SetFrequencyInputScaling  value is Null");
            }
        }

        /// <summary>
        /// This method HAndles OnNext event. 
        /// </summary>
        /// <param name="callback"> a LoadNextCallBack delegate method </param>
        public override void OnNext(LoadNextCallback callback) {
            // If any of these objects is missing, the method logs and returns without callback.
            if (Controller == null || Controller.Device == null || Wizard == null) {
                _Log.Error("IOFrequencyOutput1Page :: OnNext :Verification value is Null");
                return;
            }
            DataItem setOutputScaling = Controller.GetItem("SetFrequencyOutputScaling");
            // A null item or value logs and returns without callback, so the wizard stays here.
            if (setOutputScaling == null || setOutputScaling.Value == null)  {
                _Log.Error("IOFrequencyOutput1Page :: OnNext :SetFrequencyOutputScaling value is Null");
                return;
            }
            // The value is read with Convert.ToBoolean. For example, true with IsChannelDLicensed
            // enabled gives ChannelDFlow.
            if (Convert.ToBoolean(setOutputScaling.Value)) {
                if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed")) {
                    Wizard.AddMethodPath("ChannelDFlow");
                    // Hot items are cleared on both Channel D branches but not on the scaling
                    // option branch, where pending edits remain.
                    Controller.ClearAllHotItems();
                }
                else {
                    Wizard.AddMethodPath("ChannelDNotLicensedFlow");
                    Controller.ClearAllHotItems();
                }
            }
            else {
                Wizard.AddMethodPath("IOFO1ScalingMethodOptionFlow");
            }
            // callback runs at once for all three branches, because nothing here waits for the
            // device.
            callback();
        }

        /// <summary>
        /// This method is used to handle OnCancel event
        /// </summary>
        /// <param name="callback">Callback object</param>
        public override void OnCancel(LoadCancelCallback callback) {
            base.OnCancel(callback);
            // Unlike the AOC pages, which only swap the current path, cancel here sets
            // IsCustomMethodAbort and clears every page before adding CancelFlow.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
