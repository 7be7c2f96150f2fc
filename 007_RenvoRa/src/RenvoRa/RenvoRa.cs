/*
 * Declares callback delegate types: parameterless refresh and bind callbacks, one taking a
 * delete-availability flag, and one refreshing tools for a given section.
 */
using System.Windows.Forms;
using Newtonsoft.Json;
using RenvoRa.Section;
using System.Drawing.Imaging;


namespace RenvoRa
{
    public delegate void RefreshTool();

    public delegate void BindModifyFunc();

	public delegate void RefrshToolDelete(bool canDelete);
	public delegate void RefreshModifiableTool(BaseSection section);
};
