/*
 * Runs one analog output request selected by the operation definition's value: three fix cases and
 * three unfix cases, each bound to output index 0, 1 or 2. Fix cases read the widget's
 * FixmAnOutputTo entry, turn it into a number or into the release value, and pass it to
 * AOFixUnfixHelper.FixAnalogOutput. Unfix cases send the release value without reading the entry.
 * Each write's callback, on success, clears that entry's hot state and sets the result field,
 * which Execute then returns.
 */
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Runs one fix or unfix request for analog output 1, 2 or 3, chosen by the operation
    /// definition's value.
    /// </summary>
    class FixUnfixAnalogOutput : OperationBase, IOperation
    {
        /// <summary>
        /// One helper serves all six cases; the output index argument picks which analog output it
        /// acts on.
        /// </summary>
        AOFixUnfixHelper _loopHelper;
        /// <summary>
        /// Set from inside the write callbacks, so it is a field rather than a local.
        /// </summary>
        bool result;

        /// <summary>
        /// The same widget controller goes to the base and to the helper, so both act on one
        /// widget.
        /// </summary>
        public FixUnfixAnalogOutput(IWidgetController deviceDataConfiguration,
            ILogger logger) : base(deviceDataConfiguration, logger)
        {
            _loopHelper = new AOFixUnfixHelper(deviceDataConfiguration, logger);
            _Log = logger;
        }


        //Analog output : AOFixUnfixHelper
        private const int primaryOutput = 0;
        /// <summary>
        /// Index 1 is used by the mA2 cases and index 2 by the mA3 cases, as index 0 is by the mA1
        /// cases.
        /// </summary>
        private const int secondaryOutput = 1;
        private const int tertiaryOutput = 2;
        /// <summary>
        /// Writing 0 mA as the fix value releases the output, so a fix at exactly zero cannot be
        /// requested.
        /// </summary>
        private const int unfix = 0;

        /// <summary>
        /// FixAnalogOutput & UnFixAnalogOutput
        /// </summary>
        public bool Execute()
        {
            result = false;
            string name = OperationDefinition.Value;
            // A name that matches no case sends nothing, and Execute returns false.
            switch (name)
            {
                case "FixmA1Operation":
                    DataItem mA1 = _DeviceWidget.GetItem("FixmA1OutputTo");
                    // A missing entry or an entry with no value returns false before anything is
                    // written.
                    if (mA1 == null || mA1.Value == null)
                        return false;

                    // A requested value of "0" releases the output instead of fixing it at 0 mA.
                    if (mA1.Value.ToString() == "0")
                    {
                        _loopHelper.FixAnalogOutput(primaryOutput, unfix, callback =>
                            {
                                if (callback)
                                {
                                    // The hot item is cleared only on success, so a rejected entry
                                    // remains pending for the user to correct.
                                    _DeviceWidget.ClearHotItem("FixmA1OutputTo");
                                    result = true;
                                }
                            });
                    }
                    else
                    {
                        // Only the exact text "0" takes the release branch; "0.0" fails that test,
                        // parses to 0.0 here and is sent through this path instead.
                        double sourceValue;
                        // An unparsable value sends nothing, and Execute returns false.
                        if (double.TryParse(mA1.Value.ToString(), out sourceValue))
                        {
                            // An entry of "12.5" is parsed with the current culture and sent as
                            // 12.5 to output index 0.
                            _loopHelper.FixAnalogOutput(primaryOutput, sourceValue, callback =>
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixmA1OutputTo");
                                    result = true;
                                }
                            });
                        }
                    }
                    break;

                // Mirrors the mA1 case, reading FixmA2OutputTo and writing output index 1.
                case "FixmA2Operation":
                    DataItem mA2 = _DeviceWidget.GetItem("FixmA2OutputTo");
                    if (mA2 == null || mA2.Value == null)
                        return false;

                    if (mA2.Value.ToString() == "0")
                    {
                        _loopHelper.FixAnalogOutput(secondaryOutput, unfix, callback =>
                        {
                            if (callback)
                            {
                                _DeviceWidget.ClearHotItem("FixmA2OutputTo");
                               result = true;
                            }
                        });
                    }
                    else
                    {
                        double sourceValue;
                        if (double.TryParse(mA2.Value.ToString(), out sourceValue))
                        {
                            _loopHelper.FixAnalogOutput(secondaryOutput, sourceValue, callback =>
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixmA2OutputTo");
                                    result = true;
                                }
                            });
                        }
                    }
                    break;

                // Mirrors the mA1 case, reading FixmA3OutputTo and writing output index 2.
                case "FixmA3Operation":
                    DataItem mA3 = _DeviceWidget.GetItem("FixmA3OutputTo");
                    if (mA3 == null || mA3.Value == null)
                        return false;

                    if (mA3.Value.ToString() == "0")
                    {
                        _loopHelper.FixAnalogOutput(tertiaryOutput, unfix, callback =>
                        {
                            if (callback)
                            {
                                _DeviceWidget.ClearHotItem("FixmA3OutputTo");
                                result = true;
                            }
                        });
                    }
                    else
                    {
                        double sourceValue;
                        if (double.TryParse(mA3.Value.ToString(), out sourceValue))
                        {
                            _loopHelper.FixAnalogOutput(tertiaryOutput, sourceValue, callback =>
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixmA3OutputTo");
                                    result = true;
                                }
                            });
                        }
                    }
                    break;

                // Sends the release value without checking the entry, and on success clears
                // FixmA1OutputTo's hot state even if it held a pending value.
                case "UnFixmA1Operation":
                    _loopHelper.FixAnalogOutput(primaryOutput, unfix, callback =>
                    {
                        if (callback)
                        {
                            _DeviceWidget.ClearHotItem("FixmA1OutputTo");
                            result = true;
                        }
                    });
                    break;

                // Same as the mA1 unfix case, for output index 1 and FixmA2OutputTo.
                case "UnFixmA2Operation":
                    _loopHelper.FixAnalogOutput(secondaryOutput, unfix, callback =>
                    {
                        if (callback)
                        {
                            _DeviceWidget.ClearHotItem("FixmA2OutputTo");
                            result = true;
                        }
                    });
                    break;

                // Same as the mA1 unfix case, for output index 2 and FixmA3OutputTo.
                case "UnFixmA3Operation":
                    _loopHelper.FixAnalogOutput(tertiaryOutput, unfix, callback =>
                    {
                        if (callback)
                        {
                            _DeviceWidget.ClearHotItem("FixmA3OutputTo");
                            result = true;
                        }
                    });
                    break;
            }
            // The write callback may not have run yet, so this return value does not prove that
            // the device accepted this request. Result is reset to false at the start of each call.
            return result;

        }

    }
}
