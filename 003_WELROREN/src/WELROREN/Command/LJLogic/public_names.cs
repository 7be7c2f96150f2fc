// Written from its caller (MarkOperation.GetRotaHeight): the tag orientation keys its switch compares. Nothing
// in the project supplies their texts, so each key is its own name.
namespace WELROREN.Command.LJLogic
{
    public static class public_names
    {
        public const string Mark_regROrient_vertical = nameof(Mark_regROrient_vertical);
        public const string Mark_regROrient_incline = nameof(Mark_regROrient_incline);
        public const string Mark_regROrient_incline45 = nameof(Mark_regROrient_incline45);
        public const string Mark_regROrient_horizontal = nameof(Mark_regROrient_horizontal);
    }
}
