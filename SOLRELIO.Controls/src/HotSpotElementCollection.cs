/*
 * Declares a WPF selection-changed handler signature and the two hotspot selection states.
 */
using System;

namespace SOLRELIO.Controls
{
    public delegate void SelectionChangedDelegate(object sender,System.Windows.Controls.SelectionChangedEventArgs e);

    #region Selection Type Enum
    public enum SelectionType
    {
        NotSelected,
        /// <summary>
        /// Set explicitly to 2, so no member has the value 1; NotSelected stays 0, the default.
        /// </summary>
        Selected = 2
    }
    #endregion
}
