/*
 * Builds replacement ducts with a chosen cross-section and prepares pairs of ducts to be joined by
 * an elbow. CreateDuctByShape copies a source duct's system, type and level onto a new segment,
 * picking a round duct type when a rectangular duct becomes round. AlignDuctOffset shifts one duct
 * vertically against another. mergeElbow makes sure both ducts' routing preferences name an elbow,
 * and a transition when their sizes differ, loading default families if needed, and then places
 * the elbow where the ducts meet. These methods create, move and regenerate elements, so they must
 * run inside an open transaction on the document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Only rectangular source ducts are handled. Rectangular to round creates the duct with
        /// Duct.Create, and rectangular to rectangular goes through RevitToolsHelp.NewDuct. Every
        /// other combination, including any round source, throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.DB.Mechanical.Duct CreateDuctByShape(Autodesk.Revit.DB.Mechanical.Duct srcDuct, ConnectorProfileType shapeType, XYZ startXYZ, XYZ endXYZ)
        {
            Autodesk.Revit.DB.Mechanical.Duct duct = null;
            Autodesk.Revit.DB.Document document = srcDuct.Document;
            PipeExtend<Duct> pipeExtend = new PipeExtend<Duct>(srcDuct);
            if (pipeExtend.Shape == ConnectorProfileType.Rectangular && shapeType == ConnectorProfileType.Round)
            {
                // The new duct takes the source's system type and start level, and id2 keeps the
                // source's duct type as the fallback.
                ElementId id = srcDuct.GetParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsElementId();
                ElementId id2 = srcDuct.GetParameter(BuiltInParameter.ELEM_TYPE_PARAM).AsElementId();
                ElementId id3 = srcDuct.GetParameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsElementId();
                ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Mechanical.DuctType));
                FilteredElementCollector source = new FilteredElementCollector(document);
                FilteredElementCollector source2 = source.WherePasses(elementClassFilter);
                // The first round type whose family and type name passes the filter replaces the source
                // type. If none matches, the new duct keeps srcDuct's type.
                foreach (Autodesk.Revit.DB.Mechanical.DuctType ductType in source2)
                {
                    // The family and type names are joined only so the substring test on the next
                    // lines can check both at once.
                    string text = ductType.FamilyName + "--" + ductType.Name;
                    if (ductType.Shape == ConnectorProfileType.Round)
                    {
                        bool flag = text.Contains("非标");
                        if (!flag)
                        {
                            id2 = ductType.Id;
                            break;
                        }
                    }
                }
                // Both points are used exactly as given, so the caller sets the new segment's
                // position and length.
                duct = Autodesk.Revit.DB.Mechanical.Duct.Create(document, id, id2, id3, startXYZ, endXYZ);
            }
            else if (pipeExtend.Shape == ConnectorProfileType.Rectangular && shapeType == ConnectorProfileType.Rectangular)
            {
                duct = RevitToolsHelp.NewDuct(srcDuct, startXYZ, endXYZ);
            }
            else
            {
                // The exception carries no message, so callers only learn that the shape pair was
                // not supported.
                throw new Exception();
            }
            return duct;
        }

        /// <summary>
        /// With mode 0, duct2 moves up by offSet + h1/2 − h2/2 − offSet2. For example, offSet 3, h1
        /// 1, offSet2 2 and h2 0.5 give a move of 1.25, so 3.25 + 0.25 equals 3 + 0.5. With mode 2,
        /// the same numbers give a move of 0.75, so 2.75 − 0.25 equals 3 − 0.5. Any other mode
        /// leaves duct2 in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AlignDuctOffset(Autodesk.Revit.DB.Mechanical.Duct duct1, Autodesk.Revit.DB.Mechanical.Duct duct2, int blnStartOrEnd)
        {
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct1);
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend2 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(duct2);
            double heightOrDiameter = pipeExtend.GetHeightOrDiameter();
            double offSet = pipeExtend.GetOffSet();
            double heightOrDiameter2 = pipeExtend2.GetHeightOrDiameter();
            double offSet2 = pipeExtend2.GetOffSet();
            // This is the unit Z vector, so scaling it by the offset gives a purely vertical move.
            XYZ origin = new XYZ(0.0, 0.0, 1.0);
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
            if (blnStartOrEnd == 0)
            {
                double offset = offSet + heightOrDiameter / 2.0 - heightOrDiameter2 / 2.0 - offSet2;
                rotateFamilyHelp.MoveElement(offset * origin, duct2);
                // Regenerating makes later reads of duct2's geometry see the moved position.
                duct1.Document.Regenerate();
            }
            if (blnStartOrEnd == 2)
            {
                double offset2 = offSet - heightOrDiameter / 2.0 + heightOrDiameter2 / 2.0 - offSet2;
                rotateFamilyHelp.MoveElement(offset2 * origin, duct2);
                duct1.Document.Regenerate();
            }
        }

        /// <summary>
        /// When f1 does not lie along the Y axis, f2 and common1 are both rotated by π minus f1's
        /// X-axis angle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mergeAlignment(PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> f1, PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> f2, PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> common1, PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> common2, PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> notcommon, int offsetConsider)
        {
            if (!f1.IsYAxis())
            {
                double xAxisAngle = f1.GetXAxisAngle();
                f2.Rotate(Math.PI - xAxisAngle);
                common1.Rotate(Math.PI - xAxisAngle);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mergeElbow(PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> f1, PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> f2, XYZ intersectionPoint, Autodesk.Revit.DB.Document doc)
        {
            string message = string.Empty;
            // This reads the part from the first elbow rule in f1's duct type routing preferences.
            // The result is null when that part is not a FamilySymbol.
            FamilySymbol familySymbol = doc.GetElement(((MEPCurveType)f1.Piping.DuctType).RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Elbows, 0).MEPPartId) as FamilySymbol;
            if (familySymbol == null)
            {
                // If TryLoadElbowSymbol yields nothing, a default elbow family is chosen by the
                // connector shape of f1's start.
                if (!TryLoadElbowSymbol(doc, out familySymbol))
                {
                    SubTransaction subTransaction = null;
                    try
                    {
                        // The sub-transaction groups the family load, activation and regeneration,
                        // so a failure can roll all of them back together.
                        subTransaction = new SubTransaction(doc);
                        subTransaction.Start();
                        ConnectDuctManage connectDuctManage = new ConnectDuctManage();
                        if (f1.StartConnector.Connector.Shape == ConnectorProfileType.Round)
                        {
                            familySymbol = connectDuctManage.GetFamilySymbol("圆风管-弯头 - 常规", doc, ref message);
                        }
                        else
                        {
                            familySymbol = connectDuctManage.GetFamilySymbol("矩形风管-弯头 - 常规", doc, ref message);
                        }
                        if (familySymbol == null)
                        {
                            throw new Exception("默认风管配件加载失败！请自行加载！");
                        }
                        // A symbol must be active before instances of it can be placed, and
                        // regenerating before the commit applies that activation.
                        RevitToolsHelp.ActivateFamilySymbol(familySymbol);
                        doc.Regenerate();
                        subTransaction.Commit();
                    }
                    catch (Exception)
                    {
                        // Rollback is attempted only while the sub-transaction is still Started.
                        // The bare throw then passes the original exception to the caller.
                        if (subTransaction != null && subTransaction.GetStatus() != TransactionStatus.Committed)
                        {
                            if (subTransaction.GetStatus() == TransactionStatus.Started)
                            {
                                subTransaction.RollBack();
                            }
                        }
                        throw;
                    }
                }
                // Writing the symbol into f1's first elbow rule lets the elbow fitting created
                // below resolve to it.
                bool flag = f1.ChangeFirstElbow(familySymbol);
                if (!flag)
                {
                    throw new Exception("无法更换风管弯头族");
                }
            }
            FamilySymbol familySymbol2 = doc.GetElement(((MEPCurveType)f2.Piping.DuctType).RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Elbows, 0).MEPPartId) as FamilySymbol;
            if (familySymbol2 == null)
            {
                // f2 reuses f1's elbow symbol, so both ducts name the same elbow family.
                familySymbol2 = familySymbol;
                bool flag = f2.ChangeFirstElbow(familySymbol2);
                if (!flag)
                {
                    throw new Exception("无法更换风管弯头族");
                }
            }
            // Widths and heights are compared with a 0.0001 tolerance, so 1.0 and 1.00005 count as
            // equal. A real size difference also requires a transition rule.
            if (Math.Abs(f1.GetWeightOrDiameter() - f2.GetWeightOrDiameter()) > 0.0001 || Math.Abs(f1.GetHeightOrDiameter() - f2.GetHeightOrDiameter()) > 0.0001)
            {
                // The transition comes from f1's type, or from a default family chosen by shape.
                // The same symbol is then set on both ducts.
                FamilySymbol familySymbol3 = doc.GetElement(((MEPCurveType)f1.Piping.DuctType).RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Transitions, 0).MEPPartId) as FamilySymbol;
                if (familySymbol3 == null)
                {
                    ConnectDuctManage connectDuctManage = new ConnectDuctManage();
                    if (f1.StartConnector.Connector.Shape == ConnectorProfileType.Round)
                    {
                        familySymbol3 = connectDuctManage.GetFamilySymbol("同心-圆形-圆角 - 常规 - LPDuctTrans", doc, ref message);
                    }
                    else
                    {
                        familySymbol3 = connectDuctManage.GetFamilySymbol("矩形-一般-一般（渐变）", doc, ref message);
                    }
                    if (familySymbol3 == null)
                    {
                        throw new Exception("无法加载变径族");
                    }
                }
                f1.ChangeFirstTransition(familySymbol3);
                f2.ChangeFirstTransition(familySymbol3);
            }
            // The result is null when the two duct lines have no intersection, and in that case no
            // elbow is placed.
            XYZ xYZ = f1.IntersectionPoint(f2.Piping);
            if (xYZ != null)
            {
                Connector appropriateConnector = f1.GetAppropriateConnector(xYZ);
                Connector appropriateConnector2 = f2.GetAppropriateConnector(xYZ);
                // An elbow is created only when both ducts have a connector near the point and
                // neither connector is already joined.
                if (appropriateConnector != null && appropriateConnector2 != null && !appropriateConnector.IsConnected && !appropriateConnector2.IsConnected)
                {
                    doc.Create.NewElbowFitting(appropriateConnector, appropriateConnector2);
                }
            }
            // The final regeneration brings the new fitting and the changed routing rules up to
            // date for the caller.
            doc.Regenerate();
        }
    }
}
