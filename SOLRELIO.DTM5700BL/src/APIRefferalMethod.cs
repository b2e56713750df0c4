/*
 * On Next, reads the selection flags from the controller's bindable items and adds at most one
 * method path, chosen by the first true flag among Five, Six, the TwentyThree/FifityThree pair,
 * the TwentyFour/FifityFour pair and the FifityNine/Sixty pair. It then clears the controller's
 * hot items and calls the callback. When no flag is true, no path is added, but the callback is
 * still called. On Cancel, the base handler runs first, and then the current path is swapped for
 * the cancel flow.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using System.Windows.Forms;
using SOLRELIO.Common;
namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Wizard page that picks the next verification path from the first selected class flag.
    /// </summary>
    class APIRefferalMethod : MethodPage
    {
        public APIRefferalMethod(ILogger logger) : base(logger) { _Log = logger; }
        public override void OnNext(LoadNextCallback callback)
        {
            // Both early returns below log an error and leave without calling the callback.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("APIRefferalmethod :: OnNext : Verification value is NULL");
                return;
            }

            // Each flag is read as Convert.ToBoolean(UserValue). A null UserValue gives false, so
            // an unset flag counts as not selected, while a string other than "True" or "False"
            // throws a FormatException.
            DataItemCollection verificationClassItemCollection = ((this.Controller) as WidgetController).BindableItemCollection;

            if (verificationClassItemCollection == null)
            {
                _Log.Error("APIRefferalmethod :: OnNext : Verification value is NULL");
                return;
            }

            // Order sets priority: when several flags are true only the first matching branch adds
            // a path.
            if (verificationClassItemCollection.Contains("Five") && Convert.ToBoolean(verificationClassItemCollection["Five"].UserValue))
            {
                Wizard.AddMethodPath("FifthPage");
            }
            else if (verificationClassItemCollection.Contains("Six") && Convert.ToBoolean(verificationClassItemCollection["Six"].UserValue))
            {
                Wizard.AddMethodPath("SixthPage");

            }
            else if ((verificationClassItemCollection.Contains("TwentyThree") && Convert.ToBoolean(verificationClassItemCollection["TwentyThree"].UserValue)) ||
                    (verificationClassItemCollection.Contains("FifityThree") && Convert.ToBoolean(verificationClassItemCollection["FifityThree"].UserValue)))
            {
                Wizard.AddMethodPath("TwentyThreeAndFifityThree");
            }

            else if ((verificationClassItemCollection.Contains("TwentyFour") && Convert.ToBoolean(verificationClassItemCollection["TwentyFour"].UserValue)) ||
                (verificationClassItemCollection.Contains("FifityFour") && Convert.ToBoolean(verificationClassItemCollection["FifityFour"].UserValue)))
            {
                Wizard.AddMethodPath("TwentyFourAndFifityFour");
            }


            else if ((verificationClassItemCollection.Contains("FifityNine") && Convert.ToBoolean(verificationClassItemCollection["FifityNine"].UserValue)) ||
                (verificationClassItemCollection.Contains("Sixty") && Convert.ToBoolean(verificationClassItemCollection["Sixty"].UserValue)))
            {
                Wizard.AddMethodPath("FifityNineAndSixty");
            }




            // Hot items are cleared on every Next that gets past the checks, whether or not a path
            // was added.
            Controller.ClearAllHotItems();
            callback();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // Cancel is not treated as an abort; the current path is replaced with the cancel flow
            // before the callback.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
