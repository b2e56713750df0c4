/*
 * Turns the option checkboxes on its page into wizard routes. On Next, all pages are removed and
 * each checked item adds its flow, in the order maOutput1, maOutput2, Exit, giving ma1OptionFlow,
 * ma2OptionFlow or exitFlow. The bindable items are then cleared and the callback invoked. Cancel
 * clears the abort flag and swaps the current path for CancelFlow.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Common;

namespace SOLRELIO.DTMOrion
{
    class mAOutputsOption : MethodPage
    {
        public mAOutputsOption(ILogger logger)
            : base(logger)
        {}

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;

            var items = (Controller as WidgetController).BindableItemCollection;
            if (items == null)
            {
                _Log.Debug("mAOutputsOption :: OnNext :DataItemCollection is Null.");
                return;
            }

            Wizard.RemoveAllPages();
            // A missing item or a null user value counts as unchecked, since Convert.ToBoolean of
            // null is false. With nothing checked, no path is added but the callback still runs.
            if (items.Contains("maOutput1") && Convert.ToBoolean(items["maOutput1"].UserValue))     
                Wizard.AddMethodPath("ma1OptionFlow");  
            if (items.Contains("maOutput2") && Convert.ToBoolean(items["maOutput2"].UserValue))
                Wizard.AddMethodPath("ma2OptionFlow"); 
            if (items.Contains("Exit") && Convert.ToBoolean(items["Exit"].UserValue))
                Wizard.AddMethodPath("exitFlow");
            
            (Controller as WidgetController).BindableItemCollection.Clear();
            callback();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();            
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
