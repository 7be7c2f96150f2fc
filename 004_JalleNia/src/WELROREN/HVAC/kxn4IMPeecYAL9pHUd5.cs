// Stands in for the obfuscator's hidden-string tables that PipeConnectHelp reads its messages from:
// every entry compiles and decodes nothing (an empty string).
namespace WELROREN.HVAC
{
    /// <summary>
    /// The nineteen numbered fields are static readonly, not const. Each is set once, when the
    /// class is first touched, and is read at run time instead of being copied into callers; every
    /// one of them holds string.Empty.
    /// </summary>
    internal static class kxn4IMPeecYAL9pHUd5
    {
        public static readonly string _32076 = string.Empty;
        public static readonly string _32092 = string.Empty;
        public static readonly string _32156 = string.Empty;
        public static readonly string _32200 = string.Empty;
        public static readonly string _32312 = string.Empty;
        public static readonly string _32332 = string.Empty;
        public static readonly string _32362 = string.Empty;
        public static readonly string _32406 = string.Empty;
        public static readonly string _32456 = string.Empty;
        public static readonly string _32506 = string.Empty;
        public static readonly string _32548 = string.Empty;
        public static readonly string _32590 = string.Empty;
        public static readonly string _32640 = string.Empty;
        public static readonly string _32658 = string.Empty;
        public static readonly string _32678 = string.Empty;
        public static readonly string _32696 = string.Empty;
        public static readonly string _32704 = string.Empty;
        public static readonly string _32722 = string.Empty;
        public static readonly string _32732 = string.Empty;

        /// <summary>
        /// This nested class has one static method and no state, and callers reach it through the
        /// outer class name.
        /// </summary>
        internal static class CjEWGkPrppbmnjj1ekB
        {
            /// <summary>
            /// The id argument is not used: every call returns the same empty string for any number
            /// passed, including negative or unknown ones.
            /// </summary>
            public static string HlFQcfnoN3(int id)
            {
                return string.Empty;
            }
        }
    }
}
