using System.Windows.Forms;

namespace SolteRia.LineLayout
{
	public partial class FrmProjectLineLayout : Form
	{
	}
}
