/*
 * Holds working state for connecting Revit pipes, a step counter starting at 1 and a list of
 * pipes, and asks the user Yes/No/Cancel questions through a message box.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using WELROREN.DataModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

#nullable disable
namespace WELROREN.HVAC
{
  public partial class PipeConnectHelp
  {
    private int step;
    private IList<Pipe> pipes;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PipeConnectHelp()
    {
      RuntimeSupport.RuntimeInitializer.Initialize();
      this.step = 1;
      // Starts empty rather than null.
      this.pipes = (IList<Pipe>) new List<Pipe>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private DialogResult ShowQuestion(string message)
    {
      // Adds a looked-up suffix to the message, uses a looked-up caption, and returns the user's
      // Yes, No or Cancel choice.
      return MessageBox.Show(message + kxn4IMPeecYAL9pHUd5.CjEWGkPrppbmnjj1ekB.HlFQcfnoN3(30218), kxn4IMPeecYAL9pHUd5.CjEWGkPrppbmnjj1ekB.HlFQcfnoN3(8800), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
    }
  }
}
