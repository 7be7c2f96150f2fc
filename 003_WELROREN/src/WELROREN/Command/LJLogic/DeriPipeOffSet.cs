// Written from its callers (FormPipeDeriDraw, DrawPipeFromExistJig, DrawMultiPipeUtility); the first commit has it nowhere.
namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Which offset the derived pipes take: the one typed in the form, or the original pipe's.
    /// </summary>
    public enum DeriPipeOffSet
    {
        NewPipeOff,
        OriginalPipeOff
    }
}
