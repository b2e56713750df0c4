/*
 * Lets a control be given the IDPIContainer it is placed in.
 */
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    public interface IControlEx
    {
        IDPIContainer Container { get; set; }
    }
}
