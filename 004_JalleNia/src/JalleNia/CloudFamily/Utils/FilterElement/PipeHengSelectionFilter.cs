/*
 * Three pipe-only selection filters that split pipes by RevitToolsHelp.isRiserPipe.
 * PipeHengSelectionFilter admits non-riser pipes, RiserPipeSelectionFilter admits riser pipes, and
 * HengPipeSelectionFilter admits non-riser pipes whose segment parameter reads zero. None of them
 * accept references.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public class PipeHengSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is Pipe)
            {
                 // Non-pipe elements never reach this check, because the outer type test returns
                 // false for them first.
                 if (!RevitToolsHelp.isRiserPipe(elem as Pipe))
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
  public  class RiserPipeSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is Pipe)
            {
                if (RevitToolsHelp.isRiserPipe(elem as Pipe))
                {
                    return true;
                }
                return false;
            }
       
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
   public class HengPipeSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is Pipe)
            {
                // The && short-circuits, so the segment parameter is read only for pipes that are
                // not risers. A value of 0.0 passes, and any other double is rejected.
                if (!RevitToolsHelp.isRiserPipe(elem as Pipe) && (elem as Pipe).get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_DEVICE_PARAM).AsDouble()==0)
                {
                    return true;//BuiltInParameter.RBS_PIPE_SEGMENT_DEVICE_PARAM 類型 管段和尺寸
                }
                return false;
            }

            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }



}
