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
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("APIRefferalmethod :: OnNext : Verification value is NULL");
                return;
            }

            DataItemCollection _VerificationClassItemCollection = ((this.Controller) as WidgetController).BindableItemCollection;

            if (_VerificationClassItemCollection == null)
            {
                _Log.Error("APIRefferalmethod :: OnNext : Verification value is NULL");
                return;
            }

            // Order sets priority: when several flags are true only the first matching branch adds
            // a path.
            if (_VerificationClassItemCollection.Contains("Five") && Convert.ToBoolean(_VerificationClassItemCollection["Five"].UserValue))
            {
                Wizard.AddMethodPath("FifthPage");
            }
            else if (_VerificationClassItemCollection.Contains("Six") && Convert.ToBoolean(_VerificationClassItemCollection["Six"].UserValue))
            {
                Wizard.AddMethodPath("SixthPage");

            }
            else if ((_VerificationClassItemCollection.Contains("TwentyThree") && Convert.ToBoolean(_VerificationClassItemCollection["TwentyThree"].UserValue)) ||
                    (_VerificationClassItemCollection.Contains("FifityThree") && Convert.ToBoolean(_VerificationClassItemCollection["FifityThree"].UserValue)))
            {
                Wizard.AddMethodPath("TwentyThreeAndFifityThree");
            }

            else if ((_VerificationClassItemCollection.Contains("TwentyFour") && Convert.ToBoolean(_VerificationClassItemCollection["TwentyFour"].UserValue)) ||
                (_VerificationClassItemCollection.Contains("FifityFour") && Convert.ToBoolean(_VerificationClassItemCollection["FifityFour"].UserValue)))
            {
                Wizard.AddMethodPath("TwentyFourAndFifityFour");
            }


            else if ((_VerificationClassItemCollection.Contains("FifityNine") && Convert.ToBoolean(_VerificationClassItemCollection["FifityNine"].UserValue)) ||
                (_VerificationClassItemCollection.Contains("Sixty") && Convert.ToBoolean(_VerificationClassItemCollection["Sixty"].UserValue)))
            {
                Wizard.AddMethodPath("FifityNineAndSixty");
            }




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
