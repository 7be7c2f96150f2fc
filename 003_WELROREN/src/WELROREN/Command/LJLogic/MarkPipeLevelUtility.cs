/*
 * Keeps settings for pipe level marks in static fields, such as font size, leader distance and
 * line length, with a leader line list shared by every caller.
 */
using Autodesk.Revit.DB;
using WELROREN.DataModel;
using WELROREN.PluginRevitAPI;
using WELROREN.Utils;
using System.Collections.Generic;
using static System.Net.Mime.MediaTypeNames;

namespace WELROREN.Command.LJLogic
{
    public class MarkPipeLevelUtility
    {
        public static double fontHigtht = 1;
        public static double fontWidth = 1;
        public static double leadDistance = 0;
        public static double lineLenght = 900;
        /// <summary>
        /// Static, so lines added here stay until some code clears the list.
        /// </summary>
        public static List<Line> leaderLines = new List<Line>();
        public static double GetTansferDistance(double oriDistance,int factor = 30)
        {
            // For example, 2 with the default factor of 30 gives 60.
            return oriDistance * factor;
        }
    }
}
