namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Holds the text parts of a pipe offset mark: content, prefix, Splite, suffix and unit
    /// visibility. It also records where the prefix and Splite come from.
    /// </summary>
    public class PipeOffsetMarkSet : CommonOperater
    {

        public string Content { get; set; }

        public string Prefix { get; set; }

        public string Splite { get; set; }

        public string Suffix { get; set; }

        public string UnitVisible { get; set; }

        public string PrefixSource { get; set; }

        public string SpliteSource { get; set; }
    }
}
