using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily;
using JalleNia.CloudFamily.DataModel;
using System.Linq;

namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// Holds the state for one automatic connection between a family connector and a duct or pipe.
    /// No member checks its value. Reference members start as null, and the two indexes and both
    /// flags start at 0, so an index that was never set looks the same as the first connector.
    /// ElementId only identifies an element together with the Doc it came from, so both must be set
    /// from the same document before the connection is built.
    /// </summary>
    public class AutoConnectParameter
    {
        /// <summary>
        /// Gets or sets the document associated with the object.
        /// </summary>
        public Document Doc { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the object.
        /// </summary>
        public ElementId ElementId { get; set; }

        /// <summary>
        /// Gets or sets the location point of the object.
        /// </summary>
        public LocationPoint LocationPoint { get; set; }

        /// <summary>
        /// Gets or sets the pipe point.
        /// </summary>
        public XYZ PipePoint { get; set; }

        /// <summary>
        /// Gets or sets the connector for the pipe.
        /// </summary>
        public Connector Connector { get; set; }
        /// <summary>
        /// Index of the connector on the host ducting
        /// </summary>
        public int IndexOfDuct { get; set; }
        /// <summary>
        /// Gets or sets the specific location on the ducting where the connection is made.
        /// </summary>
        public XYZ PointOnDuct { get; set; }
        /// <summary>
        /// Direction of the connector on the host ducting
        /// </summary>
        public XYZ VectorToDuct { get; set; }
        /// <summary>
        /// Index of the connector on the host family
        /// </summary>
        public int IndexOfElement{ get; set; }

        /// <summary>
        /// Gets or sets the specific location on the face where the connection is made.
        /// </summary>
        public XYZ PointOnFace { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating the position of the connector relative to the face.
        /// </summary>
        public int PositionFlag { get; set; }

        /// <summary>
        /// Gets or sets the distance from the end of the connector to the ducting centerline.
        /// </summary>
        public double DistanceOfEnd { get; set; }

        /// <summary>
        /// Gets or sets the extended point for the pipe.
        /// </summary>
        public XYZ ExtendPoint { get; set; }

        /// <summary>
        /// Gets or sets the extended point on the ducting centerline.
        /// </summary>
        public XYZ ExtendPointOnDuct { get; set; }

        /// <summary>
        /// Gets or sets the redirection flag.
        /// </summary>
        public int ReDirection { get; set; }

        /// <summary>
        /// Gets or sets the turn point for the pipe.
        /// </summary>
        public XYZ TurnPoint { get; set; }


    }

}
