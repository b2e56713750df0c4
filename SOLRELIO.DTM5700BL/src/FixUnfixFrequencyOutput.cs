/*
 * Runs one of four fix or unfix operations on the two frequency outputs, chosen by the operation
 * definition's value, and delegates the device writes to FOFixUnfixHelper. Fix operations read the
 * widget's entry item for that output. The text "0" means unfix, and any other text that parses as
 * a double is written as the fixed value. FO2 uses the FO2FixedValue parameter and FO1 uses
 * FixedFrequency. A successful write clears the entry's hot item and sets the result field that
 * Execute returns.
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
    class FixUnfixFrequencyOutput : OperationBase, IOperation
    {
        /// <summary>
        /// One helper built from the same controller serves all four cases.
        /// </summary>
        FOFixUnfixHelper _loopHelper;
        /// <summary>
        /// Set to true only by the write callbacks below, on success.
        /// </summary>
        bool result;

        public FixUnfixFrequencyOutput(IWidgetController deviceDataConfiguration,
            ILogger logger) : base(deviceDataConfiguration, logger)
        {
            _loopHelper = new FOFixUnfixHelper(deviceDataConfiguration);
            _Log = logger;
        }


        /// <summary>
        /// FixFrequencyOutput & UnFixFrequencyOutput
        /// </summary>
        public bool Execute()
        {
            // An operation name outside the four cases writes nothing and returns the current
            // result.
            string name = OperationDefinition.Value;
            switch (name)
            {
                case "FixFO2Operation":
                    DataItem fo2 = _DeviceWidget.GetItem("FixFO2OutputTo");
                    if (fo2 == null || fo2.Value == null)
                        return false;

                    // The check is on the text, so "0" unfixes while "0.0" fails it and goes
                    // through FixFO with the value 0.0.
                    if (fo2.Value.ToString() == "0")
                    {
                        _loopHelper.UnFixFO("FO2FixedValue",
                          callback =>
                          {
                              if (callback)
                              {
                                  _DeviceWidget.ClearHotItem("FixFO2OutputTo");
                                  result = true;
                              }
                          });
                    }
                    else
                    {
                        double sourceValue;
                        // Text that does not parse as a double leaves the switch without any
                        // write.
                        if (double.TryParse(fo2.Value.ToString(), out sourceValue))
                        {
                            _loopHelper.FixFO("FO2FixedValue", sourceValue,
                            callback =>
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixFO2OutputTo");
                                    result = true;
                                }
                            });
                        }
                    }
                    break;

                case "FixFO1Operation":
                    DataItem fo1 = _DeviceWidget.GetItem("FixFO1OutputTo");
                    if (fo1 == null || fo1.Value == null)
                        return false;

                    if (fo1.Value.ToString() == "0")
                    {
                        _loopHelper.UnFixFO("FixedFrequency",
                         callback =>
                         {
                             if (callback)
                             {
                                 _DeviceWidget.ClearHotItem("FixFO1OutputTo");
                                 result = true;
                             }
                         });
                    }
                    else
                    {
                        double sourceValue;
                        if (double.TryParse(fo1.Value.ToString(), out sourceValue))
                        {
                            _loopHelper.FixFO("FixedFrequency", sourceValue,
                            callback =>
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixFO1OutputTo");
                                    result = true;
                                }
                            });
                        }
                    }
                    break;

                // The unfix cases write 0 without reading the entry item, and clear the same hot
                // item as the matching fix case.
                case "UnFixFO2Operation":
                    _loopHelper.UnFixFO("FO2FixedValue",
                                         callback =>
                                         {
                                             if (callback)
                                             {
                                                 _DeviceWidget.ClearHotItem("FixFO2OutputTo");
                                                 result = true;
                                             }
                                         });
                    break;

                case "UnFixFO1Operation":
                    _loopHelper.UnFixFO("FixedFrequency",
                                         callback =>
                                         {
                                             if (callback)
                                             {
                                                 _DeviceWidget.ClearHotItem("FixFO1OutputTo");
                                                result = true;
                                             }
                                         });
                    break;
            }
            // Returns the field's value at this point; the write callbacks above are where it
            // becomes true.
            return result;
        }
    }
}
