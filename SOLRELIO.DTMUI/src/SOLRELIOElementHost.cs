using System;
using System.Windows.Forms.Integration;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The WinForms host of a DTM's WPF content inside its ActiveX control. Disposing the host (when
    /// the frame releases the control) disposes the hosted content too, which ElementHost leaves
    /// alone.
    /// </summary>
    public class SOLRELIOElementHost : ElementHost
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IDisposable child = Child as IDisposable;
                Child = null;
                if (child != null)
                {
                    child.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
