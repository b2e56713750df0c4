/*
 * Turns the user's matrix choices into wizard paths when Next is pressed. OnNext reads nine data
 * items, multicurve_enter_matrix1 to multicurve_enter_matrix8 and multicurve_enter_End, in that
 * fixed order. For each one whose user value converts to true, it appends one mapping page path.
 * After all paths are queued, it clears the controller's hot items and bindable items and advances
 * the wizard, while OnCancel sends the wizard to CancelFlow instead.
 */
#region Using Directives
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;

#endregion

namespace SOLRELIO.OrionSGMBL
{
    class ReferredViscosityFluidSelectionMethod : MethodPage
    {
        public ReferredViscosityFluidSelectionMethod(ILogger logger)
           :
            base(logger)
        {

        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // This order fixes the order of the queued pages. For example, with matrix2, matrix5
            // and End true, the paths added are ReferralMatrixMappingPage1,
            // ReferralMatrixMappingPage4 and ReferralMatrixEndPage. Page numbers start at 0, so
            // matrixN maps to page N-1.
            string[] arrLabels = new string[] { "multicurve_enter_matrix1","multicurve_enter_matrix2","multicurve_enter_matrix3","multicurve_enter_matrix4","multicurve_enter_matrix5","multicurve_enter_matrix6","multicurve_enter_matrix7","multicurve_enter_matrix8","multicurve_enter_End"};
            for (int arrIndex = 0; arrIndex < arrLabels.Length; arrIndex += 1)
            {
                IControl currControl = Controller.GetControl(arrLabels[arrIndex]);
                DataItem item = Controller.GetItem(arrLabels[arrIndex]);
                // A missing item stops the method before any clearing and without callback, so
                // paths already added for earlier items stay queued and the page does not advance.
                if (item == null)
                {
                	_Log.Debug("ReferredViscosityFluidSelectionMethod :: DataItem is NULL");
                	return;
                }
                // Convert.ToBoolean returns false for a null UserValue, so an unset item adds no
                // path.
                if (arrLabels[arrIndex] == "multicurve_enter_matrix1" && Convert.ToBoolean(item.UserValue))
                {                    
                    Wizard.AddMethodPath("ReferralMatrixMappingPage0");
                }
                else if (arrLabels[arrIndex] == "multicurve_enter_matrix2" && Convert.ToBoolean(item.UserValue))
                {                   
                    Wizard.AddMethodPath("ReferralMatrixMappingPage1");
                }
                else if (arrLabels[arrIndex] == "multicurve_enter_matrix3" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("ReferralMatrixMappingPage2");
                }

                else if (arrLabels[arrIndex] == "multicurve_enter_matrix4" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("ReferralMatrixMappingPage3");
                }

                else if (arrLabels[arrIndex] == "multicurve_enter_matrix5" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("ReferralMatrixMappingPage4");
                }

                else if (arrLabels[arrIndex] == "multicurve_enter_matrix6" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("ReferralMatrixMappingPage5");
                }

                else if (arrLabels[arrIndex] == "multicurve_enter_matrix7" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("ReferralMatrixMappingPage6");
                }

                else if (arrLabels[arrIndex] == "multicurve_enter_matrix8" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("ReferralMatrixMappingPage7");
                }
                else if (arrLabels[arrIndex] == "multicurve_enter_End" && Convert.ToBoolean(item.UserValue))
                {
                    Wizard.AddMethodPath("ReferralMatrixEndPage");
                }
            }
            // Clearing comes after the loop because the loop still reads the user values of these
            // items.
            Controller.ClearAllHotItems();
            (Controller as WidgetController).BindableItemCollection.Clear();
            callback();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // Like the calibration page, cancel clears IsMethodAborted after base.OnCancel and
            // swaps only the current method path for CancelFlow.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
