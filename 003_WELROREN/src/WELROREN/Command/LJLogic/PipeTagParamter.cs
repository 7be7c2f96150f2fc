/*
 * Holds, as plain settable properties with no logic, a Revit pipe, a picked point, four direction
 * vectors, and a family name, type name and symbol.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace WELROREN.Command.LJLogic;

public class PipeTagParamter
{
    public Pipe BasePipe { get; set; }

    public XYZ PickPoint { get; set; }

    public XYZ PipeHVector { get; set; }

    public XYZ PipeVVector { get; set; }

    public XYZ DynamicHVector { get; set; }

    public XYZ DynamicVVector { get; set; }

    public string FamilyName { get; set; }

    public string SymbolName { get; set; }

    /// <summary>
    /// Nothing here links this to FamilyName or SymbolName, so they can disagree unless set
    /// together.
    /// </summary>
    public FamilySymbol FamilySymbol { get; set; }
}
