/*
 * Lets callers use SOLRELIO's own enums for the buttons, the default button and the result, while
 * WPF's MessageBox does the showing. The button set is converted first, because which default is
 * valid depends on the WPF buttons the box will have. The box is then shown, and its WPF result is
 * converted back. Positions or names a box lacks, and WPF results with no SOLRELIO counterpart,
 * become None.
 */
using System.Windows;
using SOLRELIO.Common;

namespace SOLRELIO.Windows
{
    /// <summary>
    /// Shows a message box with SOLRELIO's button, default button and result values, through the
    /// WPF message box.
    /// </summary>
    public static class SOLRELIOMessageBox
    {
        public static SOLRELIOMessageBoxResults Show(string text, string caption, SOLRELIOMessageBoxButtons buttons, MessageBoxImage image)
        {
            // Short form that passes Default, leaving the choice of focused button to
            // ToDefaultResult.
            return Show(text, caption, buttons, image, SOLRELIOMessageBoxDefaultButton.Default);
        }

        public static SOLRELIOMessageBoxResults Show(string text, string caption, SOLRELIOMessageBoxButtons buttons, MessageBoxImage image,
            SOLRELIOMessageBoxDefaultButton defaultButton)
        {
            // Converted once and used twice, so ToDefaultResult reads the same button set that
            // MessageBox.Show receives.
            MessageBoxButton button = ToMessageBoxButton(buttons);
            MessageBoxResult result = MessageBox.Show(text, caption, button, image, ToDefaultResult(button, defaultButton));
            return ToResult(result);
        }

        /// <summary>
        /// Generic and NO_BUTTON show a plain OK box, the only box without a choice.
        /// </summary>
        private static MessageBoxButton ToMessageBoxButton(SOLRELIOMessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case SOLRELIOMessageBoxButtons.OKCancel:
                    return MessageBoxButton.OKCancel;
                case SOLRELIOMessageBoxButtons.YesNo:
                    return MessageBoxButton.YesNo;
                case SOLRELIOMessageBoxButtons.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                // Every member not listed, whatever it is, gets the single OK button.
                default:
                    return MessageBoxButton.OK;
            }
        }

        /// <summary>
        /// A position names the n-th button of the box (OK, Cancel / Yes, No, Cancel). A position
        /// or name the box does not have leaves the choice to the system (None).
        /// </summary>
        private static MessageBoxResult ToDefaultResult(MessageBoxButton button, SOLRELIOMessageBoxDefaultButton defaultButton)
        {
            // order holds the box's buttons in the sequence that Button1, Button2 and Button3
            // count them.
            MessageBoxResult[] order;
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    order = new[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
                    break;
                case MessageBoxButton.YesNo:
                    order = new[] { MessageBoxResult.Yes, MessageBoxResult.No };
                    break;
                case MessageBoxButton.YesNoCancel:
                    order = new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
                    break;
                default:
                    order = new[] { MessageBoxResult.OK };
                    break;
            }

            MessageBoxResult wanted;
            switch (defaultButton)
            {
                case SOLRELIOMessageBoxDefaultButton.Button1:
                    // Every branch above gives order at least one entry, so index 0 is always
                    // present.
                    return order[0];
                case SOLRELIOMessageBoxDefaultButton.Button2:
                    // Example: a plain OK box has order {OK} with length 1, so Button2 gives None;
                    // on a YesNoCancel box, Button2 gives No.
                    return order.Length > 1 ? order[1] : MessageBoxResult.None;
                case SOLRELIOMessageBoxDefaultButton.Button3:
                    return order.Length > 2 ? order[2] : MessageBoxResult.None;
                case SOLRELIOMessageBoxDefaultButton.OK:
                    wanted = MessageBoxResult.OK;
                    break;
                case SOLRELIOMessageBoxDefaultButton.Yes:
                    wanted = MessageBoxResult.Yes;
                    break;
                case SOLRELIOMessageBoxDefaultButton.No:
                    wanted = MessageBoxResult.No;
                    break;
                // Members without a case here name no button and give None.
                default:
                    return MessageBoxResult.None;
            }
            // A named button counts only if the box has it: Yes on an OKCancel box is not in {OK,
            // Cancel} and gives None, while OK on the same box gives OK.
            return System.Array.IndexOf(order, wanted) >= 0 ? wanted : MessageBoxResult.None;
        }

        private static SOLRELIOMessageBoxResults ToResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.OK:
                    return SOLRELIOMessageBoxResults.OK;
                case MessageBoxResult.Cancel:
                    return SOLRELIOMessageBoxResults.Cancel;
                case MessageBoxResult.Yes:
                    return SOLRELIOMessageBoxResults.Yes;
                case MessageBoxResult.No:
                    return SOLRELIOMessageBoxResults.No;
                // None and every other WPF result map to None.
                default:
                    return SOLRELIOMessageBoxResults.None;
            }
        }
    }
}
