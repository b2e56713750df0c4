/*
 * Declares the handler signature used when a method is finished, passing along its current page.
 */
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The page argument is typed as IMethodPage, so a handler gets the page that was current when
    /// finishing was raised.
    /// </summary>
    public delegate void FinishMethodEventHandler(object sender, IMethodPage currentPage);
}
