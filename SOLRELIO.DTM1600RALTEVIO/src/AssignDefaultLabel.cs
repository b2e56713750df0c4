/*
 * Resets a totalizer's or an inventory button's user-defined name to the device's default label.
 * Execute picks a pair of item names by matching the configured operation name. AssignValue then
 * blanks the user name, reads the device label and writes it into the user name. Both methods
 * share the res field: AssignValue sets it on each call, and Execute returns it.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Configuration;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class AssignDefaultLabel : OperationBase
    {
        /// <summary>
        /// Holds the result shared between Execute and AssignValue. It starts true, so an operation
        /// name that matches nothing returns whatever res last held, which is true on a fresh
        /// instance.
        /// </summary>
        private bool res = true;
        public AssignDefaultLabel(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {

            // Each check compares the full operation name. For
            // "UseDefaultTotalizer3LabelOperation", only the third block runs, copying
            // "Totalizer3Devicelabel" into "Totalizer3UserDefinedName".
            if (this.OperationDefinition.Name == "UseDefaultTotalizer1LabelOperation")
            {
                this.AssignValue("Totalizer1Devicelabel", "Totalizer1UserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultTotalizer2LabelOperation")
            {
                this.AssignValue("Totalizer2Devicelabel", "Totalizer2UserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultTotalizer3LabelOperation")
            {
                this.AssignValue("Totalizer3Devicelabel", "Totalizer3UserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultTotalizer4LabelOperation")
            {
                this.AssignValue("Totalizer4Devicelabel", "Totalizer4UserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultTotalizer5LabelOperation")
            {
                this.AssignValue("Totalizer5Devicelabel", "Totalizer5UserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultTotalizer6LabelOperation")
            {
                this.AssignValue("Totalizer6Devicelabel", "Totalizer6UserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultTotalizer7LabelOperation")
            {
                this.AssignValue("Totalizer7Devicelabel", "Totalizer7UserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultTotalizer7LabelOperation")
            {
                this.AssignValue("Totalizer7Devicelabel", "Totalizer7UserDefinedName");
            }
            // Inventory buttons 1 to 7 map onto totalizer items 8 to 14, so button 1 uses the
            // Totalizer8Inv items.
            if (this.OperationDefinition.Name == "UseDefaultInventory1ButtonLabelOperation")
            {
                this.AssignValue("Totalizer8InvDevicelabel", "Totalizer8InvUserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultInventory2ButtonLabelOperation")
            {
                this.AssignValue("Totalizer9InvDevicelabel", "Totalizer9InvUserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultInventory3ButtonLabelOperation")
            {
                this.AssignValue("Totalizer10InvDevicelabel", "Totalizer10InvUserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultInventory4ButtonLabelOperation")
            {
                this.AssignValue("Totalizer11InvDevicelabel", "Totalizer11InvUserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultInventory5ButtonLabelOperation")
            {
                this.AssignValue("Totalizer12InvDevicelabel", "Totalizer12InvUserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultInventory6ButtonLabelOperation")
            {
                this.AssignValue("Totalizer13InvDevicelabel", "Totalizer13InvUserDefinedName");
            }
            if (this.OperationDefinition.Name == "UseDefaultInventory7ButtonLabelOperation")
            {
                this.AssignValue("Totalizer14InvDevicelabel", "Totalizer14InvUserDefinedName");
            }
            // True when the matched copy succeeded, false when either of its writes failed.
            return res;
        }
        /// <summary>
        /// Clears, reads and rewrites: Userlabel is first set to a single space, then Devlabel is
        /// read as a string and written into Userlabel.
        /// </summary>
        private void AssignValue(string Devlabel, string Userlabel)
        {
            // If this blanking write fails, the device label is not read and res becomes false.
            var resl = this.Device.Write(Userlabel, " ");
            if (StatusCode.IsGood(resl))
            {
                var value = this.Device.ReadValue<string>(Devlabel);
                // res reflects this second write; the read has no status check of its own, so
                // whatever it returned is written.
                var reswrite = this.Device.Write(Userlabel, value);
                if (StatusCode.IsGood(reswrite))
                {
                    res = true;
                }
                else
                    res = false;


            }
            else
                res = false;
        }
    }
}
