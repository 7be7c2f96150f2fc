// Stands in for the add-in's embedded resources (WELROREN.Command.Properties.Resources): the first
// commit calls them but ships no .resx or images. Partial, so each form's images can be added in its
// own piece; each image here is a blank placeholder.
using System.Drawing;

namespace WELROREN.Command.Properties
{
    internal static partial class Resources
    {
        /// <summary>
        /// The confirm button's picture (FrmTag): a blank placeholder.
        /// </summary>
        internal static Image ConfirmImage()
        {
            return Blank();
        }
    }
}
