// Written from its caller (LogicPipeDeri picks "a pipe" with it); the first commit names it but has it nowhere.
namespace JalleNia.CloudFamily.Utils.FilterElement
{
    /// <summary>
    /// Lets only pipes be picked, as whole elements: 004's pipe filter under the name LogicPipeDeri uses.
    /// </summary>
    public class PipeFilter : PipeOnlySelectionFilterHelp
    {
    }
}
