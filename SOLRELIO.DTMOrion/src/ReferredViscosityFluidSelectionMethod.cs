/*
 * On Next, queues one referral matrix mapping page for each matrix checkbox item the user set to
 * true, plus an end page when the end item is set, then clears the page's items and advances. Keys
 * are checked in array order, so the queued pages follow matrix 1 through 8 and the end page comes
 * last. Nothing is written to the device here; the checkbox values only choose the pages. Cancel
 * replaces the current method path with the cancel flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTMOrion
{
    internal class ReferredViscosityFluidSelectionMethod : MethodPage
    {
        #region Constructor

        /// <summary>
        /// MethodPageWizard Constructor
        /// </summary>
        /// <param name="logger"></param>
        public ReferredViscosityFluidSelectionMethod(ILogger logger)
            : base(logger)
        {
            // Empty
        }

        #endregion

        #region OnNext/OnCancel

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // The order of keys fixes the order of the added paths. Each page index is one less
            // than the matrix number, so multicurve_enter_matrix3 adds ReferralMatrixMappingPage2.
            string[] enterMatrix = new string[]{"multicurve_enter_matrix1" ,"multicurve_enter_matrix2",
                                            "multicurve_enter_matrix3","multicurve_enter_matrix4","multicurve_enter_matrix5","multicurve_enter_matrix6",
                                            "multicurve_enter_matrix7","multicurve_enter_matrix8","multicurve_enter_End"};

            for (int i = 0; i < enterMatrix.Length; i++)
            {
                String key = enterMatrix[i];
                
                
                IControl control = Controller.GetControl(key);
                DataItem item = Controller.GetItem(key);
                // A missing item ends the whole method without the callback, so the wizard does
                // not advance, and pages added for earlier keys are not removed.
                if (item == null)
                {
                   _Log.Debug("ReferredViscosityFluidSelectionMethod :: DataItem is NULL");
                    return;
                 }

               // A branch runs only for its own key and only when UserValue converts to true. For
               // example, with matrix1 and matrix4 checked, ReferralMatrixMappingPage0 and then
               // ReferralMatrixMappingPage3 are added.
               if (key == "multicurve_enter_matrix1" && Convert.ToBoolean(item.UserValue))
                {                   
                        Wizard.AddMethodPath("ReferralMatrixMappingPage0");
                    
                }
               else if (key == "multicurve_enter_matrix2" && Convert.ToBoolean(item.UserValue))
                {
                        Wizard.AddMethodPath("ReferralMatrixMappingPage1");
                   
                }
               else if (key == "multicurve_enter_matrix3" && Convert.ToBoolean(item.UserValue))
                {
                        Wizard.AddMethodPath("ReferralMatrixMappingPage2");
                   
                }
               else if (key == "multicurve_enter_matrix4" && Convert.ToBoolean(item.UserValue))
                {
                        Wizard.AddMethodPath("ReferralMatrixMappingPage3");
                    
                }
               else if (key == "multicurve_enter_matrix5" && Convert.ToBoolean(item.UserValue))
                {
                        Wizard.AddMethodPath("ReferralMatrixMappingPage4");
                   
                }
               else if (key == "multicurve_enter_matrix6" && Convert.ToBoolean(item.UserValue))
                {                   
                        Wizard.AddMethodPath("ReferralMatrixMappingPage5");
                }
               else if (key == "multicurve_enter_matrix7" && Convert.ToBoolean(item.UserValue))
                { 
                        Wizard.AddMethodPath("ReferralMatrixMappingPage6");
                }
               else if (key == "multicurve_enter_matrix8" && Convert.ToBoolean(item.UserValue))
                {   
                    Wizard.AddMethodPath("ReferralMatrixMappingPage7");
                }
                else if (key == "multicurve_enter_End" && Convert.ToBoolean(item.UserValue))
                {
                        Wizard.AddMethodPath("ReferralMatrixEndPage");
                } 
            }

            // The checkbox values are dropped from the pending hot items and from the bound
            // collection before the next page loads.
            Controller.ClearAllHotItems();
            DataItemCollection bindableItemColl = (Controller as WidgetController).BindableItemCollection;
            bindableItemColl.Clear();
            callback();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Clears the abort flag and replaces only the current method path with CancelFlow
            // before letting the wizard continue.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
