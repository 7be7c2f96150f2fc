/*
 * Annotates the active section view with the MEP runs that cross it. It first clears the view's
 * dimensions, text notes and 标注线 detail lines, then collects the pipes, ducts, cable trays and
 * conduits that run along the view direction, plus the walls, floors, ceilings and levels. Execute
 * drives the sequence. Overlapping runs are dropped, and FindTruncatedLine draws stepped leader
 * lines below each run's cross point and stacks size, name and elevation texts on the left and
 * right. RowDim then builds a horizontal dimension chain from reference planes that the Draw
 * helpers collect in the shared lists m_DownReferencePlanes and m_UpReferencePlanes. Column
 * dimensions from DrawAndMarkTube only run when BeOffset is false, which the settings from
 * GetTubeSynthesize never give. The code modifies the document directly and through
 * sub-transactions, so Execute needs an open transaction from its caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DB = Autodesk.Revit.DB;
using System.IO;
using WELROREN.Command.FormCmd;
using WELROREN.Command.LJLogic;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using Autodesk.Revit.DB.Mechanical;

namespace WELROREN.HVAC
{
    public partial class OpearComprhsivPipelineSec
    {
        /// <summary>
        /// Document that every collector, creation call and sub-transaction works on. It and
        /// m_UIDoc stay null after the parameterless constructor, so only the two-argument
        /// constructor leaves an instance that Execute can use.
        /// </summary>
        Document m_Doc;
        UIDocument m_UIDoc;
        /// <summary>
        /// Read only in Execute, for the version check before the viewer hide/unhide step.
        /// </summary>
        ExternalCommandData m_CommandData;

        /// <summary>
        /// 偏移数值
        /// </summary>
        private double m_OffsetDisValue = 50;
        /// <summary>
        /// 标注的垂直间距，默认单位：mm
        /// </summary>
        private double m_DimVerticalOffset = 250;

        /// <summary>
        /// Version number string of the running application, for example "2016". GetTextLengths
        /// converts it with Convert.ToInt32 and GetOffSetOfModifyCrossPointAndTextWidth switches on
        /// it, so it must hold a numeric version before either runs.
        /// </summary>
        string m_RevitVer = "";

        /// <summary>
        /// Settings set by Execute from GetTubeSynthesize. Per element type, the Pipe, Duct,
        /// CableTray and Conduit flags choose between DrawPipeAndGetReferenceArray (one plane at
        /// the run's point) and DrawTubeAndGetReferenceArray (planes offset by the distance eleSort
        /// reports). BeOffset gates the column dimensions and the elevation texts.
        /// </summary>
        TubeSynthesize m_TS = null;

        /// <summary>
        /// Reference planes whose normal lies along the view's RightDirection. The Draw helpers add
        /// them when RowDim calls with rightToleft true; RowDim then deduplicates them, hides them
        /// in floor plans and uses them as references of the horizontal chain.
        /// </summary>
        List<ReferencePlane> m_DownReferencePlanes = new List<ReferencePlane>();

        /// <summary>
        /// Reference planes whose normal lies along UpDirection. The Draw helpers add them when
        /// DrawAndMarkTube calls with rightToleft false, and each DrawAndMarkTube call empties the
        /// list first.
        /// </summary>
        List<ReferencePlane> m_UpReferencePlanes = new List<ReferencePlane>();

        /// <summary>
        /// Sets only the defaults. m_Doc, m_UIDoc and m_CommandData stay null and m_RevitVer stays
        /// empty, so Execute cannot run on an instance built this way.
        /// </summary>
        public OpearComprhsivPipelineSec()
        {
            m_OffsetDisValue = 50;
            m_DimVerticalOffset = 250;
            m_RevitVer = "";
            m_TS = null;

            m_DownReferencePlanes = new List<ReferencePlane>();
            m_UpReferencePlanes = new List<ReferencePlane>();
        }

        /// <summary>
        /// m_Doc is the passed document while m_UIDoc comes from the command data's active UI
        /// document. The code uses m_Doc.ActiveView and m_UIDoc.ActiveView as the same view, so
        /// document should be the active document.
        /// </summary>
        public OpearComprhsivPipelineSec(Document document, ExternalCommandData commandData)
        {
            m_OffsetDisValue = 50;
            m_DimVerticalOffset = 250;
            m_RevitVer = "";
            m_TS = null;

            m_DownReferencePlanes = new List<ReferencePlane>();
            m_UpReferencePlanes = new List<ReferencePlane>();

            m_Doc = document;
            m_UIDoc = commandData.Application.ActiveUIDocument;
            m_CommandData = commandData;
            m_RevitVer = m_Doc.Application.VersionNumber;
            // Scales the second-line offset once per instance, from 250 mm to 375 mm.
            // DrawAndMarkTube and RowDim use it as the distance between their first and second
            // dimension lines.
            m_DimVerticalOffset = 1.5 * m_DimVerticalOffset;
        }

        /// <summary>
        /// Fixed settings. Pipes and conduits take the single-plane path, ducts and cable trays the
        /// two-plane path. BeOffset true makes Execute skip DrawAndMarkTube and lets
        /// GetEleSpecificationName produce elevation texts.
        /// </summary>
        public TubeSynthesize GetTubeSynthesize()
        {
            TubeSynthesize tubeSynthesize = new TubeSynthesize();
            tubeSynthesize.Pipe = true;
            tubeSynthesize.Duct = false;
            tubeSynthesize.CableTray = false;
            tubeSynthesize.Conduit = true;
            tubeSynthesize.BeOffset = true;
            return tubeSynthesize;
        }

        public void Execute()
        {
            // m_TS has to be set before anything below, because FindTruncatedLine and RowDim read
            // it through the text and draw helpers.
            this.m_TS = GetTubeSynthesize();
            //删除不必要的构件
            DeleteEleAndGetEleNeedToCol();
            //获取综合管线
            List<Element> plumEles = GetElemsOfComprhsivPipeline(m_Doc, true);
            //删除平行的构件
            DeleteSameLocEle(ref plumEles);
            //获取所有综合管线外其他构件
            List<Element> otherEle = GetElemsOfComprhsivPipeline(m_Doc, false);
            string ver2018;
            // Nothing is drawn when no run crosses the section; only the version step below still
            // runs. By this point the earlier deletions have already cleared the view's old
            // annotations.
            if (plumEles.Count > 0)
            {
                XYZ leftEndPoint, rightEndPoint;
                // Draws the leaders and texts and returns the midpoint between the left and right
                // extremes. leftEndPoint and rightEndPoint are the outer ends of the text columns
                // and serve as anchors for the column dimensions.
                XYZ pipeDirection = FindTruncatedLine(m_Doc, plumEles, otherEle, out leftEndPoint, out rightEndPoint);
                List<Element> allEles = new List<Element>();
                allEles.AddRange(plumEles);
                allEles.AddRange(otherEle);
                ElementSort eleSort = new ElementSort(m_Doc);

                // Keeps one run per cross point. FindTruncatedLine filtered its own copy, but its
                // reassignment does not reach plumEles, so the filter is applied again here.
                List<Element> plumElesSameDir = GetElemsWithSameDirection(plumEles);
                // RowDim receives the rows from eleSort.RowSort and adds references from every
                // element in allEles, runs and structure alike.
                RowDim(eleSort.RowSort(plumElesSameDir), eleSort, allEles, otherEle);
                // GetTubeSynthesize sets BeOffset to true, so with the settings Execute uses,
                // these column dimensions are not drawn.
                if (!this.m_TS.BeOffset)
                {
                    // The left column is dimensioned first, anchored at the left text end, then
                    // the right column at the right end. Each call resets m_UpReferencePlanes, so
                    // the two sides do not share planes.
                    DrawAndMarkTube(eleSort.ColSort(plumElesSameDir, true,pipeDirection), true, eleSort, otherEle, leftEndPoint);
                    DrawAndMarkTube(eleSort.ColSort(plumElesSameDir, false,pipeDirection), false, eleSort, otherEle, rightEndPoint);
                }
            }
            ver2018 = m_CommandData.Application.Application.VersionNumber;
            // The block below runs only when the application's version string is exactly "2018".
            if (ver2018 == "2018")
            {
                View currView = m_UIDoc.ActiveView;
                // Searches OST_Viewers elements across the whole document and keeps the first one
                // that can be hidden in the active view and whose name equals the view's name.
                FilteredElementCollector dimTypeCollector = new FilteredElementCollector(m_Doc);
                dimTypeCollector.OfCategory(BuiltInCategory.OST_Viewers);
                Element darge = null;
                foreach (Element tempElem in dimTypeCollector)
                {
                    if (tempElem.CanBeHidden(currView) && tempElem.Name.Equals(currView.Name))
                    {
                        darge = tempElem;
                        break;
                    }
                }
                if (darge != null)
                {
                    IList<ElementId> elemIds = new List<ElementId>();
                    elemIds.Add(darge.Id);
                    // Hiding and then unhiding the same element leaves its visibility as it was
                    // before.
                    currView.HideElements(elemIds);
                    currView.UnhideElements(elemIds);
                }
            }
        }


        /// <summary>
        /// 删除不必要的构件
        /// </summary>
        /// <returns></returns>
        private void DeleteEleAndGetEleNeedToCol()
        {
            //删除标注
            List<ElementId> dimEleIds = new FilteredElementCollector(m_Doc, m_Doc.ActiveView.Id)
                .OfCategory(BuiltInCategory.OST_Dimensions).ToList<Element>().ConvertAll<ElementId>(e => e.Id);
            // Deletes every dimension owned by the active view, including those from an earlier
            // run, so Execute can be repeated without stacking annotations.
            m_Doc.Delete(dimEleIds);
            //删除线
            List<Element> lineEles = new FilteredElementCollector(m_Doc, m_Doc.ActiveView.Id)
                .OfClass(typeof(CurveElement)).ToList<Element>();
            // Only detail lines in the line style named 标注线 are removed. ReturnLineStyleId gives
            // that style to every leader, connector and marker line this class draws; other detail
            // lines stay.
            foreach (Element ele in lineEles)
            {
                if (ele is DetailLine)
                {
                    if ((ele as DetailLine).LineStyle.Name == "标注线")
                    {
                        m_Doc.Delete(ele.Id);
                    }
                }
            }
            //删除文字注释
            List<ElementId> textNoteEleIds = new FilteredElementCollector(m_Doc, m_Doc.ActiveView.Id)
                .OfCategory(BuiltInCategory.OST_TextNotes).ToList<Element>().ConvertAll<ElementId>(e => e.Id);
            // Removes every text note in the active view, not only the labels this class created.
            m_Doc.Delete(textNoteEleIds);

        }

        /// <summary>
        /// 删除位置重合的构件
        /// </summary>
        /// <param name="plumEles"></param>
        private void DeleteSameLocEle(ref List<Element> plumEles)
        {
            // Null or empty input is left as it is. Elements without a curve location are removed.
            // For each kept element, every later element whose line IsLineOnLine reports as lying
            // on it is removed, so among overlapping runs the first in list order survives.
            if (plumEles == null || plumEles.Count < 1)
                return;

            List<Element> elemsLoc = new List<Element>();
            int i = 0;
            while (i < plumEles.Count)
            {
                LineExtend eleCurrent = GetLineByElem(plumEles[i]);
                if (eleCurrent == null)
                {
                    plumEles.RemoveAt(i);
                }
                else
                {
                    // elemsLoc receives only elements that passed the null check. At the end it
                    // replaces the caller's list through the ref parameter.
                    elemsLoc.Add(plumEles[i]);

                    for (int j = i + 1; j < plumEles.Count; j++)
                    {
                        LineExtend eleNext = GetLineByElem(plumEles[j]);
                        if (eleNext == null)
                        {
                            plumEles.RemoveAt(j);
                            // Stepping j back after RemoveAt keeps the element that moved into
                            // slot j from being skipped.
                            j--;
                            continue;
                        }
                        if (eleCurrent.IsLineOnLine(eleNext.Line))
                        {
                            plumEles.RemoveAt(j);
                            j--;
                            continue;
                        }
                    }
                }
                i++;
            }
            plumEles = elemsLoc;
        }

        private LineExtend GetLineByElem(Element ele)
        {
            // Elements placed by a point, or with no location, give null, and callers treat that
            // as not a run.
            LocationCurve locationCurve = ele.Location as LocationCurve;
            if (locationCurve == null)
            {
                return null;
            }
            // The line is built from the curve's two end points only, so an arc is treated as its
            // chord.
            return new LineExtend(locationCurve.Curve.GetEndPoint(0), locationCurve.Curve.GetEndPoint(1));
        }

        /// <summary>
        /// 去除与视图横线交点重合的构件
        /// </summary>
        /// <param name="elems"></param>
        /// <returns></returns>
        private List<Element> GetElemsWithSameDirection(List<Element> elems)
        {
            List<Element> elemsRslt = new List<Element>();
            // Cross points are taken on the view's horizontal through its origin; see
            // GetAllElemCrossPot.
            Dictionary<Element, XYZ> crossPoints = GetAllElemCrossPot(m_Doc, elems);
            Dictionary<Element, XYZ> usedPoints = new Dictionary<Element, XYZ>();
            foreach (KeyValuePair<Element, XYZ> item in crossPoints)
            {
                // An element is dropped when its cross point is within 0.0001 ft of one already
                // kept, so of two runs at the same spot the one reached first in crossPoints
                // survives. The Any scan makes the filter quadratic in the number of runs.
                if (!usedPoints.Any(s => s.Value.IsAlmostEqualTo(item.Value, 0.0001)))
                {
                    usedPoints.Add(item.Key, item.Value);
                    elemsRslt.Add(item.Key);
                }
            }
            return elemsRslt;
        }

        /// <summary>
        /// 开始做标注
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="rightToLeft"></param>
        /// <returns></returns>
        private bool DrawAndMarkTube(List<List<Element>> pipes, bool rightToLeft, ElementSort eleSort, List<Element> otherEle, XYZ crossPoint)
        {

            // Starting from an empty list means only planes created in this call enter the column
            // dimension.
            this.m_UpReferencePlanes = new List<ReferencePlane>();
            ReferenceArray referenceArr = new ReferenceArray();
            List<double> distanceCanNotUseList = new List<double>();
            LineExtend upOffsetCenterLine = null;
            LineExtend pipeCenterLine = null;
            // A zero anchor falls back to the view origin.
            if (crossPoint.IsAlmostEqualTo(new XYZ(0,0,0)))
                crossPoint = this.m_Doc.ActiveView.Origin;
            if (rightToLeft)
            {
                // Both lines run along UpDirection. upOffsetCenterLine sits m_OffsetDisValue (50
                // mm) to the left of the anchor. pipeCenterLine sits further out by
                // m_DimVerticalOffset × view scale / 100: at 1:100 that is 50 + 375 = 425 mm, at
                // 1:50 it is 50 + 187.5 = 237.5 mm.
                upOffsetCenterLine = new LineExtend(crossPoint - NumbericTools.mmToFeet(m_OffsetDisValue) * m_Doc.ActiveView.RightDirection, crossPoint - NumbericTools.mmToFeet(m_OffsetDisValue) * m_Doc.ActiveView.RightDirection + m_Doc.ActiveView.UpDirection);
                pipeCenterLine = new LineExtend(crossPoint - (NumbericTools.mmToFeet(m_OffsetDisValue) + NumbericTools.mmToFeet(m_DimVerticalOffset) * m_Doc.ActiveView.Scale / 100) * m_Doc.ActiveView.RightDirection, crossPoint - (NumbericTools.mmToFeet(m_OffsetDisValue) + NumbericTools.mmToFeet(m_DimVerticalOffset) * m_Doc.ActiveView.Scale / 100) * m_Doc.ActiveView.RightDirection + m_Doc.ActiveView.UpDirection);
            }
            else
            {
                // Mirror of the left-side lines, placed to the right of the anchor.
                upOffsetCenterLine = new LineExtend(crossPoint + NumbericTools.mmToFeet(m_OffsetDisValue) * m_Doc.ActiveView.RightDirection, crossPoint + NumbericTools.mmToFeet(m_OffsetDisValue) * m_Doc.ActiveView.RightDirection + m_Doc.ActiveView.UpDirection);
                pipeCenterLine = new LineExtend(crossPoint + (NumbericTools.mmToFeet(m_OffsetDisValue) + NumbericTools.mmToFeet(m_DimVerticalOffset) * m_Doc.ActiveView.Scale / 100) * m_Doc.ActiveView.RightDirection, crossPoint + (NumbericTools.mmToFeet(m_OffsetDisValue) + NumbericTools.mmToFeet(m_DimVerticalOffset) * m_Doc.ActiveView.Scale / 100) * m_Doc.ActiveView.RightDirection + m_Doc.ActiveView.UpDirection);
            }
            // Only the first row is processed, because the break at the end of the loop body
            // leaves after one pass.
            foreach (var rows in pipes)
            {
                if  (rows!=null && rows.Count()>0)
                {
                    // Reverses the row in place, which changes the list that ColSort returned, so
                    // elements are visited in the opposite order.
                    rows.Reverse();
                }
                foreach (var pipe in rows)
                {
                    if (pipe is Pipe)
                    {
                        // Every call passes rightToleft false whatever this method's rightToLeft
                        // is. The helpers therefore always add UpDirection-normal planes to
                        // m_UpReferencePlanes, and the shared distanceCanNotUseList keeps at most
                        // one plane per Z value.
                        if (m_TS.Pipe)
                            DrawPipeAndGetReferenceArray(pipeCenterLine, pipe, eleSort, referenceArr, false, distanceCanNotUseList);
                        else
                            DrawTubeAndGetReferenceArray(pipeCenterLine, pipe, eleSort, referenceArr, false, distanceCanNotUseList);

                    }
                    else if (pipe is Conduit)
                    {
                        if (m_TS.Conduit)
                            DrawPipeAndGetReferenceArray(pipeCenterLine, pipe, eleSort, referenceArr, false, distanceCanNotUseList);
                        else
                            DrawTubeAndGetReferenceArray(pipeCenterLine, pipe, eleSort, referenceArr, false, distanceCanNotUseList);
                    }
                    else if (pipe is Duct)
                    {
                        if (m_TS.Duct)
                            DrawPipeAndGetReferenceArray(pipeCenterLine, pipe, eleSort, referenceArr, false, distanceCanNotUseList);
                        else
                            DrawTubeAndGetReferenceArray(pipeCenterLine, pipe, eleSort, referenceArr, false, distanceCanNotUseList);
                    }
                    else if (pipe is CableTray)
                    {
                        if (m_TS.CableTray)
                            DrawPipeAndGetReferenceArray(pipeCenterLine, pipe, eleSort, referenceArr, false, distanceCanNotUseList);
                        else
                            DrawTubeAndGetReferenceArray(pipeCenterLine, pipe, eleSort, referenceArr, false, distanceCanNotUseList);
                    }
                }
                break;
            }
            //开始标注上标高
            ReferenceArray upReferenceArr = new ReferenceArray();
            // Planes within 1 mm of an earlier one along the first plane's normal are removed, and
            // referenceArr is rebuilt from the remaining planes.
            m_UpReferencePlanes = DelSameLocRef(m_UpReferencePlanes);
            referenceArr = ConvertToRefArr(m_UpReferencePlanes);
            // Structure references from eleSort go into both arrays. The main dimension gets them
            // together with the run planes; the outer dimension gets them alone.
            List<Reference> upReferenceList = eleSort.GetUpAndDownReference(otherEle);
            foreach (var upReferene in upReferenceList)
            {
                referenceArr.Append(upReferene);
                upReferenceArr.Append(upReferene);
            }
            // A dimension needs at least two references, so with fewer the method stops before
            // creating any dimension. The planes already made stay in the document.
            if (referenceArr.Size < 2)
                return false;
            m_Doc.Regenerate();
            Dimension Dim = m_Doc.Create.NewDimension(m_Doc.ActiveView, upOffsetCenterLine.Line, referenceArr, GetNewDimType());
            Dim.ResetDimTextPos();
            // ChangeBreakOff edits the dimension type, so the change applies to every dimension
            // using that type.
            ChangeBreakOff(Dim);
            //开始标注下标高
            if (upReferenceArr.Size >=1)
            {
                // A single structure reference can reach this point. Any exception from
                // NewDimension is caught and ignored, and the main dimension stays either way.
                try
                {
                    Dimension downDim = m_Doc.Create.NewDimension(m_Doc.ActiveView, pipeCenterLine.Line, upReferenceArr, GetNewDimType());

                    downDim.ResetDimTextPos();
                    ChangeBreakOff(downDim);
                }
                catch (Exception)
                {
                }
            }

            m_Doc.Regenerate();
            return true;
        }

        private List<ReferencePlane> DelSameLocRef(List<ReferencePlane> refs)
        {
            List<ReferencePlane> returnRefs = new List<ReferencePlane>();
            // Fewer than two planes need no filtering and are returned as they are.
            if (refs == null || refs.Count < 2)
                return refs;

            // All planes are measured along the normal of the first one, so the filter only
            // separates planes that are parallel to it.
            LineExtend newHor = GetHorLine(refs[0]);

            if (newHor == null)
                return refs;
            //删除同一位置的
            for (int i = 0; i < refs.Count; i++)
            {
                returnRefs.Add(refs[i]);
                // Projecting each FreeEnd onto that line gives the plane's position along the
                // normal. Later planes within 1/304.8 ft (1 mm) of a kept one are dropped. For
                // example, positions 0, 0.5 mm and 10 mm keep the first and the third.
                XYZ pointRef = newHor.GetProject(refs[i].FreeEnd);
                for (int j = i + 1; j < refs.Count; j++)
                {
                    XYZ pointRefJ = newHor.GetProject(refs[j].FreeEnd);
                    if (pointRef.DistanceTo(pointRefJ) < 1 / 304.8)
                    {
                        // The caller's list is shortened as well, and the dropped planes remain in
                        // the document.
                        refs.RemoveAt(j);
                        j--;
                    }
                }
            }
            return returnRefs;
        }

        /// <summary>
        /// 将参考平面转为参考数组
        /// </summary>
        /// <param name="referenPlanes"></param>
        /// <returns></returns>
        private ReferenceArray ConvertToRefArr(List<ReferencePlane> referenPlanes)
        {
            // Keeps list order. Null or empty input gives an empty array, which the callers' size
            // checks then handle.
            ReferenceArray referenceArray = new ReferenceArray();
            if (referenPlanes == null || referenPlanes.Count < 1)
                return referenceArray;
            //初始化分割Ref数组
            foreach (ReferencePlane referenPlane in referenPlanes)
            {
                referenceArray.Append(referenPlane.GetReference());
            }
            return referenceArray;
        }

        /// <summary>
        /// 获取参考平面法线方向的无界线
        /// </summary>
        /// <param name="referenPlane"></param>
        /// <returns></returns>
        private LineExtend GetHorLine(ReferencePlane referenPlane)
        {
            LineExtend newHorLine = null;
            if (referenPlane == null)
                return newHorLine;
            // The line starts at FreeEnd, runs along the plane's Normal and is made unbounded, so
            // points projected beyond its two defining points still land on it.
            XYZ dir = referenPlane.Normal;

            newHorLine = new LineExtend(referenPlane.FreeEnd, referenPlane.FreeEnd.Add(dir));
            newHorLine.MakeUnBound();
            return newHorLine;
        }

        /// <summary>
        /// 开始标注下标高
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        private bool RowDim(List<List<Element>> pipes, ElementSort eleSort, List<Element> totalElem, List<Element> otherEle)
        {
            ReferenceArray referenceArr = new ReferenceArray();

            // leftPoint is what eleSort.GetDirectionInstance gives for the structure elements
            // along UpDirection. Without it, nothing is dimensioned.
            XYZ leftPoint = eleSort.GetDirectionInstance(otherEle,m_UIDoc.ActiveView.UpDirection, true);
            if (leftPoint==null)
                return false;
            // Both dimension lines run along RightDirection and are raised in world Z from
            // leftPoint: 50 mm for offsetCenterLine and 50 + 375 mm for bigRadiusLine.
            LineExtend offsetCenterLine = new LineExtend(new XYZ(leftPoint.X, leftPoint.Y, leftPoint.Z + NumbericTools.mmToFeet(m_OffsetDisValue)), new XYZ(leftPoint.X, leftPoint.Y, leftPoint.Z + NumbericTools.mmToFeet(m_OffsetDisValue)) + m_Doc.ActiveView.RightDirection);
            LineExtend bigRadiusLine = new LineExtend(new XYZ(leftPoint.X, leftPoint.Y, leftPoint.Z + NumbericTools.mmToFeet(m_OffsetDisValue) + NumbericTools.mmToFeet(m_DimVerticalOffset)), new XYZ(leftPoint.X, leftPoint.Y, leftPoint.Z + NumbericTools.mmToFeet(m_OffsetDisValue) + NumbericTools.mmToFeet(m_DimVerticalOffset)) + m_Doc.ActiveView.RightDirection);
            // True during the first row only. Pipes and conduits on the two-plane path are skipped
            // in later rows, while ducts and cable trays are handled in every row.
            bool IsfirstPoint = true;

            foreach (var rows in pipes)
            {
                foreach (var pipe in rows)
                {
                    if (pipe is Pipe)
                    {
                        // With GetTubeSynthesize's flags, pipes and conduits take this branch.
                        // Each call adds one plane through the run's point to
                        // m_DownReferencePlanes.
                        if (m_TS.Pipe)
                            DrawPipeAndGetReferenceArray(offsetCenterLine, pipe, eleSort, referenceArr, true, null);
                        else
                        {
                            if (IsfirstPoint)
                            {
                                DrawTubeAndGetReferenceArray(offsetCenterLine, pipe, eleSort, referenceArr, true, null);
                            }
                            else
                                continue;
                        }

                    }
                    else if (pipe is Conduit)
                    {
                        if (m_TS.Conduit)
                            DrawPipeAndGetReferenceArray(offsetCenterLine, pipe, eleSort, referenceArr, true, null);
                        else
                        {
                            if (IsfirstPoint)
                            {
                                DrawTubeAndGetReferenceArray(offsetCenterLine, pipe, eleSort, referenceArr, true, null);
                            }
                            else
                                continue;
                        }

                    }
                    else if (pipe is Duct)
                    {
                        if (m_TS.Duct)
                            DrawPipeAndGetReferenceArray(offsetCenterLine, pipe, eleSort, referenceArr, true, null);
                        else
                            DrawTubeAndGetReferenceArray(offsetCenterLine, pipe, eleSort, referenceArr, true, null);
                    }
                    else if (pipe is CableTray)
                    {
                        if (m_TS.CableTray)
                            DrawPipeAndGetReferenceArray(offsetCenterLine, pipe, eleSort, referenceArr, true, null);
                        else
                            DrawTubeAndGetReferenceArray(offsetCenterLine, pipe, eleSort, referenceArr, true, null);
                    }
                }
                IsfirstPoint = false;
            }
            //开始标注下轮廓
            ReferenceArray otherRefArr = new ReferenceArray();
            // References from eleSort for all runs and structure elements are appended first, so
            // they come before the plane references in the chain.
            List<Reference> rightReferences = eleSort.GetLeftAndRightReference(totalElem);
            if (rightReferences != null)
                foreach (Reference rightReference in rightReferences)
                {
                    referenceArr.Append(rightReference);
                }
            //开始标注大气包
            m_DownReferencePlanes = DelSameLocRef(m_DownReferencePlanes);

            // Each remaining plane is hidden in every view of the first floor-plan view type, one
            // HideElements call per plane and view. The active view is affected only if it has
            // that type.
            List<View> views = this.GetFloorPlanViews(m_Doc);
            foreach (var item in m_DownReferencePlanes)
            {
                ICollection<ElementId> eleIds = new List<ElementId>();
                eleIds.Add(item.Id);
                foreach (var view in views)
                {
                    view.HideElements(eleIds);
                }
            }

            // Plane references are appended after the eleSort references.
            ReferenceArray outCircleRefAr = ConvertToRefArr(m_DownReferencePlanes);
            if (outCircleRefAr != null && outCircleRefAr.Size > 0)
            {
                foreach (Reference refer in outCircleRefAr)
                {
                    referenceArr.Append(refer);
                }
            }
            // With fewer than two references no dimension is made and false is returned. The
            // created planes stay, already hidden in the floor plans.
            if (referenceArr.Size < 2)
                return false;
            Dimension mainDim = m_Doc.Create.NewDimension(m_Doc.ActiveView, offsetCenterLine.Line, referenceArr, GetNewDimType());
            mainDim.ResetDimTextPos();
            ChangeBreakOff(mainDim);
            //开始标注大气包

            if (otherRefArr.Size > 0)
            {
                Dimension outCircleDim = m_Doc.Create.NewDimension(m_Doc.ActiveView, bigRadiusLine.Line, otherRefArr, GetNewDimType());
                outCircleDim.ResetDimTextPos();
                ChangeBreakOff(outCircleDim);
            }
            m_Doc.Regenerate();
            return true;
        }

        /// <summary>
        /// 获取视图中的所有平面视图
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public List<View> GetFloorPlanViews(Document doc)
        {
            // Only views whose type is the single ViewFamilyType from GetFloorPlanViewFamilyType
            // are collected, so floor plans of other floor-plan types are left out.
            ViewFamilyType floorPlanViewFamilyType = GetFloorPlanViewFamilyType(doc);
            List<View> floorPlanViews = new List<View>();

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> allElements = collector.OfClass(typeof(View)).ToElements();
            if (allElements != null)
            {
                foreach (Element element in allElements)
                {
                    View view = element as View;

                    if (view.GetTypeId() == floorPlanViewFamilyType.Id)
                    {
                        floorPlanViews.Add(view);
                    }
                }
            }
            return floorPlanViews;
        }

        /// <summary>
        /// 获取平面视图类型
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public ViewFamilyType GetFloorPlanViewFamilyType(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(ViewFamilyType));

            // First throws InvalidOperationException when the document has no floor-plan view
            // family type. When there are several, the collector's first match is used.
            ViewFamilyType viewFamilyTyped = collector
              .Cast<ViewFamilyType>().First<ViewFamilyType>(vft =>
                vft.ViewFamily == ViewFamily.FloorPlan);
            return viewFamilyTyped;
        }

        /// <summary>
        /// 获取参考数据的ReferenceArray
        /// </summary>
        /// <param name="referenceArray"></param>
        private List<Reference> GetReferenceArray(ReferenceArray referenceArray)
        {
            // Copies the array's references into a new list in enumeration order.
            List<Reference> references = new List<Reference>();
            IEnumerator em = referenceArray.GetEnumerator();
            em.Reset();
            while (em.MoveNext())
            {
                references.Add(em.Current as Reference);
            }
            return references;
        }

        /// <summary>
        /// 绘制精灵管并添加到标注数据
        /// </summary>
        private void DrawTubeAndGetReferenceArray(LineExtend offsetLine, Element pipe, ElementSort eleSort, ReferenceArray RefAr, bool rightToleft, List<double> distanceCanNotUse = null)
        {
            #region 绘制参考平面;
            // disPoistion is what RevitToolsHelp.GetDLineP returns for the offset line and the
            // element's two curve end points. For an element in a linked document, the point is
            // mapped with the linked document's GetPointInLinkDocument.
            XYZ disPoistion = RevitToolsHelp.GetDLineP(offsetLine.StartPoint, offsetLine.EndPoint, (pipe.Location as LocationCurve).Curve.GetEndPoint(0), (pipe.Location as LocationCurve).Curve.GetEndPoint(1));
            if (pipe.Document.IsLinked)
            {
                WELROREN.Revit.LinkedDocument linkedTem = WELROREN.Utils.LogicHelp.GetLinkedDocument(m_Doc, pipe.Id);
                disPoistion = linkedTem.GetPointInLinkDocument(disPoistion);
            }
            // The distance eleSort.GetRadiusOrHeight returns for this element and direction sets
            // how far the planes sit from disPoistion.
            double disToDirAt = eleSort.GetRadiusOrHeight(pipe, rightToleft);
            // These 0.005 ft steps only give the planes their orientation; any non-zero length
            // would define the same planes.
            XYZ upDir = 0.005 * m_UIDoc.ActiveView.UpDirection;
            XYZ viewDir = 0.005 * m_UIDoc.ActiveView.ViewDirection;
            XYZ rightDir = 0.005 * m_UIDoc.ActiveView.RightDirection;
            if (rightToleft)
            {
                #region
                // Makes two planes, at disPoistion plus and minus the distance along
                // RightDirection. Each passes through its point, the point raised along
                // UpDirection, and that point moved along ViewDirection, so its normal lies along
                // RightDirection. A distance of 0.25 ft puts the planes 0.5 ft apart.
                XYZ borderEnd2 = disPoistion + disToDirAt * m_UIDoc.ActiveView.RightDirection;
                XYZ upEnd2 = borderEnd2 + upDir;
                XYZ viewEnd2 = borderEnd2 + upDir + viewDir;
                //构件参考平面
                ReferencePlane bubbleEnd2 = m_Doc.ActiveView.Document.Create.NewReferencePlane2(borderEnd2, upEnd2, viewEnd2, m_UIDoc.ActiveView);
                m_DownReferencePlanes.Add(bubbleEnd2);
                //对照点
                XYZ borderEnd1 = disPoistion - disToDirAt * m_UIDoc.ActiveView.RightDirection;
                XYZ upEnd1 = borderEnd1 + upDir;
                XYZ viewEnd1 = borderEnd1 + upDir + viewDir;
                bubbleEnd2 = m_Doc.ActiveView.Document.Create.NewReferencePlane2(borderEnd1, upEnd1, viewEnd1, m_UIDoc.ActiveView);
                //构件参考平面
                m_Doc.Regenerate();
                m_DownReferencePlanes.Add(bubbleEnd2);
                #endregion
            }
            else
            {
                #region
                // Only the plane below disPoistion along UpDirection is made here, and its normal
                // lies along UpDirection.
                XYZ bubbleEnd2 = disPoistion - disToDirAt * m_UIDoc.ActiveView.UpDirection;
                XYZ rightEnd2 = bubbleEnd2 + rightDir;
                XYZ viewEnd2 = bubbleEnd2 + rightDir + viewDir;
                // With distanceCanNotUse null nothing is created on this branch. Otherwise the
                // plane is skipped when its Z is within 0.00001 ft of a recorded one, so runs
                // whose lower edges share a height share one plane.
                if (distanceCanNotUse != null)
                {
                    if (!distanceCanNotUse.Any(s => Math.Abs(s-bubbleEnd2.Z) < 0.00001))
                    {
                        ReferencePlane bubbleEnd21 = m_Doc.ActiveView.Document.Create.NewReferencePlane2(bubbleEnd2, rightEnd2, viewEnd2, m_UIDoc.ActiveView);
                        m_Doc.Regenerate();
                        distanceCanNotUse.Add(bubbleEnd2.Z);
                        m_UpReferencePlanes.Add(bubbleEnd21);
                    }
                    else
                        return ;
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// 用参考数据绘制管道并添加参考平面
        /// </summary>
        private void DrawPipeAndGetReferenceArray(LineExtend offsetLine, Element pipe, ElementSort eleSort, ReferenceArray ReArr, bool rightToleft, List<double> distanceCanNotUse = null)
        {
            XYZ disPoistion = RevitToolsHelp.GetDLineP(offsetLine.StartPoint, offsetLine.EndPoint, (pipe.Location as LocationCurve).Curve.GetEndPoint(0), (pipe.Location as LocationCurve).Curve.GetEndPoint(1));
            if (pipe.Document.IsLinked)
            {
                WELROREN.Revit.LinkedDocument linkedTem = WELROREN.Utils.LogicHelp.GetLinkedDocument(m_Doc, pipe.Id);
                disPoistion = linkedTem.GetPointInLinkDocument(disPoistion);
            }

            double disToDirAt = eleSort.GetRadiusOrHeight(pipe, rightToleft);
            ReferencePlane bubbleEnd = null;
            if (rightToleft)
            {
                #region
                // A plane through disPoistion spanning UpDirection and ViewDirection, so its
                // normal lies along RightDirection. Each call adds one without any position check;
                // DelSameLocRef drops near duplicates later.
                XYZ upEnd = disPoistion + 0.005 * m_UIDoc.ActiveView.UpDirection;
                XYZ viewEnd = disPoistion + 0.005 * m_UIDoc.ActiveView.UpDirection + 0.005 * m_UIDoc.ActiveView.ViewDirection;
                //构件参考平面
                bubbleEnd = m_Doc.ActiveView.Document.Create.NewReferencePlane2(disPoistion, upEnd, viewEnd, m_UIDoc.ActiveView);
                m_DownReferencePlanes.Add(bubbleEnd);
                #endregion
            }
            else
            {
                #region
                // Draws a 0.005 ft detail line along RightDirection in the 标注线 style at the run's
                // point. It is made before the duplicate check, so it appears even when the plane
                // is skipped; the next Execute deletes it with the other annotation lines.
                DetailCurve detailCurve = m_Doc.Create.NewDetailCurve(m_Doc.ActiveView,
                        new LineExtend(disPoistion, disPoistion + 0.005 * m_UIDoc.ActiveView.RightDirection).Line);
                detailCurve.LineStyle = this.m_Doc.GetElement(ReturnLineStyleId(this.m_Doc, detailCurve, "标注线"));

                // A null distanceCanNotUse, or a Z already recorded within 0.00001 ft, returns
                // early without Regenerate. Otherwise one plane with its normal along UpDirection
                // is added and its Z recorded.
                if (distanceCanNotUse != null && !distanceCanNotUse.Any(s => Math.Abs(s-disPoistion.Z) < 0.00001))
                {
                    XYZ borderEnd = disPoistion;
                    XYZ rightDir = m_UIDoc.ActiveView.RightDirection;
                    XYZ viewDir = m_UIDoc.ActiveView.ViewDirection;
                    XYZ upEnd = disPoistion + 0.005 * rightDir;
                    XYZ viewEnd = disPoistion + 0.005 * rightDir + 0.005 * viewDir;
                    //构件参考平面
                    bubbleEnd = m_Doc.ActiveView.Document.Create.NewReferencePlane2(borderEnd, upEnd, viewEnd, m_UIDoc.ActiveView);
                    distanceCanNotUse.Add(disPoistion.Z);
                    m_UpReferencePlanes.Add(bubbleEnd);
                }
                else
                    return;
                #endregion
            }
            m_Doc.Regenerate();
        }

        private DimensionType GetNewDimType()
        {
            // Uses the document's dimension type with this exact name when it exists; otherwise it
            // is copied from the template, and null comes back if the template cannot supply it.
            string key = "TH_尺寸标注样式";
            string breakTypeName = "Zigzag 3.0mm";
            DimensionType newType = null;
            FilteredElementCollector collector = new FilteredElementCollector(m_Doc);
            IList<Element> eleList = collector.OfClass(typeof(DimensionType)).ToElements();
            foreach (Element ele in eleList)
            {
                if (ele.Name == key)
                {
                    newType = ele as DimensionType;
                    break;
                }
            }
            if (newType == null)
            {
                newType = GetNewDimType(key, breakTypeName);
            }
            return newType;
        }
        /// <summary>
        /// copy 标标注样式
        /// </summary>
        /// <param name="tagetName"></param>
        /// <param name="breakTypeName"></param>
        /// <returns></returns>
        private DimensionType GetNewDimType(string tagetName, string breakTypeName)
        {
            DimensionType mdimType = null;
            string targetName = "";
            string templateTypeName = "2018";
            // The template folder is fixed at "2018" whatever m_RevitVer holds. A missing file
            // gives null before anything is opened.
            targetName = Path.Combine(Product.FamilyLocation, templateTypeName, "Annotations", "TH_尺寸标注样式.rvt");
            Document targetDoc = null;
            if (!File.Exists(targetName))
                return null;
            // The template is opened as a separate document so its types can be copied, and it is
            // closed after the copy attempt.
            targetDoc = m_Doc.Application.OpenDocumentFile(targetName);
            //获取对象
            Element sourceType = null;
            FilteredElementCollector sourceCollector = new FilteredElementCollector(targetDoc);
            ICollection<Element> targetCollection = sourceCollector.OfClass(typeof(DimensionType)).ToElements();
            foreach (Element ele in targetCollection)
            {
                if (ele.Name == tagetName)
                {
                    sourceType = ele;
                    break;
                }
            }
            Element sourceBreakType = null;
            FilteredElementCollector sourceCollector1 = new FilteredElementCollector(targetDoc);
            // The break type is searched for by name among all ElementType elements, so the first
            // element type with that name is taken.
            ICollection<Element> targetCollection1 = sourceCollector1.OfClass(typeof(ElementType)).ToElements();
            foreach (Element ele in targetCollection1)
            {
                if (ele.Name == breakTypeName)
                {
                    sourceBreakType = ele;
                    break;
                }
            }
            // Both the dimension type and the break type have to exist in the template.
            if (sourceType == null || sourceBreakType == null)
                return null;
            //开始copy
            List<ElementId> eleIds = new List<ElementId>();
            eleIds.Add(sourceType.Id);
            List<ElementId> eleIds1 = new List<ElementId>();
            eleIds1.Add(sourceBreakType.Id);
            SubTransaction trans = new SubTransaction(m_Doc);
            trans.Start();
            try
            {
                // Both sets are copied with the identity transform in one sub-transaction, and any
                // exception rolls both back, leaving mdimType null. The first id copied from the
                // dimension-type set is read back as the DimensionType.
                ICollection<ElementId> ids = ElementTransformUtils.CopyElements(targetDoc, eleIds, m_Doc, Transform.Identity, new CopyPasteOptions());
                ElementTransformUtils.CopyElements(targetDoc, eleIds1, m_Doc, Transform.Identity, new CopyPasteOptions());
                trans.Commit();
                if (ids.Count > 0)
                {
                    mdimType = m_Doc.GetElement(ids.ElementAt(0)) as DimensionType;
                }
            }
            catch
            {
                trans.RollBack();
            }
            targetDoc.Close();
            return mdimType;
        }
        /// <summary>
        /// 转换打断样式
        /// </summary>
        /// <param name="dim"></param>
        private void ChangeBreakOff(Dimension dim)
        {
            // DIM_LINE_BRK_SIZE belongs to the dimension type, so setting it changes every
            // dimension of that type. A type without the parameter is left alone.
            Parameter first = dim.DimensionType.GetParameter(BuiltInParameter.DIM_LINE_BRK_SIZE);
            if (first == null) return;
            first.Set(1);
        }

        /// <summary>
        /// 获取文字字体设置
        /// </summary>
        /// <returns></returns>
        public CommonFont GetFontSetting()
        {
            // FindTruncatedLine reads only Font, FontHeight and FontGWRotia from this object, when
            // it asks RevitVersionHelper for a text note type.
            CommonFont commonFont = new CommonFont();
            commonFont.Font = "Font";
            commonFont.FontHeight = 3;
            commonFont.FontGWRotia = 0.7;
            commonFont.Align = "Align";
            commonFont.LeadRotia = 1.1;
            commonFont.Presice = "Presice";
            commonFont.LeadDistance = 2;
            commonFont.TubeDistance = 2;
            return commonFont;
        }

        /// <summary>
        /// 获取截段线（即最大图形宽度），并在两侧标注构件名称、尺寸及标高
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="colEles"></param>
        /// <param name="otherEles"></param>
        /// <param name="leftPoint">左侧文字最外侧的点</param>
        /// <param name="rightPoint">右侧文字最外侧的点</param>
        /// <returns></returns>
        private XYZ FindTruncatedLine(Document doc, List<Element> colEles, List<Element> otherEles, out XYZ leftPoint, out XYZ rightPoint)
        {
            // Reduces colEles to one run per cross point. The reassignment is local, so the
            // caller's list is unchanged.
            List<Element> elemList = new List<Element>();
            colEles = GetElemsWithSameDirection(colEles);
            elemList.AddRange(colEles);
            elemList.AddRange(otherEles);
            ElementSort eleSort = new ElementSort(m_Doc);
            List<DB.Wall> walls = new List<DB.Wall>();
            foreach (Element tempElem in elemList)
            {
                if (tempElem is DB.Wall)
                {
                    // Keeps walls whose Orientation is parallel or opposite to RightDirection
                    // within 0.00001 rad; only these can move the left and right extremes.
                    if (System.Math.Abs((tempElem as DB.Wall).Orientation.AngleTo(m_UIDoc.ActiveView.RightDirection)) < 0.00001
                        || System.Math.Abs((tempElem as DB.Wall).Orientation.AngleTo(m_UIDoc.ActiveView.RightDirection) - Math.PI) < 0.00001)
                    {
                        walls.Add(tempElem as DB.Wall);
                    }
                }
            }
            // Extreme points of all elements along RightDirection and its opposite, as ElementSort
            // reports them. Their midpoint is the return value.
            XYZ rightInstance = eleSort.GetDirectionInstance(elemList, m_UIDoc.ActiveView.RightDirection, false);
            XYZ leftInstance = eleSort.GetDirectionInstance(elemList, -m_UIDoc.ActiveView.RightDirection, false);
            bool rightIsLimit = false;
            bool leftIsLimit = false;
            // Wall faces lying further out replace these extremes and set the matching isLimit
            // flag. That shortens the gap before the first text column on that side from 500 mm to
            // 100 mm.
            if (walls.Count > 0)
            {
                FineFarthestWallsLines(eleSort, walls, ref rightInstance, ref leftInstance, ref leftIsLimit, ref rightIsLimit);
            }

            // The cross points feed three steps: distances to a vertical at or beyond the leftmost
            // point, the lowest cross point as the base for the leaders, and the split into left
            // and right groups.
            Dictionary<Element, XYZ> ElementCrosspotList = GetAllElemCrossPot(m_Doc, colEles);
            //各构件到最外侧竖线的距离
            Dictionary<Element, double> ElementDistances = GetDistancesToFarthestLine(m_Doc, ElementCrosspotList);
            XYZ lowestPoint = FindFarthestOrign(doc, ElementCrosspotList);
            Dictionary<Element, double> leftDistances, rightDistances;
            // Smaller distances, further left, form the left group sorted ascending; larger ones
            // form the right group sorted descending. The outermost run on each side is therefore
            // first and gets the shortest leader.
            SplitByMiddleValue(ElementDistances, out leftDistances, out rightDistances);
            //绘制引出线
            Dictionary<Element, XYZ> leftLeaderEnds = DrawLeaderLines(doc, lowestPoint, ElementCrosspotList, leftDistances);
            Dictionary<Element, XYZ> rightLeaderEnds = DrawLeaderLines(doc, lowestPoint, ElementCrosspotList, rightDistances);
            CommonFont commonFont = GetFontSetting();
            // One text note type, found or made by RevitVersionHelper from the font settings, is
            // used for every label.
            TextNoteType textNoteType = RevitVersionHelper.GetTextNoteType(m_Doc, commonFont.FontHeight, commonFont.FontGWRotia, commonFont.Font);
            XYZ leftSizeEnd = new XYZ();
            XYZ rightEnd = new XYZ();
            XYZ leftEnd = new XYZ();
            XYZ rightNameEnd = new XYZ();

            //左侧：尺寸、名称、标高
            CreateAlignedTexts(doc, leftInstance, leftLeaderEnds, textNoteType, true, out leftSizeEnd, leftIsLimit, GetEleValueText, false);
            // Working outward on the left: sizes stand in a column aligned on one vertical, then
            // names and then elevations, each starting 100 mm plus its own scaled width to the
            // left of the previous column's start. Each call's extendPos becomes the next call's
            // origin.
            Dictionary<Element, XYZ> leftNameEnds = CreateStaggeredTexts(doc, leftSizeEnd, leftLeaderEnds, textNoteType, true, out leftEnd, false, 500 / 304.8, GetEleNameText, false);
            Dictionary<Element, XYZ> leftElevEnds = CreateStaggeredTexts(doc, leftEnd, leftLeaderEnds, textNoteType, true, out leftEnd, false, 100 / 304.8, GetEleSpecificationName, true);
            // With BeOffset false, or with no elevation values, no elevation texts exist, and the
            // connectors run to the name texts instead.
            if (leftElevEnds.Count == 0)
                leftElevEnds = leftNameEnds;

            //右侧：名称、尺寸、标高
            CreateStaggeredTexts(doc, rightInstance, rightLeaderEnds, textNoteType, false, out rightNameEnd, rightIsLimit, 500 / 304.8, GetEleNameText, false);
            // On the right the name column came first from rightInstance, its texts ending at a
            // common outer edge. Sizes and then elevations follow in aligned columns, each
            // starting 100 mm beyond the previous edge.
            Dictionary<Element, XYZ> rightSizeEnds = CreateAlignedTexts(doc, rightNameEnd, rightLeaderEnds, textNoteType, false, out rightEnd, false, GetEleValueText, false);
            Dictionary<Element, XYZ> rightElevEnds = CreateAlignedTexts(doc, rightEnd, rightLeaderEnds, textNoteType, false, out rightEnd, false, GetEleSpecificationName, true);
            if (rightElevEnds.Count == 0)
                rightElevEnds = rightSizeEnds;

            // These are the outer ends of the elevation columns. When every elevation text is
            // empty, GetTextLengths returns nothing and the widest width counts as 0, so the end
            // lies only the 100 mm gap beyond the previous column.
            leftPoint = leftEnd;
            rightPoint = rightEnd;
            // Connectors run from each leader's lower end to the point the last text column
            // returned for that element.
            DrawLinesBetween(doc, leftLeaderEnds, leftElevEnds);
            DrawLinesBetween(doc, rightLeaderEnds, rightElevEnds);
            return (rightInstance + leftInstance) / 2;
        }

        private void FineFarthestWallsLines(ElementSort eleSort, List<DB.Wall> walls,ref XYZ rightPoint, ref XYZ leftPoint, ref bool leftIsLimit, ref bool rightIsLimit)
        {
            // minPoint ends at the face point furthest along -RightDirection: a new point replaces
            // it when the step from the current minimum points within 90° of -RightDirection.
            // maxPoint is found the same way along RightDirection.
            XYZ minPoint = null;
            XYZ maxPoint = null;
            foreach (DB.Wall wall in walls)
            {
                XYZ facePoint = eleSort.GetFacePoint(wall, -m_UIDoc.ActiveView.RightDirection);
                if (facePoint == null)
                    continue;
                if (minPoint != null )
                {
                    if (facePoint.Subtract(minPoint).Normalize().AngleTo(-m_UIDoc.ActiveView.RightDirection) <= 0.5*Math.PI)
                        minPoint = facePoint;
                }
                else
                    minPoint = facePoint;
            }
            foreach (DB.Wall wall in walls)
            {
                XYZ facePoint = eleSort.GetFacePoint(wall, m_UIDoc.ActiveView.RightDirection);
                if (facePoint == null)
                    continue;
                if (maxPoint != null)
                {
                    if (facePoint.Subtract(maxPoint).Normalize().AngleTo(m_UIDoc.ActiveView.RightDirection) <= 0.5*Math.PI)
                        maxPoint = facePoint;
                }
                else
                    maxPoint = facePoint;
            }
            // The wall face replaces the element extreme when it lies as far out or further. For
            // example, with an extreme 3 ft left of the origin and a wall face 5 ft left, the step
            // points along -RightDirection at angle 0, so the face wins and leftIsLimit becomes
            // true.
            if (minPoint != null && minPoint.Subtract(leftPoint).Normalize().AngleTo(-m_UIDoc.ActiveView.RightDirection) <= 0.5 * Math.PI)
            {
                leftPoint = minPoint;
                leftIsLimit = true;
            }
            // Same test on the right. The difference is not normalized here, which AngleTo does
            // not need.
            if (maxPoint != null && maxPoint.Subtract(rightPoint).AngleTo(m_UIDoc.ActiveView.RightDirection) <= 0.5 * Math.PI)
            {
                rightPoint = maxPoint;
                rightIsLimit = true;
            }
        }

        /// <summary>
        /// 返回线型里面的子类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="detailCurve"></param>
        public ElementId ReturnLineStyleId(Document doc, DetailCurve detailCurve, string newLineStyleName)
        {
            // This is a collection with all the line styles available in the doc.
            // Each line style here is a Category and corresponds to a specific
            // subCategory for Lines category. Beware, that it will list any subcategory
            // in the Lines category which could include subcategories that are not really
            // line styles like frame lines.
            ElementId newLineStyleId = null;
            // Looks the name up among the line style ids the curve offers. GetElement returns
            // their graphics styles, whose Name is the subcategory name.
            ICollection<ElementId> elementIdCol = detailCurve.GetLineStyleIds();
            foreach (ElementId tempId in elementIdCol)
            {
                Element tempEle = doc.GetElement(tempId);
                if (tempEle.Name == newLineStyleName)
                {
                    newLineStyleId = tempEle.Id;
                    break;
                }
            }
            // When the style is missing, a subcategory of Lines with that name is created in a
            // sub-transaction, the document is regenerated and the curve's style ids are searched
            // again. Null comes back only if the new style is still not listed.
            if (newLineStyleId == null)
            {
                using (SubTransaction trans = new SubTransaction(doc))
                {
                    trans.Start();
                    Category parentCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
                    Category newLineStyle = doc.Settings.Categories.NewSubcategory(parentCategory, newLineStyleName);
                    trans.Commit();
                }
                doc.Regenerate();
                ICollection<ElementId> elementIdCol1 = detailCurve.GetLineStyleIds();
                foreach (ElementId tempId in elementIdCol1)
                {
                    Element tempEle = doc.GetElement(tempId);
                    if (tempEle.Name == newLineStyleName)
                    {
                        newLineStyleId = tempEle.Id;
                        break;
                    }
                }
            }
            return newLineStyleId;
        }

        /// <summary>
        /// 创建文本注释
        /// </summary>
        private TextNote CreateTextNote(Document doc, string text, XYZ point, TextNoteType textNoteType)
        {
            // Each note is made in its own sub-transaction, which needs the caller's outer
            // transaction to be open.
            TextNote textNote;
            using (SubTransaction sub = new SubTransaction(doc))
            {
                sub.Start();
                textNote = RevitVersionHelper.HYCreatTextNote(doc, text, point, textNoteType);
                sub.Commit();
            }
            return textNote;
        }

        /// <summary>
        /// 文字的长度，按照文字长度降序排列
        /// </summary>
        private Dictionary<Element, double> GetTextLengths(Document doc, XYZ orign, Dictionary<Element, XYZ> ElementBenchmarks, TextNoteType textNoteType, Func<Element, string> getText, bool skipEmpty)
        {
            // Measures each label by placing a temporary text note at the element's Z on orign's
            // vertical, reading its width and deleting it. The result is sorted widest first, and
            // callers take its first entry as the widest.
            Dictionary<Element, double> ElementLengths = new Dictionary<Element, double>();

            foreach (KeyValuePair<Element, XYZ> keyValue in ElementBenchmarks)
            {
                XYZ point = new XYZ(orign.X, orign.Y, keyValue.Value.Z);
                string text = getText(keyValue.Key);
                // Elements without text are left out of the result, so callers never place a note
                // for them.
                if (skipEmpty && string.IsNullOrEmpty(text))
                    continue;
                TextNote textNote = CreateTextNote(doc, text, point + GetOffSetOfModifyCrossPointAndTextWidth(), textNoteType);
                doc.Regenerate();
                double textWidth;
                using (SubTransaction sub1 = new SubTransaction(doc))
                {
                    // The width is rescaled by version: 2016 and later divide by the view scale,
                    // earlier versions by scale / 100. At 1:100 a reading of 2.0 becomes 0.02 or
                    // 2.0 respectively.
                    textWidth = RevitVersionHelper.GetTextNoteWidth(m_Doc, textNote);
                    var textWidth1 = Convert.ToInt32(m_RevitVer) >= 2016 ? textWidth / m_UIDoc.ActiveView.Scale : textWidth / (m_UIDoc.ActiveView.Scale / 100.0);
                    // Each element is added once; keys come from a dictionary, so Add cannot meet
                    // a duplicate.
                    ElementLengths.Add(keyValue.Key, textWidth1);
                    sub1.Start();
                    doc.Delete(textNote.Id);
                    sub1.Commit();
                }
            }
            //按照文字长度排序
            return ElementLengths.OrderByDescending(e => e.Value).ToDictionary(s => s.Key, s => s.Value);
        }

        /// <summary>
        /// 在同一竖线上排列文字，返回每个构件的引线端点
        /// </summary>
        private Dictionary<Element, XYZ> CreateAlignedTexts(Document doc, XYZ orign, Dictionary<Element, XYZ> ElementBenchmarks, TextNoteType textNoteType, bool rightToLeft, out XYZ extendPos, bool isLimit, Func<Element, string> getText, bool skipEmpty)
        {
            Dictionary<Element, double> ElementLengths = GetTextLengths(doc, orign, ElementBenchmarks, textNoteType, getText, skipEmpty);
            Dictionary<Element, XYZ> textPoints = new Dictionary<Element, XYZ>();
            double Convertscale = 50.0;
            //视图比例
            double viewScale = doc.ActiveView.GetParameter(BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC).AsInteger();
            // viewScale is the metric scale integer, for example 100 for 1:100. viewScale / 50 ×
            // 50 reduces to viewScale, so a measured width w takes viewScale × w feet.
            // FirstOrDefault gives 0 when nothing was measured.
            double longestTextWidth = ElementLengths.FirstOrDefault().Value;//最长文字
            XYZ temp;
            if (rightToLeft)
            {
                // On the left all texts start on one vertical. It is offset from orign by a 100 mm
                // gap next to a wall or 500 mm otherwise, plus the widest scaled width. At 1:100
                // with widest 0.02 and no wall that is 500/304.8 + 2.0 ≈ 3.64 ft.
                if (isLimit)
                    temp = orign - (100 / 304.8 + viewScale / Convertscale * 50 * longestTextWidth) * doc.ActiveView.RightDirection;
                else
                    temp = orign - (500 / 304.8 + viewScale / Convertscale * 50 * longestTextWidth) * doc.ActiveView.RightDirection;
                extendPos = temp;
            }
            else
            {
                // On the right, texts start 100 mm beyond orign, and extendPos lies the widest
                // scaled width further out; that is where the connectors end.
                temp = orign + 100 / 304.8 * doc.ActiveView.RightDirection;
                extendPos = temp + viewScale / Convertscale * 50 * longestTextWidth * doc.ActiveView.RightDirection;
            }

            // Notes are placed widest first; the inner loop finds each element's benchmark to take
            // its Z.
            foreach (KeyValuePair<Element, double> keyValue in ElementLengths)
            {
                foreach (KeyValuePair<Element, XYZ> keyValue1 in ElementBenchmarks)
                {
                    if (keyValue.Key == keyValue1.Key)
                    {
                        XYZ point = new XYZ(temp.X, temp.Y, keyValue1.Value.Z);
                        string text = getText(keyValue1.Key);
                        if (skipEmpty && string.IsNullOrEmpty(text))
                            continue;
                        // Each note is raised by the version offset plus 200 mm along UpDirection,
                        // both multiplied by viewScale / 50, which is a factor of 2 at 1:100.
                        CreateTextNote(doc, text,
                            point + (GetOffSetOfModifyCrossPointAndTextWidth() + doc.ActiveView.UpDirection * (200 / 304.8)) * (viewScale / Convertscale), textNoteType);
                        if (rightToLeft)
                        {
                            // The left side returns the column's start at the element's Z; the
                            // right side returns extendPos at that Z.
                            textPoints.Add(keyValue1.Key, point);
                        }
                        else
                        {
                            textPoints.Add(keyValue1.Key, new XYZ(extendPos.X, extendPos.Y, keyValue1.Value.Z));
                        }
                        break;
                    }
                }
            }
            return textPoints;
        }

        /// <summary>
        /// 按文字长度错位排列文字，返回每个构件的引线端点
        /// </summary>
        private Dictionary<Element, XYZ> CreateStaggeredTexts(Document doc, XYZ orign, Dictionary<Element, XYZ> ElementBenchmarks, TextNoteType textNoteType, bool rightToLeft, out XYZ extendPos, bool isLimit, double farOffset, Func<Element, string> getText, bool skipEmpty)
        {
            Dictionary<Element, double> ElementLengths = GetTextLengths(doc, orign, ElementBenchmarks, textNoteType, getText, skipEmpty);
            Dictionary<Element, XYZ> textPoints = new Dictionary<Element, XYZ>();
            double Convertscale = 50.0;
            //视图比例
            double viewScale = doc.ActiveView.GetParameter(BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC).AsInteger();
            double longestTextWidth = ElementLengths.FirstOrDefault().Value;//最长文字
            // extendPos, the column's outer edge, uses the widest text. On the left it is orign
            // minus 100 mm minus that width. On the right it is orign plus the gap (100 mm next to
            // a wall, otherwise farOffset) plus that width. farOffset is not used on the left.
            if (rightToLeft)
                extendPos = orign - (100 / 304.8 + viewScale / Convertscale * 50 * longestTextWidth) * doc.ActiveView.RightDirection;
            else if (isLimit)
                extendPos = orign + (100 / 304.8 + viewScale / Convertscale * 50 * longestTextWidth) * doc.ActiveView.RightDirection;
            else
                extendPos = orign + (farOffset + viewScale / Convertscale * 50 * longestTextWidth) * doc.ActiveView.RightDirection;

            foreach (KeyValuePair<Element, double> keyValue in ElementLengths)
            {
                XYZ temp;
                // On the left each text starts 100 mm plus its own scaled width before orign. On
                // the right it starts the gap plus the scaled (widest − own) beyond orign, so
                // start plus own scaled width equals extendPos. With widths 0.02 and 0.01 at 1:100
                // and a 500 mm gap, the starts are 1.64 and 2.64 ft.
                if (rightToLeft)
                    temp = orign - (100 / 304.8 + viewScale / Convertscale * 50 * keyValue.Value) * doc.ActiveView.RightDirection;
                else if (isLimit)
                    temp = orign + (100 / 304.8 + viewScale / Convertscale * 50 * (longestTextWidth - keyValue.Value)) * doc.ActiveView.RightDirection;
                else
                    temp = orign + (farOffset + viewScale / Convertscale * 50 * (longestTextWidth - keyValue.Value)) * doc.ActiveView.RightDirection;

                foreach (KeyValuePair<Element, XYZ> keyValue1 in ElementBenchmarks)
                {
                    if (keyValue.Key == keyValue1.Key)
                    {
                        XYZ point = new XYZ(temp.X, temp.Y, keyValue1.Value.Z);
                        string text = getText(keyValue.Key);
                        if (skipEmpty && string.IsNullOrEmpty(text))
                            continue;
                        CreateTextNote(doc, text,
                            point + (GetOffSetOfModifyCrossPointAndTextWidth() + doc.ActiveView.UpDirection * (200 / 304.8)) * (viewScale / Convertscale), textNoteType);
                        if (rightToLeft)
                        {
                            textPoints.Add(keyValue.Key, point);
                        }
                        else
                        {
                            // The right-side return point is shifted 50 × the measured width along
                            // RightDirection whatever the view scale; a width of 0.02 gives 1 ft.
                            textPoints.Add(keyValue.Key, point + 50 * keyValue.Value * doc.ActiveView.RightDirection);
                        }
                        break;
                    }
                }
            }
            return textPoints;
        }

        /// <summary>
        /// 从构件交点向下绘制引出线，返回引出线的端点
        /// </summary>
        private Dictionary<Element, XYZ> DrawLeaderLines(Document doc, XYZ lowestPoint, Dictionary<Element, XYZ> ElementCrosspotList, Dictionary<Element, double> ElementDistances)
        {
            Dictionary<Element, XYZ> endPoints = new Dictionary<Element, XYZ>();
            double Convertscale = 50.0;
            double viewScale = doc.ActiveView.GetParameter(BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC).AsInteger();
            int index = 0;
            // Elements are taken in ElementDistances order, and index counts only those found in
            // ElementCrosspotList, so each later leader is longer.
            foreach (KeyValuePair<Element, double> keyValue in ElementDistances)
            {
                foreach (KeyValuePair<Element, XYZ> keyValue1 in ElementCrosspotList)
                {
                    if (keyValue.Key == keyValue1.Key)
                    {
                        XYZ startPoint = keyValue1.Value;
                        // The end first drops by startPoint.Z − lowestPoint.Z, which reaches the
                        // lowest cross point's height when UpDirection is +Z. It then drops a
                        // further 300 mm plus 260 mm per index, scaled by viewScale / 50. At 1:100
                        // the first three leaders end 600, 1120 and 1640 mm below it.
                        XYZ endPoint = startPoint - doc.ActiveView.UpDirection * (index * (260 / 304.8) * (viewScale / Convertscale) + viewScale / Convertscale * 300d / 304.8 + startPoint.Z - lowestPoint.Z);
                        using (SubTransaction sub = new SubTransaction(doc))
                        {
                            sub.Start();
                            // Each leader is made and styled in its own sub-transaction.
                            DetailCurve detailCurve = doc.Create.NewDetailCurve(doc.ActiveView, DB.Line.CreateBound(startPoint, endPoint));
                            detailCurve.LineStyle = this.m_Doc.GetElement(ReturnLineStyleId(this.m_Doc, detailCurve, "标注线"));
                            sub.Commit();
                        }
                        endPoints.Add(keyValue.Key, endPoint);
                        index++;
                        break;
                    }
                }
            }
            return endPoints;
        }

        /// <summary>
        /// 在同一构件的两点之间绘制连线
        /// </summary>
        private void DrawLinesBetween(Document doc, Dictionary<Element, XYZ> startPoints, Dictionary<Element, XYZ> endPoints)
        {
            foreach (KeyValuePair<Element, XYZ> keyValue in startPoints)
            {
                foreach (KeyValuePair<Element, XYZ> keyValue1 in endPoints)
                {
                    // Only elements present in both dictionaries are connected, each once.
                    if (keyValue.Key == keyValue1.Key)
                    {
                        using (SubTransaction sub = new SubTransaction(doc))
                        {
                            sub.Start();
                            // Any exception, such as Line.CreateBound rejecting two points that
                            // are too close, is swallowed and the sub-transaction still commits.
                            // That element simply gets no connector.
                            try
                            {
                                DetailCurve detailCurve = doc.Create.NewDetailCurve(doc.ActiveView, DB.Line.CreateBound(keyValue.Value, keyValue1.Value));
                                detailCurve.LineStyle = this.m_Doc.GetElement(ReturnLineStyleId(this.m_Doc, detailCurve, "标注线"));
                            }
                            catch (Exception)
                            {
                            }
                            sub.Commit();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 查找所有构件交点中最低的点
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ElementCrosspotList"></param>
        /// <returns></returns>
        private XYZ FindFarthestOrign(Document doc, Dictionary<Element, XYZ> ElementCrosspotList)
        {
            // Returns the cross point with the smallest Z, keeping the first one on ties; null for
            // an empty dictionary.
            XYZ targetOrign = null;
            foreach (KeyValuePair<Element, XYZ> keyValue in ElementCrosspotList)
            {
                if (targetOrign == null)
                {
                    targetOrign = keyValue.Value;
                }
                if (targetOrign.Z > keyValue.Value.Z)
                {
                    targetOrign = keyValue.Value;
                }
            }
            return targetOrign;
        }

        /// <summary>
        /// 按距离的中间值把构件分为两组，小的升序，大的降序
        /// </summary>
        private static void SplitByMiddleValue(Dictionary<Element, double> ElementDistances, out Dictionary<Element, double> lowerDistances, out Dictionary<Element, double> upperDistances)
        {
            // Min and Max throw on an empty dictionary, so at least one distance is required.
            double minValue = ElementDistances.Min(e => e.Value);
            double maxValue = ElementDistances.Max(e => e.Value);
            // The middle is halfway between min and max. Values strictly above it go to the upper
            // group, values strictly below to the lower group.
            double middleValue = (minValue + maxValue) / 2d;
            Dictionary<Element, double> lowerTemp = new Dictionary<Element, double>();
            Dictionary<Element, double> upperTemp = new Dictionary<Element, double>();
            foreach (KeyValuePair<Element, double> keyValue in ElementDistances)
            {
                if (keyValue.Value > middleValue)
                    upperTemp.Add(keyValue.Key, keyValue.Value);
                else if (keyValue.Value < middleValue)
                    lowerTemp.Add(keyValue.Key, keyValue.Value);
            }
            if (ElementDistances.Count > 0)
            {
                // Values equal to the middle join whichever group is smaller, the upper one on a
                // tie. With 0, 5 and 10 the middle is 5: lower holds 0, upper holds 10, the counts
                // tie, so 5 joins upper. When all values are equal, everything goes to upper.
                if (lowerTemp.Count < upperTemp.Count)
                {
                    foreach (KeyValuePair<Element, double> keyValue in ElementDistances)
                    {
                        if (keyValue.Value == middleValue)
                            lowerTemp.Add(keyValue.Key, keyValue.Value);
                    }
                }
                else
                {
                    foreach (KeyValuePair<Element, double> keyValue in ElementDistances)
                    {
                        if (keyValue.Value == middleValue)
                            upperTemp.Add(keyValue.Key, keyValue.Value);
                    }
                }
            }
            // The lower group is sorted ascending and the upper group descending, so each starts
            // at its outer end.
            lowerDistances = lowerTemp.OrderBy(e => e.Value).ToDictionary(s => s.Key, s => s.Value);
            upperDistances = upperTemp.OrderByDescending(e => e.Value).ToDictionary(s => s.Key, s => s.Value);
        }

        /// <summary>
        /// Written from its callers and the helpers below: true gives the runs in the active view that
        /// cross the section (along its view direction), false the walls, floors, ceilings and levels.
        /// </summary>
        private List<Element> GetElemsOfComprhsivPipeline(Document doc, bool isPipeline)
        {
            // Both branches read only the active view, because allDocument is passed as false.
            return isPipeline ? GetElemsAlongViewDirection(doc, GetMepCurveElems(doc, false)) : GetStructureElems(doc, false);
        }

        /// <summary>
        /// 获取所有管线构件
        /// </summary>
        private List<Element> GetMepCurveElems(Document doc, bool allDocument, ElementId positionId = null)
        {
            FilteredElementCollector collector;
            if (allDocument)
                collector = new FilteredElementCollector(doc);
            else
                collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            ElementCategoryFilter pipeFilter = new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves);
            ElementCategoryFilter ductFilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves);
            ElementCategoryFilter cableTrayFilter = new ElementCategoryFilter(BuiltInCategory.OST_CableTray);
            ElementCategoryFilter conduitFilter = new ElementCategoryFilter(BuiltInCategory.OST_Conduit);
            IList<ElementFilter> filters = new List<ElementFilter>() { pipeFilter, ductFilter, cableTrayFilter, conduitFilter };
            LogicalOrFilter orFilter = new LogicalOrFilter(filters);
            // Returns instances only, never types, from the whole document or from the active
            // view.
            return collector.WherePasses(orFilter).WhereElementIsNotElementType().ToElements().ToList();
        }

        /// <summary>
        /// 获取墙、楼板、天花板及标高
        /// </summary>
        private List<Element> GetStructureElems(Document doc, bool allDocument)
        {
            FilteredElementCollector collector;
            if (allDocument)
                collector = new FilteredElementCollector(doc);
            else
                collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            ElementCategoryFilter wallFilter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
            ElementCategoryFilter floorFilter = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
            ElementCategoryFilter ceilingFilter = new ElementCategoryFilter(BuiltInCategory.OST_Ceilings);
            ElementCategoryFilter levelFilter = new ElementCategoryFilter(BuiltInCategory.OST_Levels);
            IList<ElementFilter> filters = new List<ElementFilter>() { wallFilter, floorFilter, ceilingFilter, levelFilter };
            LogicalOrFilter orFilter = new LogicalOrFilter(filters);
            return collector.WherePasses(orFilter).WhereElementIsNotElementType().ToElements().ToList();
        }

        /// <summary>
        /// 获取与视线方向平行的构件
        /// </summary>
        private List<Element> GetElemsAlongViewDirection(Document doc, List<Element> elems)
        {
            List<Element> elemsOfComprhsivPipelineAndLineDirTemp = new List<Element>();

            foreach (Element elem in elems)
            {
                // The direction runs from the second end point to the first. Angles to
                // ViewDirection within 0.1 rad (about 5.7°) of 0 or π pass, so runs pointing into
                // the view in either sense qualify and runs lying in the view plane do not.
                XYZ locationDir = (elem.Location as LocationCurve).Curve.GetEndPoint(0) - (elem.Location as LocationCurve).Curve.GetEndPoint(1);
                if (System.Math.Abs(locationDir.Normalize().AngleTo(doc.ActiveView.ViewDirection)) <= 0.1
                    || System.Math.Abs(locationDir.Normalize().AngleTo(doc.ActiveView.ViewDirection) - Math.PI) <= 0.1)
                {
                    elemsOfComprhsivPipelineAndLineDirTemp.Add(elem);
                }
            }
            return elemsOfComprhsivPipelineAndLineDirTemp;
        }

        private Dictionary<Element, XYZ> GetAllElemCrossPot(Document doc, List<Element> elems)
        {
            Dictionary<Element, XYZ> ElementCrosspotList = new Dictionary<Element, XYZ>();

            // The check line runs through the view origin along RightDirection and is made
            // unbounded. For each element, the point GetDLineP returns for that line and the
            // element's two end points is recorded.
            LineExtend checkLineExtend = new LineExtend(doc.ActiveView.Origin, doc.ActiveView.Origin + doc.ActiveView.RightDirection);
            checkLineExtend.MakeUnBound();
            foreach (Element ele in elems)
            {
                XYZ eleCrossPoint = RevitToolsHelp.GetDLineP(checkLineExtend.StartPoint, checkLineExtend.EndPoint, (ele.Location as LocationCurve).Curve.GetEndPoint(0), (ele.Location as LocationCurve).Curve.GetEndPoint(1));
                // For an element whose Document is linked, the point is mapped with the linked
                // document's GetPointInLinkDocument before it is stored. Each element becomes a
                // key once, so a duplicate in elems would make Add throw.
                if (ele.Document.IsLinked)
                {
                    WELROREN.Revit.LinkedDocument linkedTem = WELROREN.Utils.LogicHelp.GetLinkedDocument(doc, ele.Id);
                    XYZ targetPoi = linkedTem.GetPointInLinkDocument(eleCrossPoint);
                    ElementCrosspotList.Add(ele, targetPoi);
                }
                else
                {
                    ElementCrosspotList.Add(ele, eleCrossPoint);
                }
            }
            return ElementCrosspotList;
        }

        /// <summary>
        /// 各构件交点到最外侧竖线的距离
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ElementCrosspotList"></param>
        private Dictionary<Element, double> GetDistancesToFarthestLine(Document doc, Dictionary<Element, XYZ> ElementCrosspotList)
        {
            Dictionary<Element, double> ElementDistances = new Dictionary<Element, double>();
            Dictionary<Element, double> centerDistances = new Dictionary<Element, double>();
            // Distances are first taken from the vertical through the view origin. The largest one
            // places a new vertical that far to the left of the origin, and every cross point is
            // measured from it. For example, right offsets −3, 1 and 4 ft give 3, 1 and 4; the
            // line moves to −4, and the distances 1, 5 and 8 order the runs from left to right.
            LineExtend centerLine = new LineExtend(doc.ActiveView.Origin, doc.ActiveView.Origin + doc.ActiveView.UpDirection);
            centerLine.MakeUnBound();
            foreach (KeyValuePair<Element, XYZ> keyValue in ElementCrosspotList)
            {
                centerDistances.Add(keyValue.Key, centerLine.GetDistance(keyValue.Value));
            }
            centerDistances = centerDistances.OrderByDescending(e => e.Value).ToDictionary(s => s.Key, s => s.Value);
            // ElementAt(0) throws when there are no cross points.
            KeyValuePair<Element, double> farthest = centerDistances.ElementAt(0);
            XYZ startPoint = doc.ActiveView.Origin - doc.ActiveView.RightDirection * farthest.Value;
            XYZ endPoint = doc.ActiveView.Origin - doc.ActiveView.RightDirection * farthest.Value + doc.ActiveView.UpDirection;
            LineExtend farthestLine = new LineExtend(startPoint, endPoint);
            farthestLine.MakeUnBound();
            foreach (KeyValuePair<Element, XYZ> keyValue in ElementCrosspotList)
            {
                ElementDistances.Add(keyValue.Key, farthestLine.GetDistance(keyValue.Value));
            }
            return ElementDistances;
        }

        /// <summary>
        /// 获取构件建立平面到标注的偏差量
        /// </summary>
        /// <returns></returns>
        private XYZ GetOffSetOfModifyCrossPointAndTextWidth()
        {
            XYZ offSetOfMarking = new XYZ();
            string verCurrent = m_RevitVer;
            // The offset depends only on the version string: 2013 to 2016 move notes up, 2017
            // moves them down, and 2018 or any unlisted version gives a zero vector.
            switch (verCurrent)
            {
                case "2013":
                case "2014":
                    offSetOfMarking = 0.09842519685039369d * m_UIDoc.ActiveView.UpDirection;
                    break;
                case "2015":
                case "2016":
                    offSetOfMarking = 0.32808398950131235d * m_UIDoc.ActiveView.UpDirection;
                    break;
                case "2018":
                    offSetOfMarking = new XYZ(0, 0, 0d);
                    break;
                case "2017":
                    offSetOfMarking = -0.32808398950131235d * m_UIDoc.ActiveView.UpDirection;
                    break;
            }
            return offSetOfMarking;
        }

        /// <summary>
        /// 获取构件的名称,name:10Y6；spec:管道规格,vauleSet:尺寸;
        /// </summary>
        private void GetEleDimName(Element targetEle, out string specAndName, out string vauleSet)
        {
            string name = "";
            string vauleStrSet = "";
            // Trim('m') strips 'm' characters from both ends, so "200 mm" becomes "200 ", and the
            // later Trim() leaves "200".
            char[] mChar = new char[] { 'm' };
            if (targetEle is Pipe)
            {
                // The pipe name is the outer-diameter text, with a trailing hyphen added unless it
                // already contains one. The value text is "L=" plus the insulation thickness.
                name = targetEle.GetParameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsValueString().Trim();
                if (!name.Contains(@"-"))
                {
                    name = name + "-";
                }
                vauleStrSet = vauleStrSet + "L=" + targetEle.GetParameter(BuiltInParameter.RBS_PIPE_INSULATION_THICKNESS).AsValueString().Trim().Trim(mChar);
            }
            else if (targetEle is CableTray)
            {
                // For cable trays the name is the Name of the family-and-type parameter's Element,
                // and the value is width X height.
                name = targetEle.GetParameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM).Element.Name;
                vauleStrSet += targetEle.GetParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsValueString().Trim(mChar).Trim();
                vauleStrSet = vauleStrSet + "X" + targetEle.GetParameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsValueString().Trim(mChar);
            }
            else if (targetEle is Duct)
            {
                name = targetEle.GetParameter(BuiltInParameter.RBS_DUCT_DIAMETER_PARAM).AsValueString().Trim();
                if (!name.Contains(@"-"))
                {
                    name = name + "-";
                }

                
                // Ducts show width X height when a width parameter is returned, otherwise "L="
                // with the diameter.
                Parameter eleWidth = targetEle.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                Parameter eleWidth1 = targetEle.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                if (eleWidth != null)
                {
                    vauleStrSet += eleWidth.AsValueString().Trim(mChar).Trim();
                    vauleStrSet = vauleStrSet + "X" + targetEle.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsValueString().Trim(mChar).Trim();
                }else if (eleWidth1 != null)
                {
                    vauleStrSet = vauleStrSet + "L=" + eleWidth1.AsValueString().Trim().Trim(mChar);
                }
            }
            else if (targetEle is Conduit)
            {
                // AsString can return null. The name then stays null and is replaced below by the
                // type name.
                name = targetEle.GetParameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsString();
                if (name != null && !name.Contains(@"-"))
                {
                    name = name + "-";
                }

                vauleStrSet = vauleStrSet + "L=" + targetEle.GetParameter(BuiltInParameter.RBS_CONDUIT_OFFSET_PARAM).AsValueString().Trim().Trim(mChar);
            }
            // Elements of none of the four types get empty strings for both outputs.
            specAndName = name == null ? targetEle.GetParameter(BuiltInParameter.ALL_MODEL_TYPE_NAME).AsValueString() : name;
            vauleSet = vauleStrSet;
        }

        /// <summary>
        /// 获取构件的名称文字
        /// </summary>
        private string GetEleNameText(Element targetEle)
        {
            string dimName;
            string vauleSet;
            // Each of the two text helpers runs the full GetEleDimName and keeps one of its
            // outputs.
            GetEleDimName(targetEle, out dimName, out vauleSet);
            return dimName;
        }

        /// <summary>
        /// 获取构件的尺寸文字
        /// </summary>
        private string GetEleValueText(Element targetEle)
        {
            string dimName;
            string vauleSet;
            GetEleDimName(targetEle, out dimName, out vauleSet);
            return vauleSet;
        }

        /// <summary>
        /// 获取构件的标高文字
        /// </summary>
        private string GetEleSpecificationName(Element targetEle)
        {
            string nameRslt = "";
            // The level choice comes from the static section form data. With BeOffset false the
            // result is empty, and the callers skip empty texts.
            FormPipeSectionData sectionData = FormPipeSection.S.f_FormPipeSectionData;
            if (!m_TS.BeOffset)
                return nameRslt;
            // RBS_OFFSET_PARAM is the default source. For pipes it is taken as the centre, and top
            // and bottom are shifted by half the 外径 parameter.
            Parameter refElev = targetEle.GetParameter(BuiltInParameter.RBS_OFFSET_PARAM);
            if (targetEle is Pipe)
            {
                double centerElev = refElev.AsDouble();
                Parameter diameterParam = targetEle.GetParameters("外径").FirstOrDefault();
                // A centre of 10 ft and a diameter of 0.5 ft give a top of 10.25 ft, which
                // GetElevationText shows as +3.124.
                double topElev = centerElev + diameterParam.AsDouble() / 2d;
                double bottomElev = centerElev - diameterParam.AsDouble() / 2d;
                // Level type strings are tested in top, bottom, centre order, and the first match
                // wins; no match leaves the text empty.
                if (sectionData.PipeLevelType.Contains("顶标高"))
                    nameRslt = GetElevationText(topElev);
                else if (sectionData.PipeLevelType.Contains("底标高"))
                    nameRslt = GetElevationText(bottomElev);
                else if (sectionData.PipeLevelType.Contains("中心标高"))
                    nameRslt = GetElevationText(centerElev);
            }
            else if (targetEle is Duct)
            {
                // Ducts and trays switch to the named top or bottom parameter; for any other
                // choice they keep RBS_OFFSET_PARAM.
                if (sectionData.DuctLevelType.Contains("顶标高"))
                    refElev = targetEle.GetParameters("顶部高程").FirstOrDefault();
                else if (sectionData.DuctLevelType.Contains("底标高"))
                    refElev = targetEle.GetParameters("底部高程").FirstOrDefault();
            }
            else if (targetEle is CableTray)
            {
                if (sectionData.CableTrayLevelType.Contains("顶标高"))
                    refElev = targetEle.GetParameters("顶部高程").FirstOrDefault();
                else if (sectionData.CableTrayLevelType.Contains("底标高"))
                    refElev = targetEle.GetParameters("底部高程").FirstOrDefault();
            }
            if (targetEle is Duct || targetEle is CableTray)
            {
                // A missing or valueless parameter leaves the text empty.
                if (refElev != null && refElev.HasValue)
                {
                    nameRslt = GetElevationText(refElev.AsDouble());
                }
            }
            return nameRslt;
        }

        /// <summary>
        /// 标高转为带符号的米制文字
        /// </summary>
        private static string GetElevationText(double maxDim)
        {
            // Feet become metres (× 0.3048) with three decimals. Values CommonHelp reports as
            // above 0 get "+", values equal to 0 get "±", and the rest keep the minus sign
            // ToString gives, so −1.5 ft becomes "-0.457".
            if (CommonHelp.LessThan(0d, maxDim))
                return "+" + (maxDim * 0.3048).ToString("0.000");
            else if (CommonHelp.IsEqual(maxDim, 0d))
                return "±" + (maxDim * 0.3048).ToString("0.000");
            else
                return "" + (maxDim * 0.3048).ToString("0.000");
        }

        /// <summary>
        /// 获取文本类型，不存在时从模板复制
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public TextNoteType GetTextNoteTypeByName(Document document, string name)
        {
            TextNoteType type = null;


            // Looks for an exact name match among the document's text note types.
            IList<Element> eleList = new FilteredElementCollector(document).OfClass(typeof(TextNoteType)).ToElements();
            foreach (TextNoteType tempType in eleList)
            {
                if (tempType.Name.Equals(name))
                {
                    type = tempType;
                    break;
                }
            }
            // When no type matches, the type is copied from the annotation template with an empty
            // mark, so only the label type is searched for.
            if (type == null)
            {
                type = CopyTypeFromTemplate(document, typeof (TextNoteType), name, "") as TextNoteType;
            }

            return type;
        }

        public Element CopyTypeFromTemplate(Document doc,Type targetType,string strLabel,string strMark)
        {
            Element eleType = null;
            string targetName = "";
            string templateTypeName = "2018";
            // Works like the dimension-type copy, but reads 综合管线布置附注样式.rvt from the 2018 folder
            // and accepts any targetType. strLabel picks the type, and a non-blank strMark also
            // brings an ElementType of that name.
            targetName = Path.Combine(Product.FamilyLocation, templateTypeName, "Annotations", "综合管线布置附注样式.rvt");
            Document targetDoc = null;
            if (!File.Exists(targetName))
                return null;
            targetDoc = doc.Application.OpenDocumentFile(targetName);
            //获取对象
            Element sourceType = null;
            FilteredElementCollector sourceCollector = new FilteredElementCollector(targetDoc);
            ICollection<Element> targetCollection = sourceCollector.OfClass(targetType).ToElements();
            foreach (Element ele in targetCollection)
            {
                if (ele.Name == strLabel)
                {
                    sourceType = ele;
                    break;
                }
            }
            Element sourceMarkType = null;
            if (strMark.Trim() != "")
            {
                FilteredElementCollector sourceCollector1 = new FilteredElementCollector(targetDoc);
                ICollection<Element> targetCollection1 = sourceCollector1.OfClass(typeof(ElementType)).ToElements();
                foreach (Element ele in targetCollection1)
                {
                    if (ele.Name == strMark)
                    {
                        sourceMarkType = ele;
                        break;
                    }
                }
            }
            // Null is returned when neither name was found.
            if (sourceType == null && sourceMarkType == null)
                return null;
            // With a mark type, both are copied in one sub-transaction and the first id copied
            // from the label set is returned. Otherwise only the label type is copied. Either way,
            // an exception rolls the copy back and leaves eleType null.
            if (sourceMarkType != null)
            {
                //开始copy
                List<ElementId> eleIds = new List<ElementId>();
                eleIds.Add(sourceType.Id);
                List<ElementId> eleIds1 = new List<ElementId>();
                eleIds1.Add(sourceMarkType.Id);
                SubTransaction trans = new SubTransaction(doc);
                trans.Start();
                try
                {
                    ICollection<ElementId> ids = ElementTransformUtils.CopyElements(targetDoc, eleIds, doc, Transform.Identity, new CopyPasteOptions());
                    ElementTransformUtils.CopyElements(targetDoc, eleIds1, doc, Transform.Identity, new CopyPasteOptions());
                    trans.Commit();
                    if (ids.Count > 0)
                    {
                        eleType = doc.GetElement(ids.ElementAt(0));
                    }
                }
                catch
                {
                    trans.RollBack();
                }
            }
            else
            {
                //开始copy
                List<ElementId> eleIds = new List<ElementId>();
                eleIds.Add(sourceType.Id);
                SubTransaction trans = new SubTransaction(doc);
                trans.Start();
                try
                {
                    ICollection<ElementId> ids = ElementTransformUtils.CopyElements(targetDoc, eleIds, doc, Transform.Identity, new CopyPasteOptions());
                    trans.Commit();
                    if (ids.Count > 0)
                    {
                        eleType = doc.GetElement(ids.ElementAt(0));
                    }
                }
                catch
                {
                    trans.RollBack();
                }


            }
            // The template is closed after the copy attempt, whether or not it succeeded.
            targetDoc.Close();
            return eleType;
        }
    }
}
