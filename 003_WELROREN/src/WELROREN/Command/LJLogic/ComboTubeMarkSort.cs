// Written from their caller (DuctIndependent): the keys the duct-tag code compares the tag settings with
// (DuctMarkSet.Splite, DuctMarkSet.UnitVisible) and the family folder of the duct tags. Nothing in the project
// supplies their texts, so each key is its own name.
namespace WELROREN.Command.LJLogic
{
    /// <summary>How a split duct tag places its prefix against the bracketed offset.</summary>
    public static class ComboTubeMarkSort
    {
        public const string MarkOffsetPrefixBracketsUp = nameof(MarkOffsetPrefixBracketsUp);
        public const string MarkOffsetBracketsUpPrefix = nameof(MarkOffsetBracketsUpPrefix);
        public const string MarkOffsetPrefixBracketsMiddle = nameof(MarkOffsetPrefixBracketsMiddle);
        public const string MarkOffsetBracketsMiddlePrefix = nameof(MarkOffsetBracketsMiddlePrefix);
        public const string MarkOffsetPrefixBracketsDown = nameof(MarkOffsetPrefixBracketsDown);
        public const string MarkOffsetBracketsDownPrefix = nameof(MarkOffsetBracketsDownPrefix);
    }

    /// <summary>Which duct runs are tagged.</summary>
    public static class ComboPattern
    {
        public const string VerticalAndHorizontal = nameof(VerticalAndHorizontal);
    }

    /// <summary>Folders of the tag families under the family library's 2016 folder.</summary>
    public static class RevitType
    {
        public const string DuctType = nameof(DuctType);
    }
}
