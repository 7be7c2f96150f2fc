/*
 * Plain data holders with no logic: InfoSet bundles one settings group each for ducts, pipes and
 * cables with two shared integers, and every property is an auto-implemented int.
 */
namespace WELROREN.Command.FormCmd
{
    public class InfoSet
    {
        /// <summary>
        /// Null until assigned, since nothing here creates the groups; callers must set info1,
        /// info2 and info3 before reading through them.
        /// </summary>
        public DuctInfoSet info1 { get; set; }
        public PipeInfoSet info2 { get; set; }
        public CableInfoSet info3 { get; set; }
        public int nStyle { get; set; }
        public int nFontSize { get; set; }
    }

    public class DuctInfoSet
    {
        public int isSystem { get; set; }

        public int isSystemSx { get; set; }

        public int isSize { get; set; }

        public int isDuctL { get; set; }

        public int isDuctSpeed { get; set; }

        public int isNum { get; set; }

        public int isLevel { get; set; }

        /// <summary>
        /// Typed int despite its prefix, so it holds a number like the flags around it.
        /// </summary>
        public int strLevel { get; set; }
    }

    public class PipeInfoSet
    {
        public int isSystem { get; set; }
        public int isSystemSx { get; set; }

        public int isSize { get; set; }

        public int isNum { get; set; }

        public int isLevel { get; set; }

        public int strLevel { get; set; }
    }

    public class CableInfoSet
    {
        public int isSystem { get; set; }
        public int isSize { get; set; }
        public int isYsStyle { get; set; }

        public int isLevel { get; set; }
        /// <summary>
        /// Also an int, defaulting to zero when unset.
        /// </summary>
        public int strLevel { get; set; }
    }
}
