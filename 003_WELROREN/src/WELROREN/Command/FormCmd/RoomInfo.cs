/*
 * Holds one room's Revit elements with its name, number, area, count, height and colour as
 * settable properties, with no validation.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WELROREN.Command.FormCmd
{
    public class RoomInfo
    {
        public Element elem { get; set; }
        /// <summary>
        /// Starts null until a caller assigns it, and is kept separately from elem.
        /// </summary>
        public List<Element> elems { get; set; }
        public string roomName { get; set; }
        public string roomNum { get; set; }
        public double roomArea { get; set; }
        public int RoomCount { get; set; }
        public double Height { get; set; }
        public Color roomColor { get; set; }
    }
}
