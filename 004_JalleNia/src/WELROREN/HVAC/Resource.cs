// Stands in for the message resource PipeConnectHelp reads (the .resx is missing): plain texts, each
// distinct, since GetSlopConnStyle returns some of them as the connection kind its callers compare.
namespace WELROREN.HVAC
{
    /// <summary>
    /// Every member is a const string, so the compiler copies its text into each place that reads
    /// it. After a value is edited, every assembly that uses it must be rebuilt before it sees the
    /// change.
    /// </summary>
    internal static class Resource
    {
        /// <summary>
        /// Unlike the sentences below, this member holds one lowercase word with no full stop.
        /// </summary>
        internal const string ArgIsNull = "pipes";
        internal const string ChBigThanNine = "The angle between the pipes is greater than 90 degrees.";
        internal const string ChBigToDur = "The pipes are at 180 degrees.";
        internal const string ChConnIsConnected = "The connector is already connected.";
        internal const string ChCreareBigToSmColErr = "A transition needs two pipes.";
        internal const string ChCreateBendErr = "An elbow needs two pipes and two points.";
        /// <summary>
        /// The one-word texts Elbow, Cross, Tee and Transition each differ from every other member
        /// here, so an equality test against one of them cannot match a message by accident.
        /// </summary>
        internal const string ChElbow = "Elbow";
        internal const string ChGetConnector = "The pipe connectors were not found.";
        internal const string ChGetconnectorErr = "Getting the connectors failed.";
        internal const string ChJioaCuanXian = "Cross";
        internal const string ChLineIsCrossBottom = "The pipe lines do not meet.";
        internal const string ChPipeDiamterMatch = "The pipes have the same diameter.";
        internal const string ChPipeLineIsPoint = "The pipe has no length.";
        internal const string ChPipeLineParallel = "The pipes are parallel.";
        internal const string ChPipesConnByTee = "Tee";
        internal const string ChSmThanNine = "The angle between the pipes is less than 90 degrees.";
        internal const string ChToSmCross = "The pipes do not cross.";
        internal const string ChTransFit = "Transition";
        internal const string ChTransIllterm = "A transition needs two pipes on one line.";
        internal const string ChTwoPipesSelectErr = "Select two different pipes.";
        internal const string MidPipe_RiserPipe_Distance_Short = "The riser is too close to the pipe.";
        internal const string Resource_ConnectFailed = "The connection failed.";
    }
}
