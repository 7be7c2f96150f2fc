 /*
  * Revit MEP element categories in a block-scoped namespace; Unknown sits sixth, with value 5, and
  * is not last.
  */
 namespace WELROREN.Revit
{
    public enum ElementType
    {
        Duct,
        Pipe,
        FamilyInstance,
        FlexDuct,
        FlexPipe,
        Unknown,
        Equiment,
        AirTerminal,
        Sprinklers,
        Wire,
        Conduit,
        CableTray
    }
}
