/*
 * Builds offset bends in straight cable trays and conduits of a Revit document: points are mapped
 * onto an existing run, the run is split there, part of it is shifted sideways or vertically, and
 * new segments plus elbow fittings join the shifted part back to the rest. The two-point
 * NewPipePIANYI overloads shift the stretch between two points and add a bend at each end; the
 * overloads taking xyzDirection shift everything past one point and add a single bend. New
 * segments come from NewPipe, which copies an existing segment and gives the copy a new line, and
 * fittings are made through NewPipeConnect or HYCableTrayConnect. Each operation runs inside a
 * SubTransaction, so the caller must already hold an open Transaction; when the computed bend
 * point does not fit the shifted part, the work is rolled back and redone with a right-angle bend.
 * CableTrayRoundBeam instead deletes the middle stretch and rebuilds it as three new trays raised
 * by a vertical offset, copying parameters over with CopyDataType.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Microsoft.VisualBasic;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HYCableTray = Model.CableTrayExtend<Autodesk.Revit.DB.Electrical.CableTray>;
using HYCableTrayConnect = Model.CableTrayConnectHelp;

namespace WELROREN.Utils.ConnectHelp
{
    /// <summary>
    /// Holds no fields, so every call works only on the elements and points passed to it and
    /// nothing carries over between calls.
    /// </summary>
    public class HYCableTrayRoundBeam
    {
        public HYCableTrayRoundBeam()
        {
        }

        /// <summary>
        /// The caller's message gets a fixed question appended and is shown with Yes, No and
        /// Cancel; the conduit overloads treat Yes as enlarge the offset, No as keep it, and
        /// anything else as abort.
        /// </summary>
        private DialogResult ShowDialog(string msg)
        {
            DialogResult result;
            result = MessageBox.Show(msg + "是否按照图例比例缩放？", "提示", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            return result;
        }

        /// <summary>
        /// Midpoint of the location line's two ends, e.g. ends (0,0,0) and (10,4,2) give (5,2,1);
        /// the element's Location must be a LocationCurve, otherwise the `as` cast yields null and
        /// the next member access throws.
        /// </summary>
        private XYZ GetCenter(CableTray ventBeam)
        {
            XYZ vXYZ = (ventBeam.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ cXYZ = (ventBeam.Location as LocationCurve).Curve.GetEndPoint(1);
            return new XYZ((vXYZ.X + cXYZ.X) / 2, (vXYZ.Y + cXYZ.Y) / 2, (vXYZ.Z + cXYZ.Z) / 2);
        }

        /// <summary>
        /// Same midpoint rule for a conduit; the two-point conduit overload uses it to tell which
        /// split piece lies between the two picked points.
        /// </summary>
        private XYZ GetCenter(Conduit ventBeam)
        {
            XYZ vXYZ = (ventBeam.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ cXYZ = (ventBeam.Location as LocationCurve).Curve.GetEndPoint(1);
            return new XYZ((vXYZ.X + cXYZ.X) / 2, (vXYZ.Y + cXYZ.Y) / 2, (vXYZ.Z + cXYZ.Z) / 2);
        }

        /// <summary>
        /// Copying with a zero translation gives a new tray with the source's type, size and
        /// parameters, which then gets its own line from startXYZ to endXYZ; null for any null
        /// argument.
        /// </summary>
        public static CableTray NewPipe(CableTray sourcePipe, XYZ startXYZ, XYZ endXYZ)
        {
            if (sourcePipe == null || startXYZ == null || endXYZ == null)
            {
                return null;
            }
            CableTray retPipe = null;
            Document doc = sourcePipe.Document;

            // CopyElement returns a collection, and the loop keeps the last id in it that resolves
            // to a CableTray.
            ICollection<ElementId> copyIDs = ElementTransformUtils.CopyElement(doc, sourcePipe.Id, new XYZ(0, 0, 0));
            foreach (ElementId id in copyIDs)
            {
                retPipe = doc.GetElement(id) as CableTray;
            }

            // Regenerating first puts the copy into the model before its location curve is
            // replaced.
            doc.Regenerate();
            if (retPipe != null)
            {
                // The copy sits exactly on the source until this line, and assigning the new curve
                // moves both of its ends at once.
                Line newln = Line.CreateBound(startXYZ, endXYZ);
                LocationCurve curve = retPipe.Location as LocationCurve;
                curve.Curve = newln;
            }

            doc.Regenerate();
            // A move of 0.001 on each axis followed by the opposite move gives zero net
            // displacement, so the tray ends where its new curve put it.
            ElementTransformUtils.MoveElement(retPipe.Document, retPipe.Id, new XYZ(0.001, 0.001, 0.001));
            ElementTransformUtils.MoveElement(retPipe.Document, retPipe.Id, -1 * new XYZ(0.001, 0.001, 0.001));

            return retPipe;
        }

        /// <summary>
        /// Conduit counterpart of the tray version: copy in place, reassign the line, regenerate,
        /// then a zero-net move pair.
        /// </summary>
        public static Conduit NewPipe(Conduit sourcePipe, XYZ startXYZ, XYZ endXYZ)
        {
            if (sourcePipe == null || startXYZ == null || endXYZ == null)
            {
                return null;
            }
            Conduit retPipe = null;
            Document doc = sourcePipe.Document;

            ICollection<ElementId> copyIDs = ElementTransformUtils.CopyElement(doc, sourcePipe.Id, new XYZ(0, 0, 0));
            foreach (ElementId id in copyIDs)
            {
                retPipe = doc.GetElement(id) as Conduit;
            }

            doc.Regenerate();

            if (retPipe != null)
            {
                Line newln = Line.CreateBound(startXYZ, endXYZ);
                LocationCurve curve = retPipe.Location as LocationCurve;
                curve.Curve = newln;
            }

            doc.Regenerate();
            ElementTransformUtils.MoveElement(retPipe.Document, retPipe.Id, new XYZ(0.001, 0.001, 0.001));
            ElementTransformUtils.MoveElement(retPipe.Document, retPipe.Id, -1 * new XYZ(0.001, 0.001, 0.001));

            return retPipe;
        }

        /// <summary>
        /// xyz1 and xyz2 mark the stretch to shift: the tray is split at both projected points into
        /// beam1 (outside xyz1), pipeChild (between) and pipeOn (outside xyz2); pipeChild moves by
        /// distance, two copies of beam1 join its ends back, and elbows close the four joints.
        /// Returns true only when every step ran; any exception rolls back and gives false.
        /// </summary>
        public bool NewPipePIANYI(CableTray pipe, XYZ xyz1, XYZ xyz2, double distance, double angle, string model, bool isDirect = false)
        {
            ElementId pipeID = pipe.Id;
            bool isDone = false;
            Document doc = pipe.Document;
            // The span direction is turned 90° in plan, (a,b,c) becoming (-b,a,0); a span along
            // (1,0,0) gives (0,1,0), the sideways shift used for "line".
            XYZ xyzDirection = (xyz2 - xyz1).Normalize();
            xyzDirection = new XYZ(-xyzDirection.Y, xyzDirection.X, 0);
            xyzDirection = xyzDirection.Normalize();
            // When isDirect is false the offset may be rewritten here from the tray's size before
            // anything is changed.
            if (!isDirect)
            {
                // For "centet" the offset is always replaced by six times the side length with its
                // sign kept, whatever its size: side length 0.5 and distance -2 give -3, and
                // distance 10 also becomes 3.
                if (model == "centet")
                {
                    if (distance < 0)
                        distance = -6 * GetSideLength(pipe);
                    else
                        distance = 6 * GetSideLength(pipe);
                }
                else
                {
                    // For any other model only a too small offset is raised to 3.2 times
                    // GetDiameter with its sign kept: width 1 makes distance 2 into 3.2, while 5
                    // stays 5.
                    if (Math.Abs(distance) < 3.2 * GetDiameter(pipe))
                    {
                        if (distance < 0)
                            distance = -3.2 * GetDiameter(pipe);
                        else
                            distance = 3.2 * GetDiameter(pipe);
                    }
                }
            }
            // Every split, move and new segment below is made inside this SubTransaction so a
            // failure or the retry can undo all of it together.
            SubTransaction st = new SubTransaction(doc);
            try
            {
                st.Start();
                HYCableTray vent = new HYCableTray(pipe);
                ElementId vTypeId = vent.CableTray.GetTypeId();

                XYZ v = vent.CustomConnectorStart.Connector.CoordinateSystem.BasisX.Normalize();
                XYZ p = vent.CustomConnectorStart.Connector.Origin + v * 10;
                if (!RevitToolsHelp.judgePointIsAnotherLine(vent.GetLocationCurve() as Line, p))
                {
                    v = -1 * v.Normalize();
                }
                // Both picked points are replaced by their counterparts from GetProject, and every
                // later split and distance uses these.
                XYZ ipXYZ = vent.GetProject(xyz1);
                XYZ egXYZ = vent.GetProject(xyz2);
                IList<CableTray> pipes = new List<CableTray>();
                // The code expects Separate to return exactly two pieces, reached by ElementAt(0)
                // and ElementAt(1).
                pipes = vent.Separate(ipXYZ);
                CableTray beam1 = null;
                CableTray beam2 = null;
                HYCableTray vent1 = new HYCableTray(pipes.ElementAt(0));
                HYCableTray vent2 = new HYCableTray(pipes.ElementAt(1));
                // The piece holding egXYZ, within 0.000001, becomes beam2 and is split again; the
                // other piece is beam1, the outer part on the xyz1 side.
                if (vent2.IsPointOnCableTrayCurve(egXYZ, 0.000001))
                {
                    beam1 = pipes.ElementAt(0);
                    beam2 = pipes.ElementAt(1);
                }
                else
                {
                    beam1 = pipes.ElementAt(1);
                    beam2 = pipes.ElementAt(0);
                }
                List<CableTray> pipes2 = new List<CableTray>();
                PipeExtend<CableTray> pipeExtend = new PipeExtend<CableTray>(beam2);
                pipes2 = pipeExtend.Separate(egXYZ);
                CableTray pipeOn = null;
                CableTray pipeChild = null;
                // Of the two pieces of beam2, the one whose midpoint has the larger summed
                // distance to both points lies outside the span and becomes pipeOn. Example: ipXYZ
                // at x=0, egXYZ at x=10, pieces centered at 5 and 15: sums are 10 and 20, so the
                // piece at 15 is pipeOn and the piece at 5 is pipeChild.
                if (GetCenter(pipes2.ElementAt(0)).DistanceTo(egXYZ) + GetCenter(pipes2.ElementAt(0)).DistanceTo(ipXYZ) >
                    GetCenter(pipes2.ElementAt(1)).DistanceTo(egXYZ) + GetCenter(pipes2.ElementAt(1)).DistanceTo(ipXYZ))
                {
                    pipeOn = pipes2.ElementAt(0);
                    pipeChild = pipes2.ElementAt(1);
                }
                else
                {
                    pipeOn = pipes2.ElementAt(1);
                    pipeChild = pipes2.ElementAt(0);
                }


                // transDir is set only for "line" (the plan perpendicular) and "centet" (straight
                // up or down by the sign of distance).
                XYZ transDir = null;
                //传入的参数处理
                if (model == "line")
                {
                    if (distance > 0)
                        transDir = xyzDirection;
                    else
                        transDir = xyzDirection;
                }

                if (model == "centet")
                {
                    if (distance > 0)
                        transDir = new XYZ(0, 0, 1);
                    else
                        transDir = new XYZ(0, 0, -1);
                }
                // The signed value is kept for the retry, since distance is made absolute next and
                // only transDir carries the side from here on.
                double signedDistance = distance;
                CableTray newBeam = null;
                CableTray newBeam2 = null;
                XYZ middle = null;
                XYZ middle2 = null;

                //偏移管O和管B
                distance = Math.Abs(distance);
                // Only the middle piece is moved; beam1 and pipeOn stay where they are and get
                // joined to it by new segments.
                ElementTransformUtils.MoveElement(doc, pipeChild.Id, transDir * Math.Abs(distance));

                // An exact comparison: the retry passes Math.PI / 2 itself, so a retried call
                // always takes this right-angle branch.
                if (angle == Math.PI / 2)
                {

                    // With a right angle each new segment runs straight along transDir from a
                    // split point to the matching end of the moved piece.
                    middle = ipXYZ + transDir * Math.Abs(distance);
                    middle2 = egXYZ + transDir * Math.Abs(distance);
                    // Both new segments are copies of beam1, so they share its type and size
                    // before their lines are replaced.
                    newBeam = NewPipe(beam1, ipXYZ, middle);
                    newBeam2 = NewPipe(beam1, egXYZ, middle2);

                }
                else
                {

                    // For a sloped bend each bend point is pulled in toward the other end by
                    // distance / tan(angle). Example: distance 2 and angle π/4 give tan 1, so
                    // middle is ipXYZ + 2·transDir + 2 along ipXYZ→egXYZ, and middle2 is the same
                    // from egXYZ toward ipXYZ.
                    middle = ipXYZ + transDir * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (egXYZ - ipXYZ).Normalize();
                    middle2 = egXYZ + transDir * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (ipXYZ - egXYZ).Normalize();
                    newBeam = NewPipe(beam1, ipXYZ, middle);
                    newBeam2 = NewPipe(beam1, egXYZ, middle2);
                }

                //每一段管的方向和角度 不重要  只要连接件的方向旋转对就可以了
                HYCableTray newVent = new HYCableTray(newBeam);
                HYCableTray oldVent = new HYCableTray(pipeChild);
                HYCableTray newVent2 = new HYCableTray(newBeam2);
                // A new segment lying along Z next to a moved piece along X is turned by Rotate90;
                // otherwise, beside a moved piece that is along neither X nor Y, it is turned by
                // π/2 minus that piece's X-axis angle, e.g. 30° gives a 60° turn.
                if (newVent.IsZAxis() && oldVent.IsXAxis())
                {
                    newVent.Rotate90();
                    newVent2.Rotate90();
                }
                else
                {
                    if (newVent.IsZAxis() && !oldVent.IsYAxis())
                    {
                        double angle_xAx = oldVent.GetXAxisAngle();
                        newVent.Rotate((Math.PI / 2 - angle_xAx));
                        newVent2.Rotate((Math.PI / 2 - angle_xAx));
                    }
                }

                // Still along Z, a new segment is turned a further π when the first connector pair
                // from GetAppropriateConnector has its BasisY equal to the other connector's
                // BasisZ; each new segment is checked on its own.
                if (newVent.IsZAxis())
                {
                    var connectors = newVent.GetAppropriateConnector(oldVent.CableTray);
                    if (connectors != null && connectors.Count > 1)
                    {
                        if (connectors[0].CoordinateSystem.BasisY.IsAlmostEqualTo(connectors[1].CoordinateSystem.BasisZ))
                        {

                            newVent.Rotate(Math.PI);
                        }
                    }
                    var connectors2 = newVent2.GetAppropriateConnector(oldVent.CableTray);
                    if (connectors2 != null && connectors2.Count > 1)
                    {
                        if (connectors2[0].CoordinateSystem.BasisY.IsAlmostEqualTo(connectors2[1].CoordinateSystem.BasisZ))
                        {
                            newVent2.Rotate(Math.PI);
                        }
                    }
                }

                // Regeneration makes the moves and rotations current before the moved piece's ends
                // are read back.
                doc.Regenerate();


                HYCableTray connecter = new HYCableTray(pipeChild);
                // movePoint is the midpoint of the moved piece, and targetPoint is ipXYZ shifted
                // by the offset, which equals middle in the right-angle case.
                XYZ movePoint = (connecter.EndXYZ + connecter.StartXYZ) / 2;

                XYZ targetPoint = ipXYZ + transDir * Math.Abs(distance);
                // By the triangle inequality the sum equals the direct distance only when middle
                // lies on the segment from targetPoint to movePoint. Span 10, distance 2, angle
                // 45° put middle 2 from targetPoint and movePoint 5 from it: 2 + 3 is not over 5,
                // so work goes on; angle 10° gives 2 / 0.176 ≈ 11.3, past movePoint, so the sum
                // exceeds 5 and the call is redone.
                if (middle.DistanceTo(movePoint) + targetPoint.DistanceTo(middle) > targetPoint.DistanceTo(movePoint))
                {
                    // Rolling back undoes both splits and the move, so pipeID names the original
                    // whole tray again. The retry passes the signed distance and isDirect as true,
                    // so the distance rule at the top is not applied again.
                    st.RollBack();
                    doc.Regenerate();
                    return NewPipePIANYI(doc.GetElement(pipeID) as CableTray, xyz1, xyz2, signedDistance, Math.PI / 2, model, true);
                }

                //建立连接
                HYCableTrayConnect createFitting = new HYCableTrayConnect();
                // The first joint, at ipXYZ between beam1 and the first new segment, goes through
                // HYCableTrayConnect.
                createFitting.NewElbowFitting(new List<CableTray> { beam1, newBeam });//创建弯头

                // The new segment's end nearest middle is joined to the moved piece's end nearest
                // ipXYZ, then the moved piece's end nearest egXYZ to the second segment's end
                // nearest middle2.
                NewPipeConnect(newBeam, pipeChild, middle, ipXYZ);
                NewPipeConnect(pipeChild, newBeam2, egXYZ, middle2);
                createFitting.NewElbowFitting(new List<CableTray> { newBeam2, pipeOn });//创建弯头
                isDone = true;
            }
            catch (Exception)
            {
                // A failed step rolls the SubTransaction back, so the document is left as it was
                // before this call.
                UseTransaction(st, false);
            }
            finally
            {
                // Runs on every exit: after success it commits, while after a rollback in catch or
                // before the retry the status is no longer Started and nothing further happens.
                UseTransaction(st, true);
            }
            return isDone;
        }

        /// <summary>
        /// Round connectors give the tray's Diameter; any other shape gives its Width, the value
        /// the minimum sideways offset is scaled from.
        /// </summary>
        private double GetDiameter(CableTray cableTray)
        {
            double diameter = 0;
            HYCableTray ventBeam = new HYCableTray(cableTray);
            if (ventBeam.CustomConnectorStart.Connector.Shape == ConnectorSharp.Round)
            {
                double beamDiameter = cableTray.Diameter;
                diameter = beamDiameter;
            }
            else
            {
                double portWidth = cableTray.Width;
                diameter = portWidth;
            }

            return diameter;
        }

        /// <summary>
        /// Round connectors give Diameter; any other shape gives Height, the value the "centet"
        /// vertical offset is scaled from.
        /// </summary>
        private double GetSideLength(CableTray cableTray)
        {
            double sideLength = 0;
            HYCableTray ventBeam = new HYCableTray(cableTray);
            if (ventBeam.CustomConnectorStart.Connector.Shape == ConnectorSharp.Round)
            {
                double beamDiameter = cableTray.Diameter;
                sideLength = beamDiameter;
            }
            else
            {
                double portHeight = cableTray.Height;
                sideLength = portHeight;
            }
            return sideLength;


        }

        /// <summary>
        /// Acts only on a Started or Error status, so calling it twice, as catch and finally do, is
        /// harmless: the second call finds RolledBack or Committed and leaves it alone.
        /// </summary>
        private void UseTransaction(SubTransaction st, bool isCommit)
        {
            if (st != null)
            {
                TransactionStatus ts = 0;
                ts = st.GetStatus();
                if (ts == TransactionStatus.Started)
                {
                    if (isCommit)
                        st.Commit();
                    else
                        st.RollBack();
                }
                else if (ts == TransactionStatus.Error)
                {
                    st.RollBack();
                }
            }
        }

        /// <summary>
        /// For each tray the end connector closer to the given point is chosen, the end one when
        /// both are equally close, since the test is strictly less than. Example: a tray from
        /// (0,0,0) to (5,0,0) with StartXYZ at (5,0,1) uses its end connector. The two are joined
        /// directly with the document's NewElbowFitting.
        /// </summary>
        private void NewPipeConnect(CableTray pipeA, CableTray pipeB, XYZ StartXYZ, XYZ EndXYZ)
        {
            HYCableTray ventA = new HYCableTray(pipeA);
            HYCableTray ventB = new HYCableTray(pipeB);
            Connector connectorA = ventA.CustomConnectorStart.Connector.Origin.DistanceTo(StartXYZ) < ventA.CustomConnectorEnd.Connector.Origin.DistanceTo(StartXYZ) ? ventA.CustomConnectorStart.Connector : ventA.CustomConnectorEnd.Connector;
            Connector connectorB = ventB.CustomConnectorStart.Connector.Origin.DistanceTo(EndXYZ) < ventB.CustomConnectorEnd.Connector.Origin.DistanceTo(EndXYZ) ? ventB.CustomConnectorStart.Connector : ventB.CustomConnectorEnd.Connector;
            connectorA.Owner.Document.Create.NewElbowFitting(connectorA, connectorB);
        }

        /// <summary>
        /// Here xyzDirection is a second point, not a vector: its projection tells which piece
        /// moves after one split at xyz1. idPipe stays, egPipe (holding that point) is shifted
        /// whole, and one new segment with one elbow pair joins them, so the returned true means a
        /// single offset step was made.
        /// </summary>
        public bool NewPipePIANYI(CableTray pipe, XYZ xyz1, double distance, double angle, string model, XYZ xyzDirection)
        {
            ElementId pipeID = pipe.Id;
            bool isDone = false;
            Document doc = pipe.Document;
            XYZ xyzDirection_ = (xyzDirection - xyz1).Normalize();
            xyzDirection_ = new XYZ(-xyzDirection_.Y, xyzDirection_.X, 0);
            xyzDirection_ = xyzDirection_.Normalize();
            // Unlike the two-point overload, "centet" here only raises an offset below six times
            // the side length and keeps larger ones; there is no isDirect flag, so a retry passes
            // through this rule again with a value that already meets it.
            if (model == "centet")
            {
                if (Math.Abs(distance) < 6 * GetSideLength(pipe))
                {
                    if (distance < 0)
                        distance = -6 * GetSideLength(pipe);
                    else
                        distance = 6 * GetSideLength(pipe);
                }
            }
            else
            {
                if (Math.Abs(distance) < 3.2 * GetDiameter(pipe))
                {
                    if (distance < 0)
                        distance = -3.2 * GetDiameter(pipe);
                    else
                        distance = 3.2 * GetDiameter(pipe);
                }
            }

            SubTransaction st = new SubTransaction(doc);
            try
            {
                st.Start();

                HYCableTray vent = new HYCableTray(pipe);


                XYZ v = vent.CustomConnectorStart.Connector.CoordinateSystem.BasisX.Normalize();
                XYZ p = vent.CustomConnectorStart.Connector.Origin + v * 10;
                if (!RevitToolsHelp.judgePointIsAnotherLine(vent.GetLocationCurve() as Line, p))
                {
                    v = -1 * v.Normalize();
                }
                XYZ ipXYZ = vent.GetProject(xyz1);
                XYZ egXYZ = vent.GetProject(xyzDirection);


                IList<CableTray> pipes = new List<CableTray>();
                pipes = vent.Separate(ipXYZ);

                CableTray idPipe = null;
                CableTray egPipe = null;
                HYCableTray other = new HYCableTray(pipes.ElementAt(0));
                HYCableTray thisv = new HYCableTray(pipes.ElementAt(1));
                // The piece on which the second point's projection lies is egPipe, the part that
                // gets shifted; the other is idPipe, which stays fixed.
                if (thisv.IsPointOnCableTrayCurve(egXYZ, 0.000001))
                {
                    idPipe = pipes.ElementAt(0);
                    egPipe = pipes.ElementAt(1);
                }
                else
                {
                    idPipe = pipes.ElementAt(1);
                    egPipe = pipes.ElementAt(0);
                }

                XYZ transDir = null;
                //传入的参数处理
                if (model == "line")
                {
                    // For "line" the sign of distance picks which side of the run the shift goes
                    // to.
                    if (distance > 0)
                        transDir = xyzDirection_;
                    else
                        transDir = -1 * xyzDirection_;
                }

                if (model == "centet")
                {
                    if (distance > 0)
                        transDir = new XYZ(0, 0, 1);
                    else
                        transDir = new XYZ(0, 0, -1);
                }
                double signedDistance = distance;
                CableTray newBeam = null;
                XYZ middle = null;

                //偏移管O和管B
                distance = Math.Abs(distance);
                // The whole piece beyond xyz1 moves, so its far end and whatever joins it there
                // move with it.
                ElementTransformUtils.MoveElement(doc, egPipe.Id, transDir * Math.Abs(distance));

                if (angle == Math.PI / 2)
                {

                    middle = ipXYZ + transDir * Math.Abs(distance);
                    newBeam = NewPipe(idPipe, ipXYZ, middle);

                }
                else
                {

                    // A sloped bend point is pulled toward egXYZ by distance / tan(angle), the
                    // same rule as the first bend of the two-point overload.
                    middle = ipXYZ + transDir * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (egXYZ - ipXYZ).Normalize();
                    newBeam = NewPipe(idPipe, ipXYZ, middle);
                }

                //每一段管的方向和角度 不重要  只要连接件的方向旋转对就可以了
                HYCableTray newVent = new HYCableTray(newBeam);
                HYCableTray oldVent = new HYCableTray(egPipe);
                // Same orientation steps as in the two-point tray overload, applied to the single
                // new segment against the moved piece.
                if (newVent.IsZAxis() && oldVent.IsXAxis())
                {
                    newVent.Rotate90();

                }
                else
                {
                    if (newVent.IsZAxis() && !oldVent.IsYAxis())
                    {
                        double angle_xAx = oldVent.GetXAxisAngle();
                        newVent.Rotate((Math.PI / 2 - angle_xAx));

                    }
                }

                if (newVent.IsZAxis())
                {
                    var connectors = newVent.GetAppropriateConnector(oldVent.CableTray);
                    if (connectors != null && connectors.Count > 1)
                    {
                        if (connectors[0].CoordinateSystem.BasisY.IsAlmostEqualTo(connectors[1].CoordinateSystem.BasisZ))
                        {
                            newVent.Rotate(Math.PI);
                        }
                    }
                }

                doc.Regenerate();

                HYCableTray connecter = new HYCableTray(egPipe);
                // The retry test here is whether middle lies on the moved piece's curve; in the
                // right-angle case middle equals the moved end at ipXYZ shifted by the offset,
                // which is where that piece now starts.
                var nearest = connecter.IsPointOnCableTrayCurve(middle);
                if (!nearest)
                {
                    st.RollBack();
                    doc.Regenerate();
                    // The retry keeps the sign of the requested offset.
                    return NewPipePIANYI((doc.GetElement(pipeID) as CableTray), xyz1, signedDistance, Math.PI / 2, model, xyzDirection);
                }

                //建立连接
                HYCableTrayConnect createFitting = new HYCableTrayConnect();

                // idPipe and the new segment meet at ipXYZ through HYCableTrayConnect; the new
                // segment's end nearest middle is then joined to egPipe's end nearest ipXYZ.
                createFitting.NewElbowFitting(new List<CableTray> { idPipe, newBeam });//创建弯头
                NewPipeConnect(newBeam, egPipe, middle, ipXYZ);


                isDone = true;
            }
            catch (Exception)
            {
                UseTransaction(st, false);
            }
            finally
            {
                UseTransaction(st, true);
            }
            return isDone;
        }


        /// <summary>
        /// Conduit form of the two-point offset: split at both projected points, move the middle
        /// piece, and join it back with two copied segments. The size rule asks the user first, and
        /// the joints are all made by NewPipeConnect with no connector rotation step.
        /// </summary>
        public bool NewPipePIANYI(Conduit pipe, XYZ xyz1, XYZ xyz2, double distance, double angle, string model, bool isDirect = false)
        {
            ElementId pipeID = pipe.Id;
            bool isDone = false;
            Document doc = pipe.Document;
            XYZ xyzDirection = (xyz2 - xyz1).Normalize();
            xyzDirection = new XYZ(-xyzDirection.Y, xyzDirection.X, 0);
            xyzDirection = xyzDirection.Normalize();


            // Both models use the same floor of 12 times Diameter; only offsets below it bring up
            // the dialog, and larger values pass unchanged.
            if (!isDirect)
            {
                if (model == "centet")
                {
                    if (Math.Abs(distance) < 12 * pipe.Diameter)
                    {
                        var dialog = ShowDialog("所输入的管段将自动调整至合理距离");
                        // Yes sets the offset to ±12 × Diameter with its sign kept, e.g. diameter
                        // 0.1 and distance -0.5 give -1.2; No keeps the entered value; Cancel or
                        // closing the box returns false before any SubTransaction starts.
                        if (dialog == DialogResult.Yes)
                        {
                            if (distance < 0)
                                distance = -12 * ((MEPCurve)pipe).Diameter;
                            else
                                distance = 12 * ((MEPCurve)pipe).Diameter;
                        }
                        else if (dialog == DialogResult.No)
                        {

                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (Math.Abs(distance) < 12 * pipe.Diameter)
                    {
                        var dialog = ShowDialog("所输入的管段过小，将自动调整至合理距离");
                        if (dialog == DialogResult.Yes)
                        {
                            if (distance < 0)
                                distance = -12 * pipe.Diameter;
                            else
                                distance = 12 * pipe.Diameter;
                        }
                        else if (dialog == DialogResult.No)
                        { }
                        else
                        {
                            return false;
                        }
                    }
                }
            }


            SubTransaction st = new SubTransaction(doc);
            try
            {
                st.Start();

                HYConduit vent = new HYConduit(pipe);
                XYZ p1 = new XYZ(100, 100, 100);
                XYZ newp1 = vent.GetProject(p1);

                XYZ v = vent.CustomConnectorStart.Connector.CoordinateSystem.BasisX.Normalize();
                XYZ p = vent.CustomConnectorStart.Connector.Origin + v * 10;
                if (!RevitToolsHelp.judgePointIsAnotherLine(vent.GetLocationCurve() as Line, p))
                {
                    v = -1 * v.Normalize();
                }
                XYZ ipXYZ = vent.GetProject(xyz1);
                XYZ egXYZ = vent.GetProject(xyz2);

                IList<Conduit> pipes = new List<Conduit>();
                pipes = vent.Separate(ipXYZ);

                Conduit beam1 = null;
                Conduit beam2 = null;

                Conduit pipeOn = null;
                Conduit pipeChild = null;
                HYConduit vent1 = new HYConduit(pipes.ElementAt(0));
                HYConduit vent2 = new HYConduit(pipes.ElementAt(1));
                // The piece holding egXYZ is split again; the other piece, on the xyz1 side, is
                // beam1 and stays in place.
                if (vent2.IsPointOnCableTrayCurve(egXYZ, 0.000001))
                {
                    beam1 = pipes.ElementAt(0);
                    beam2 = pipes.ElementAt(1);
                }
                else
                {
                    beam1 = pipes.ElementAt(1);
                    beam2 = pipes.ElementAt(0);
                }

                //偏移管头

                IList<Conduit> pipes2 = new List<Conduit>();
                HYConduit pipeExtend = new HYConduit(beam2);
                pipes2 = pipeExtend.Separate(egXYZ);
                // The piece whose midpoint is farther, summed over both points, lies outside the
                // span and stays as pipeOn; the nearer one is pipeChild and is moved.
                if (GetCenter(pipes2.ElementAt(0)).DistanceTo(egXYZ) + GetCenter(pipes2.ElementAt(0)).DistanceTo(ipXYZ) >
                    GetCenter(pipes2.ElementAt(1)).DistanceTo(egXYZ) + GetCenter(pipes2.ElementAt(1)).DistanceTo(ipXYZ))
                {
                    pipeOn = pipes2.ElementAt(0);
                    pipeChild = pipes2.ElementAt(1);
                }
                else
                {
                    pipeOn = pipes2.ElementAt(1);
                    pipeChild = pipes2.ElementAt(0);
                }

                XYZ transDir = null;
                //传入的参数处理
                if (model == "line")
                {
                    // As for trays, "line" shifts along the plan perpendicular and "centet"
                    // straight up or down by the sign of distance.
                    if (distance > 0)
                        transDir = xyzDirection;
                    else
                        transDir = xyzDirection;
                }

                if (model == "centet")
                {
                    if (distance > 0)
                        transDir = new XYZ(0, 0, 1);
                    else
                        transDir = new XYZ(0, 0, -1);
                }
                double signedDistance = distance;
                Conduit newBeam = null;
                Conduit newBeam2 = null;
                XYZ middle = null;
                XYZ middle2 = null;

                distance = Math.Abs(distance);
                ElementTransformUtils.MoveElement(doc, pipeChild.Id, transDir * Math.Abs(distance));

                // Bend points follow the tray rule: straight along transDir at a right angle,
                // pulled in by distance / tan(angle) otherwise.
                if (angle == Math.PI / 2)
                {

                    middle = ipXYZ + transDir * Math.Abs(distance);
                    middle2 = egXYZ + transDir * Math.Abs(distance);
                    newBeam = NewPipe(beam1, ipXYZ, middle);
                    newBeam2 = NewPipe(beam1, egXYZ, middle2);

                }
                else
                {

                    middle = ipXYZ + transDir * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (egXYZ - ipXYZ).Normalize();
                    middle2 = egXYZ + transDir * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (ipXYZ - egXYZ).Normalize();
                    newBeam = NewPipe(beam1, ipXYZ, middle);
                    newBeam2 = NewPipe(beam1, egXYZ, middle2);
                }


                HYConduit connecter = new HYConduit(pipeChild);
                XYZ movePoint = (connecter.EndXYZ + connecter.StartXYZ) / 2;

                XYZ targetPoint = ipXYZ + transDir * Math.Abs(distance);
                // Same triangle test as for trays: middle must lie between the shifted start point
                // and the moved piece's midpoint, or all changes are rolled back and the call is
                // redone at a right angle with isDirect true.
                if (middle.DistanceTo(movePoint) + targetPoint.DistanceTo(middle) > targetPoint.DistanceTo(movePoint))
                {
                    st.RollBack();
                    doc.Regenerate();
                    return NewPipePIANYI((doc.GetElement(pipeID) as Conduit), xyz1, xyz2, signedDistance, Math.PI / 2, model, true);
                }

                //建立连接
                NewPipeConnect(beam1, newBeam, ipXYZ, ipXYZ);//先连接长边
                NewPipeConnect(newBeam, pipeChild, middle, ipXYZ);
                NewPipeConnect(pipeChild, newBeam2, egXYZ, middle2);
                NewPipeConnect(newBeam2, pipeOn, egXYZ, egXYZ);


                isDone = true;
            }
            catch (Exception e)
            {
                // This overload alone shows the exception text before rolling back; the others
                // fail with only a false result.
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                UseTransaction(st, false);
            }
            finally
            {
                UseTransaction(st, true);
            }
            return isDone;
        }

        /// <summary>
        /// For each conduit the connector closer to its point is chosen, the end connector on a
        /// tie, and the two are joined with the document's NewElbowFitting.
        /// </summary>
        private void NewPipeConnect(Conduit pipeA, Conduit pipeB, XYZ StartXYZ, XYZ EndXYZ)
        {
            HYConduit ventA = new HYConduit(pipeA);
            HYConduit ventB = new HYConduit(pipeB);
            Connector connectorA = ventA.CustomConnectorStart.Connector.Origin.DistanceTo(StartXYZ) < ventA.CustomConnectorEnd.Connector.Origin.DistanceTo(StartXYZ) ? ventA.CustomConnectorStart.Connector : ventA.CustomConnectorEnd.Connector;
            Connector connectorB = ventB.CustomConnectorStart.Connector.Origin.DistanceTo(EndXYZ) < ventB.CustomConnectorEnd.Connector.Origin.DistanceTo(EndXYZ) ? ventB.CustomConnectorStart.Connector : ventB.CustomConnectorEnd.Connector;
            connectorA.Owner.Document.Create.NewElbowFitting(connectorA, connectorB);
        }

        /// <summary>
        /// Conduit form of the one-point offset: split at xyz1, shift the piece holding the second
        /// point's projection, and join it back with one copied segment. The offset rule asks the
        /// user as in the two-point conduit overload, and a retry asks again only if the kept
        /// offset is still below 12 × Diameter.
        /// </summary>
        public bool NewPipePIANYI(Conduit pipe, XYZ xyz1, double distance, double angle, string model, XYZ xyzDirection)
        {
            ElementId pipeID = pipe.Id;
            bool isDone = false;
            Document doc = pipe.Document;
            XYZ xyzDirection_ = (xyzDirection - xyz1).Normalize();
            xyzDirection_ = new XYZ(-xyzDirection_.Y, xyzDirection_.X, 0);
            xyzDirection_ = xyzDirection_.Normalize();

            if (model == "centet")
            {
                if (Math.Abs(distance) < 12 * pipe.Diameter)
                {
                    var dialog = ShowDialog("所输入的管段将自动调整至合理距离");
                    if (dialog == DialogResult.Yes)
                    {
                        if (distance < 0)
                            distance = -12 * ((MEPCurve)pipe).Diameter;
                        else
                            distance = 12 * ((MEPCurve)pipe).Diameter;
                    }
                    else if (dialog == DialogResult.No)
                    {

                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (Math.Abs(distance) < 12 * pipe.Diameter)
                {
                    var dialog = ShowDialog("所输入的管段过小，将自动调整至合理距离");
                    if (dialog == DialogResult.Yes)
                    {
                        if (distance < 0)
                            distance = -12 * pipe.Diameter;
                        else
                            distance = 12 * pipe.Diameter;
                    }
                    else if (dialog == DialogResult.No)
                    {

                    }
                    else
                    {
                        return false;
                    }
                }
            }

            SubTransaction st = new SubTransaction(doc);
            try
            {
                st.Start();

                HYConduit vent = new HYConduit(pipe);


                XYZ v = vent.CustomConnectorStart.Connector.CoordinateSystem.BasisX.Normalize();
                XYZ p = vent.CustomConnectorStart.Connector.Origin + v * 10;
                if (!RevitToolsHelp.judgePointIsAnotherLine(vent.GetLocationCurve() as Line, p))
                {
                    v = -1 * v.Normalize();
                }
                XYZ ipXYZ = vent.GetProject(xyz1);
                XYZ egXYZ = vent.GetProject(xyzDirection);

                IList<Conduit> pipes = new List<Conduit>();
                pipes = vent.Separate(ipXYZ);


                Conduit idPipe = null;
                Conduit egPipe = null;
                HYConduit other = new HYConduit(pipes.ElementAt(0));
                HYConduit thisv = new HYConduit(pipes.ElementAt(1));
                // The piece on which the second point's projection lies is egPipe and is moved;
                // idPipe stays.
                if (thisv.IsPointOnCableTrayCurve(egXYZ, 0.000001))
                {
                    idPipe = pipes.ElementAt(0);
                    egPipe = pipes.ElementAt(1);
                }
                else
                {
                    idPipe = pipes.ElementAt(1);
                    egPipe = pipes.ElementAt(0);
                }


                XYZ transDir = null;
                //传入的参数处理
                if (model == "line")
                {
                    if (distance > 0)
                        transDir = xyzDirection_;
                    else
                        transDir = -1 * xyzDirection_;
                }

                if (model == "centet")
                {
                    if (distance > 0)
                        transDir = new XYZ(0, 0, 1);
                    else
                        transDir = new XYZ(0, 0, -1);
                }
                double signedDistance = distance;
                Conduit newBeam = null;

                XYZ middle = null;

                distance = Math.Abs(distance);
                // The whole egPipe piece moves, with no orientation steps afterwards for conduits.
                ElementTransformUtils.MoveElement(doc, egPipe.Id, transDir * Math.Abs(distance));

                if (angle == Math.PI / 2)
                {
                    middle = ipXYZ + transDir * Math.Abs(distance);
                    newBeam = NewPipe(idPipe, ipXYZ, middle);

                }
                else
                {
                    middle = ipXYZ + transDir * Math.Abs(distance) + Math.Abs(distance) / Math.Tan(angle) * (egXYZ - ipXYZ).Normalize();
                    newBeam = NewPipe(idPipe, ipXYZ, middle);
                }


                HYConduit connector = new HYConduit(egPipe);
                // If middle is not on the moved conduit, everything since Start is rolled back and
                // the call is repeated at a right angle with the signed offset.
                var nearest = connector.IsPointOnCableTrayCurve(middle);
                if (!nearest)
                {
                    st.RollBack();
                    doc.Regenerate();
                    return NewPipePIANYI((doc.GetElement(pipeID) as Conduit), xyz1, signedDistance, Math.PI / 2, model, xyzDirection);
                }

                // idPipe and the new segment are joined at their ends nearest ipXYZ; the new
                // segment's end nearest middle then meets egPipe's end nearest ipXYZ.
                NewPipeConnect(idPipe, newBeam, ipXYZ, ipXYZ);
                NewPipeConnect(newBeam, egPipe, middle, ipXYZ);

                isDone = true;
            }
            catch (Exception)
            {
                UseTransaction(st, false);
            }
            finally
            {
                UseTransaction(st, true);
            }
            return isDone;
        }

        /// <summary>
        /// Raises the stretch of one tray between two points by offSet along Z, with slopes at
        /// angle at both ends. cableTrays[0] and cableTrays[1] must be the same element and both
        /// lists need at least two entries. A zero offSet returns true with no change; slopes that
        /// would not fit return false; any other failure rolls back and rethrows.
        /// </summary>
        public bool CableTrayRoundBeam(IList<CableTray> cableTrays, IList<XYZ> xyzs, double offSet, double angle)
        {
            bool isdone = false;
            SubTransaction st = null;
            try
            {
                if (cableTrays.Count < 2 || xyzs.Count < 2)
                {
                    throw new ArgumentNullException("传入参数列表为空!");
                }
                if (cableTrays[0].Id != cableTrays[1].Id)
                {
                    throw new Exception("传入参数的两个风管不是同一个，请重新选择！");
                }
                if (0 == offSet)
                {
                    return true;
                }
                // Any tangent below 0.0001, negative ones included, counts as zero and gives
                // distanceX 0, so the rising and falling trays are straight vertical.
                double tan = Math.Tan(angle);
                if (tan < 0.0001)
                {
                    tan = 0;
                }
                double distanceX = 0;
                if (0 != tan)
                {
                    // Horizontal run of each slope: offSet 2 at π/4 gives 2; at 30° (tan ≈ 0.577)
                    // it gives about 3.46.
                    distanceX = Math.Abs(offSet / tan);
                }
                if (Math.Abs(distanceX) < 0.0001)
                {
                    distanceX = 0;
                }
                // Both slopes must fit inside the span: points 6 apart with distanceX 3.46 need
                // 6.93 ≥ 6, so false is returned before any change is made.
                if (distanceX * 2 >= xyzs[0].DistanceTo(xyzs[1]))
                {
                    return false;
                }
                Document doc = cableTrays[0].Document;
                HYCableTray beamO = new HYCableTray(cableTrays[0]);
                // The new trays are placed on the level read from the source tray's start level
                // parameter.
                ElementId id = cableTrays[0].get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId();
                if (!beamO.IsPointOnDuctCurve(beamO.GetProject(xyzs[0])) || !beamO.IsPointOnDuctCurve(beamO.GetProject(xyzs[1])))
                {
                    throw new Exception("传入的点不在风管上!");
                }
                // A false CheckFirstElbow stops the call before the SubTransaction starts.
                if (!beamO.CheckFirstElbow())
                {
                    throw new Exception("最开始的弯头是立管，请勿连续调用此方法！");
                }
                st = new SubTransaction(doc);
                st.Start();
                // The original end positions are kept so that, after the splits, the piece still
                // touching an original end can be told apart from the middle one.
                XYZ orSXyz = beamO.CustomConnectorStart.XYZ;
                XYZ orEXyz = beamO.CustomConnectorEnd.XYZ;
                ElementId typeId = beamO.CableTray.GetTypeId();
                XYZ oldStart = beamO.GetGlobalOnCenterLinePoint(xyzs[0]);
                XYZ oldEnd = beamO.GetGlobalOnCenterLinePoint(xyzs[1]);
                XYZ direction = (oldEnd - oldStart).Normalize();
                XYZ xs = new XYZ();
                XYZ xe = new XYZ();
                // xs and xe are the raised corners, each inset by distanceX from its own point
                // toward the other.
                xs = oldStart + direction * distanceX + offSet * XYZ.BasisZ;
                xe = oldEnd - direction * distanceX + offSet * XYZ.BasisZ;
                IList<CableTray> cableTrays1 = beamO.Separate(oldStart);
                doc.Regenerate();
                HYCableTray one = null;
                HYCableTray three = null;
                HYCableTray two = null;
                // Which of the first split's results is kept as `one` depends on whether the
                // element wrapped by beamO still contains oldEnd; the element that does is split a
                // second time at oldEnd.
                if (beamO.IsPointOnCableTrayCurve(oldEnd))
                {
                    one = new HYCableTray(cableTrays1[1]);
                    IList<CableTray> cableTrays2 = beamO.Separate(oldEnd);
                    doc.Regenerate();
                    // If the element split at oldEnd still has a connector at an original end,
                    // cableTrays2[0] is kept as three and cableTrays2[1] is the middle piece;
                    // otherwise the two swap.
                    if (beamO.CustomConnectorStart.XYZ.IsAlmostEqualTo(orSXyz) ||
                        beamO.CustomConnectorStart.XYZ.IsAlmostEqualTo(orEXyz) ||
                        beamO.CustomConnectorEnd.XYZ.IsAlmostEqualTo(orSXyz) ||
                        beamO.CustomConnectorEnd.XYZ.IsAlmostEqualTo(orEXyz))
                    {
                        three = new HYCableTray(cableTrays2[0]);
                        two = new HYCableTray(cableTrays2[1]);
                    }
                    else
                    {
                        three = new HYCableTray(cableTrays2[1]);
                        two = new HYCableTray(cableTrays2[0]);
                    }
                }
                else
                {
                    HYCableTray beam1 = new HYCableTray(cableTrays1[1]);
                    one = new HYCableTray(cableTrays1[0]);
                    IList<CableTray> cableTrays2 = beam1.Separate(oldEnd);
                    doc.Regenerate();
                    if (beam1.CustomConnectorStart.XYZ.IsAlmostEqualTo(orSXyz) ||
                        beam1.CustomConnectorStart.XYZ.IsAlmostEqualTo(orEXyz) ||
                        beam1.CustomConnectorEnd.XYZ.IsAlmostEqualTo(orSXyz) ||
                        beam1.CustomConnectorEnd.XYZ.IsAlmostEqualTo(orEXyz))
                    {
                        three = new HYCableTray(cableTrays2[0]);
                        two = new HYCableTray(cableTrays2[1]);
                    }
                    else
                    {
                        three = new HYCableTray(cableTrays2[1]);
                        two = new HYCableTray(cableTrays2[0]);
                    }
                }
                // The piece between the points is removed and replaced by three new trays, so it
                // must not be used after this.
                doc.Delete(two.CableTray.Id);
                doc.Regenerate();
                XYZ nxs = oldStart;
                XYZ nxm = xs;
                XYZ nxm1 = xe;
                XYZ nxe = oldEnd;
                // The new trays run oldStart→xs up the first slope, xs→xe along the raised level,
                // and xe→oldEnd down the second slope, all with the original type and level.
                CableTray newBeamOne = CableTray.Create(doc, typeId, oldStart, xs, id);
                CableTray newBeamTwo = CableTray.Create(doc, typeId, xs, xe, id);
                CableTray newBeamThree = CableTray.Create(doc, typeId, xe, oldEnd, id);
                // All three new trays take their writable parameters from `one`, so their size
                // matches the kept outer piece.
                CopyDataType(one.CableTray, newBeamOne, doc);
                CopyDataType(one.CableTray, newBeamTwo, doc);
                CopyDataType(one.CableTray, newBeamThree, doc);
                doc.Regenerate();
                HYCableTray newBeamOneV = new HYCableTray(newBeamOne);
                // The outer trays get their end points set again through the wrapper right after
                // creation.
                newBeamOneV.StartXYZ = nxs;
                newBeamOneV.EndXYZ = nxm;
                HYCableTray newBeamTwoV = new HYCableTray(newBeamTwo);
                HYCableTray newBeamThreeV = new HYCableTray(newBeamThree);
                newBeamThreeV.StartXYZ = nxm1;
                newBeamThreeV.EndXYZ = nxe;
                // The middle tray is the reference here: a vertical first tray is turned by
                // Rotate90 when the middle tray runs along X, or by π/2 minus its X-axis angle
                // when it runs along neither X nor Y; the third tray gets the same turn.
                if (newBeamOneV.IsZAxis() && newBeamTwoV.IsXAxis())
                {
                    newBeamOneV.Rotate90();
                    newBeamThreeV.Rotate90();
                }
                else
                {
                    if (newBeamOneV.IsZAxis() && !newBeamTwoV.IsYAxis())
                    {
                        double angle_xAx = newBeamTwoV.GetXAxisAngle();
                        newBeamOneV.Rotate((Math.PI / 2 - angle_xAx));
                        newBeamThreeV.Rotate((Math.PI / 2 - angle_xAx));
                    }
                }
                // Vertical outer trays are turned a further π when the first connector pair from
                // GetAppropriateConnector has BasisY equal to the other's BasisZ, each tray tested
                // on its own.
                if (newBeamOneV.IsZAxis())
                {
                    var connectors = newBeamOneV.GetAppropriateConnector(newBeamTwoV.CableTray);
                    if (connectors != null && connectors.Count > 1)
                    {
                        if (connectors[0].CoordinateSystem.BasisY.IsAlmostEqualTo(connectors[1].CoordinateSystem.BasisZ))
                        {
                            newBeamOneV.Rotate(Math.PI);
                        }
                    }
                    var connectors1 = newBeamThreeV.GetAppropriateConnector(newBeamTwoV.CableTray);
                    if (connectors1 != null && connectors1.Count > 1)
                    {
                        if (connectors1[0].CoordinateSystem.BasisY.IsAlmostEqualTo(connectors1[1].CoordinateSystem.BasisZ))
                        {
                            newBeamThreeV.Rotate(Math.PI);
                        }
                    }
                }
                doc.Regenerate();
                HYCableTrayConnect createFitting = new HYCableTrayConnect();
                // Four elbows are made in order along the run: kept piece to first slope, slope to
                // raised tray, raised tray to second slope, second slope to the far kept piece.
                createFitting.NewElbowFitting(new List<CableTray> { one.CableTray, newBeamOne });
                createFitting.NewElbowFitting(new List<CableTray> { newBeamOne, newBeamTwo });
                createFitting.NewElbowFitting(new List<CableTray> { newBeamTwo, newBeamThree });
                createFitting.NewElbowFitting(new List<CableTray> { newBeamThree, three.CableTray });
                doc.Regenerate();
                // Committing here marks success; finally rolls back on every other exit, so an
                // exception anywhere after Start leaves the tray unsplit.
                st.Commit();
                isdone = true;
                return isdone;
            }
            catch (Exception ex)
            {
                isdone = false;
                throw ex;
            }
            finally
            {
                if (st != null)
                {
                    if (st.GetStatus() != TransactionStatus.Committed)
                    {
                        st.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Copies values into every writable parameter of the new tray from the parameter with the
        /// same Definition on old, by storage type: doubles (except the one with id -1114132),
        /// element ids, integers, and strings only when the parameter is shared. Old must carry
        /// each such definition, since get_Parameter is read without a null check. Runs in its own
        /// SubTransaction nested inside the caller's.
        /// </summary>
        private void CopyDataType(CableTray old, CableTray @new, Document doc)
        {
            SubTransaction st = new SubTransaction(doc);
            st.Start();
            foreach (Parameter p in @new.Parameters)
            {
                switch (p.StorageType)
                {
                    case StorageType.Double:
                        if (p.Id.IntegerValue == -1114132)
                        {
                            break;
                        }
                        if (!p.IsReadOnly)
                        {
                            p.Set(old.get_Parameter(p.Definition).AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        ElementId id = p.AsElementId();
                        if (!p.IsReadOnly)
                        {
                            p.Set(old.get_Parameter(p.Definition).AsElementId());
                        }
                        break;
                    case StorageType.Integer:
                        if (!p.IsReadOnly)
                        {
                            p.Set(old.get_Parameter(p.Definition).AsInteger());
                        }
                        break;
                    case StorageType.String:
                        if (!p.IsReadOnly && p.IsShared)
                        {
                            p.Set(old.get_Parameter(p.Definition).AsString());
                        }
                        break;
                }
            }
            // Should Commit report Error, the nested changes are rolled back, leaving the new tray
            // with its created values.
            TransactionStatus status = st.Commit();
            if (status == TransactionStatus.Error)
            {
                st.RollBack();
            }
        }
    }

}
