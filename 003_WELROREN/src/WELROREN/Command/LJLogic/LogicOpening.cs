/*
 * Places openings, as sleeve family instances that void-cut their host, where pipes, ducts and
 * cable trays cross walls, floors or structural framing in a Revit model. Excute keeps a modeless
 * settings form open and loops: hosts are either picked or, in the one-click mode, gathered from
 * the whole model; for each host the crossing MEP elements, including those in linked files, are
 * filtered by the form's flags. init then stores the host and its elements in fields, and
 * ExcuteOpening(bool) places the openings in one transaction per host, all inside one
 * TransactionGroup. Nearby elements can be merged into one rectangular opening, sizes can be
 * rounded up to a step, and tags, labels, history records and extensible-storage data are written
 * on request. Because the host, the element list, the settings and the tag options live in fields,
 * init and m_set must be set before ExcuteOpening(bool) runs.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WELROREN.Command.FormCmd;
using WELROREN.Units;
using WELROREN.Utils;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FilterElement;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WELROREN.DataModel;
using UIFrameworkServices;
using Autodesk.Revit.DB.Structure;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Holds the state for one opening session; the private helpers read the host and settings from
    /// fields instead of parameters, so they only give meaningful results while Excute drives them.
    /// </summary>
    public class LogicOpening
    {
        UIApplication m_Revit;
        Document m_Doc;
        /// <summary>
        /// MEP elements that cross the current host; replaced by init for each host before
        /// ExcuteOpening(bool) walks it.
        /// </summary>
        List<Element> m_lstElems;
        /// <summary>
        /// Current host element; despite the name it can be a Wall, a Floor or a structural framing
        /// FamilyInstance, and most helpers branch on which of the three it is.
        /// </summary>
        Element m_Wall;
        /// <summary>
        /// Tag options from the form; the three-item layout is checked before use, and the empty
        /// list set by the constructor makes tagging skip until GetTagInfo fills it.
        /// </summary>
        List<string> lstTags;
        /// <summary>
        /// Settings snapshot copied from the form at the start of each loop pass; hole merging,
        /// rounding, insulation and the family table all come from here.
        /// </summary>
        OpneSetInfo m_set;

        /// <summary>
        /// Only binds the application and document; the host, elements and settings stay unset
        /// until Excute or init supplies them.
        /// </summary>
        public LogicOpening(UIApplication uiapps)
        {
            m_Revit = null;
            m_Doc = null;
            m_Revit = uiapps;
            m_Doc = m_Revit.ActiveUIDocument.Document;
            lstTags = new List<string>();
        }

        /// <summary>
        /// Must run before ExcuteOpening(bool), since that method and every helper it calls read
        /// m_lstElems and m_Wall set here.
        /// </summary>
        public void init(UIApplication uiapps, List<Element> lstElems, Element walls)
        {
            m_Revit = uiapps;
            m_lstElems = lstElems;
            m_Wall = walls;
            m_Doc = m_Revit.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Runs the interactive loop until the form reports an end state or an unexpected exception
        /// occurs; every opening created during the session stays inside one TransactionGroup, so
        /// the whole session can be committed or rolled back together.
        /// </summary>
        public void Excute(WindowHandle wndRevit) 
        {
            Selection selection = m_Revit.ActiveUIDocument.Selection;
            OpeningSelectFilter filter = new OpeningSelectFilter();
            FormOpeningSet set = new FormOpeningSet();
            // Show is modeless, so the user can keep picking in Revit while the form stays open
            // and changes status and flags between passes.
            set.Show(wndRevit);
            // Groups the per-host transactions from ExcuteOpening(bool); status 2 rolls this group
            // back and starts a new one, discarding everything done so far.
            TransactionGroup transGroup = new TransactionGroup(m_Doc);
            transGroup.Start();
            while (true)
            {
                try
                {
                    // Taken again each pass so changes the user makes on the form between picks
                    // take effect for the next host.
                    m_set = set.m_info;
                    // Clears the current selection so elements from the previous pass are not left
                    // highlighted when the next pick starts.
                    selection.SetElementIds(new List<ElementId>());
                    List<Element> lstWall = new List<Element>();
                    // Status 10 is the one-click mode: instead of asking for a pick, every host of
                    // the enabled kinds in the document is collected.
                    if (set.status == 10)
                    {
                        // Both wall flags lead to the same collector, so ordinary and structural
                        // walls are not told apart here.
                        if (set.isWall || set.isStruWall)
                        {
                            FilteredElementCollector FEC = new FilteredElementCollector(m_Doc);
                            ElementCategoryFilter columnsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
                            IList<Element> FokE = FEC.WherePasses(columnsFilter).ToElements();
                            if (FokE.Count > 0)
                            {
                                List<Element> lstelem = FokE.ToList();
                                foreach (Element elem in lstelem)
                                {
                                    // Keeps only Wall objects, so other elements that share the
                                    // walls category are not used as hosts.
                                    if (elem is Wall)
                                    {
                                        lstWall.Add(elem);
                                    }
                                }
                            }
                        }
                        if (set.isFloor)
                        {
                            FilteredElementCollector FEC = new FilteredElementCollector(m_Doc);
                            ElementCategoryFilter columnsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
                            IList<Element> FokE = FEC.WherePasses(columnsFilter).ToElements();
                            if (FokE.Count > 0)
                            {
                                List<Element> lstelem = FokE.ToList();
                                foreach (Element elem in lstelem)
                                {
                                    // Keeps only Floor objects from the floors category for the
                                    // same reason.
                                    if (elem is Floor)
                                    {
                                        lstWall.Add(elem);
                                    }
                                }
                            }
                        }
                        if (set.isBeam)
                        {
                            FilteredElementCollector FEC = new FilteredElementCollector(m_Doc);
                            ElementCategoryFilter columnsFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming);
                            IList<Element> FokE = FEC.WherePasses(columnsFilter).ToElements();
                            if (FokE.Count > 0)
                            {
                                List<Element> lstelem = FokE.ToList();
                                foreach (Element elem in lstelem)
                                {
                                    // Always true for elements from this collector; beams are kept
                                    // as plain Elements and recognised later by category, not by
                                    // type.
                                    if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                                    {
                                        lstWall.Add(elem);
                                    }
                                }
                            }
                        }
                        // With no host found the loop below clears nothing, so status 10 is cleared here.
                        if (lstWall.Count == 0) set.status = 0;

                    }
                    else
                    {
                        // PickObjects blocks until the user finishes; a cancel raises
                        // OperationCanceledException, which the catch below turns into the action
                        // chosen by the form's status.
                        IList<Reference> FoKE = m_Revit.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, filter, "请选择主体构件");
                        // An empty pick shows a message and restarts the pass without touching the
                        // model.
                        if (FoKE.Count() == 0)
                        {
                            MessageBox.Show("未选择任何构件");
                            continue;
                        }
                        foreach (Reference rfe in FoKE)
                        {
                            lstWall.Add(m_Doc.GetElement(rfe));
                        }
                    }

                    // Every host is handled on its own: its crossing elements are collected,
                    // stored through init and opened in a separate transaction.
                    foreach (Element wallElem in lstWall)
                    {
                        List<Element> lstElement = new List<Element>();
                        // Crossings in the host document come first, and those found in linked
                        // documents are appended after them.
                        List<Element> lstTemp = RevitToolsHelp.GetIntersectsElement(m_Doc, wallElem);
                        //链接文件中的相交构件
                        List<Element> lstWallLink = RevitToolsHelp.GetIntersectsElementForLinkDoc(m_Doc, wallElem);
                        if (lstWallLink.Count > 0)
                        {
                            lstTemp.AddRange(lstWallLink);
                        }
                        // An element is kept only when its kind is enabled on the form; pipes,
                        // ducts and cable trays are checked separately, and any other crossing
                        // element is dropped.
                        foreach (Element lsttemp in lstTemp)
                        {
                            if (lsttemp is Pipe && set.isPipe)
                            {
                                lstElement.Add(lsttemp);
                            }
                            if (lsttemp is Duct && set.isDuct)
                            {
                                lstElement.Add(lsttemp);
                            }
                            if (lsttemp is CableTray && set.isCable)
                            {
                                lstElement.Add(lsttemp);
                            }
                        }

                        // Read for every host so a change to the tag options on the form applies
                        // from the next host on.
                        lstTags = set.GetTagInfo();

                        // Hands the filtered elements and this host to the fields that
                        // ExcuteOpening(bool) and its helpers read.
                        init(m_Revit, lstElement, wallElem);

                        // The move checkbox becomes the bl flag, which decides whether
                        // extensible-storage data is written on the crossing elements.
                        List<Element> lstBiaoZhu = ExcuteOpening(set.cbMove.Checked);
                        // Resetting after the first host does not stop the foreach, so the
                        // remaining collected hosts are still processed; the next pass then falls
                        // back to picking.
                        if (set.status == 10)
                        {
                            set.status = 0;
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Status 0 commits the group and closes the form; none of the later branches
                    // matches 0, so control reaches the final else and the loop ends.
                    if (set.status == 0)
                    {
                        transGroup.Commit();
                        set.Close();
                    }
                    // Status 1 calls the Revit UI undo/redo service with (true, 1) and returns to
                    // picking without closing the group.
                    if (set.status == 1)
                    {
                        set.status = 0;
                        QuickAccessToolBarService.performMultipleUndoRedoOperations(true, 1);
                        continue;
                    }
                    else if (set.status == 2)
                    {
                        // Rolls back every transaction made since the group started, then starts a
                        // fresh group so the session can go on.
                        transGroup.RollBack();
                        transGroup.Start();
                        set.status = 0;
                        continue;
                    }
                    else if (set.status == 3)
                    {
                        // Statuses 3 and 4 only reset to 0 and return to picking.
                        set.status = 0;
                        continue;
                    }
                    else if (set.status == 4)
                    {
                        set.status = 0;
                        continue;
                    }
                    else if (set.status == 10)//一键开洞
                    {
                        // The one-click status is left as it is, so the next pass runs the
                        // whole-model collection again.
                        continue;
                    }
                    else
                    {
                        // Any other status ends the loop without committing or rolling back the
                        // group.
                        break;
                    }
                }
                catch (Exception)
                {
                    // Any other exception commits what has been done so far, closes the form and
                    // ends the session.
                    transGroup.Commit();
                    set.Close();
                    break;
                }
            }
        }

        /// <summary>
        /// Creates the openings for the current host from m_lstElems and returns the created
        /// instances; bl decides whether CreateExtend writes data back onto the crossing elements.
        /// </summary>
        public List<Element> ExcuteOpening(bool bl)
        {
            List<Element> lst = new List<Element>();
            // One transaction per host; if any step throws, the catch rolls back every opening
            // made for this host.
            Transaction transaction = new Transaction(m_Doc, "事务");
            WELROREN.Command.Failures.FailurePreprocessor preprocessor = new WELROREN.Command.Failures.FailurePreprocessor();
            // The project's FailurePreprocessor is attached so Revit failures raised while placing
            // and cutting are handed to it during commit.
            transaction.SetFailureHandlingOptions(transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(preprocessor));
            try
            {
                transaction.Start();
                //预洞口解析
                if (m_set.isHbHole)
                {
                    // With merging on, the elements are grouped by clearance first; a group of one
                    // still gets its own sized opening, while larger groups share one rectangular
                    // opening.
                    List<List<Element>> lstlstlstElement = SearchHbGroups(m_lstElems);//把相近的放在一组
                    foreach (List<Element> lstElemss in lstlstlstElement)
                    {
                        if (lstElemss.Count == 1)
                        {
                            List<Element> lstTemp = ExcuteOpening(lstElemss.First());
                            if (lstTemp.Count>0) lst.AddRange(lstTemp);
                            CreateExtend(lstElemss, lstTemp, bl);
                            continue;
                        }
                        // Four extreme points that bound the whole group; ISDECK returns nothing
                        // unless it gets exactly four.
                        List<XYZ> lstPoints = CalculateHbPointsByElem(lstElemss);//计算预洞的坐标点根据墙体尺寸
                        List<Element> lstTemps = ISDECK(lstPoints, lstElemss);
                        if (lstTemps.Count > 0) lst.AddRange(lstTemps);
                        CreateExtend(lstElemss, lstTemps, bl);//创建扩展的信息
                    }
                }
                else
                {
                    // Without merging, every crossing element gets its own opening and its own
                    // extensible-storage record.
                    foreach (Element elem in m_lstElems)
                    {
                        List<Element> lstTemp = ExcuteOpening(elem);//单个模型开洞口
                        if (lstTemp.Count>0) lst.AddRange(lstTemp);
                        CreateExtend(new List<Element> { elem}, lstTemp, bl);//创建扩展的信息
                    }
                }
                transaction.Commit();

            }
            catch (Exception)
            {
                transaction.RollBack();
            }
            return lst;
        }

        //写入相交洞口的扩展数据
        private void CreateExtend(List<Element> lstSource, List<Element> lstHole, bool bl)
        {
            // Writes nothing unless the move option was checked.
            if (!bl) return;
            // Fixed schema GUID; RevitHelper reads and writes the data under it, so the same GUID
            // must be used wherever this data is read.
            Guid guid = new Guid("4797053c-6806-4f10-ba63-6ed575043a2d");
            foreach (Element elem in lstSource)
            {
                // Assumes a curve-based element such as a pipe, duct or tray; its two end points
                // are stored as StarPoint and EndPoint.
                Curve curve = (elem.Location as LocationCurve).Curve;
                XYZ point = (curve.GetEndPoint(0) + curve.GetEndPoint(1)) / 2;
                // Earlier data on the element is read first so opening ids written by previous
                // runs are kept, not overwritten.
                IDictionary<string, string> ilst = RevitHelper.GetExtData(elem, guid);
                List<int> lstTemp = new List<int>();
                if (ilst != null)
                {
                    lstTemp = GetIntFromString(ilst["Intersection"]);
                }
                IDictionary<string, string> lstDate = new Dictionary<string, string>();
                string str1 = CommonHelp.XYZToString(curve.GetEndPoint(0));
                string str2 = CommonHelp.XYZToString(curve.GetEndPoint(1));
                // New opening ids that are not already listed come first, followed by the earlier
                // ids.
                string str3 = GetElementId(lstHole, lstTemp);
                lstDate.Add("StarPoint", str1);
                lstDate.Add("EndPoint", str2);
                lstDate.Add("Intersection", str3);
                // Replaces the element's record under this GUID with the three merged keys.
                RevitHelper.WriteExtData(elem, lstDate, guid);
            }
        }

        //string数字转换为int数字
        private List<int> GetIntFromString(string str)
        {
            // Parses the ';'-joined id list written by GetElementId, such as "501;502;300;".
            List<int> lst = new List<int>();
            string[] str1 = str.Split(';');
            // The last piece is skipped because the stored text ends with ';'; for example
            // "12;34;" splits into "12", "34" and "", giving 12 and 34, while "12;34" would give
            // only 12.
            for (int i = 0; i < str1.Length - 1; i++)
            {
                int j = 0;
                try
                {
                   j = int.Parse(str1[i]);
                }
                catch { }
                // Pieces that fail to parse stay 0 and are dropped, as is a literal 0.
                if (j != 0) lst.Add(j);
            }
            return lst;
        }

        /// <summary>
        /// Builds the ';'-terminated id text; for example holes 501 and 502 with earlier ids [300]
        /// give "501;502;300;".
        /// </summary>
        private string GetElementId(List<Element> lst,List<int> lstId)
        {
            string str = "";
            foreach (Element elem in lst)
            {
                // An opening already listed is not added twice.
                if (!lstId.Contains(elem.Id.IntegerValue))
                    str += elem.Id.IntegerValue + ";";
            }
            foreach (int useLstId in lstId)
            {
                str += useLstId + ";";
            }
            return str;
        }

        //计算一批洞口的计算点
        private List<XYZ> CalculateHbPointsByElem(List<Element> lstElem)
        {
            // Turns a group of crossing elements into four points whose pairwise distances give
            // the merged opening's two sizes.
            BoundingBoxXYZ box = new BoundingBoxXYZ();
            List<XYZ> lstPoints = new List<XYZ>();

            foreach (Element elem in lstElem)
            {
                // Each element contributes four points around its crossing point: plus and minus
                // its H offset along one axis, and plus and minus its S offset along the other.
                XYZ pointCur = IntersectionPoint(elem);
                double val1 = CommonHelp.GetOffsetH(elem);
                double val2 = CommonHelp.GetOffsetS(elem);
                // An S offset of 0 falls back to the H offset, so such an element is treated as
                // square in this box.
                if (val2 == 0) val2 = val1;
                // For a wall or beam host the first axis runs along the host's curve and the
                // second is vertical.
                if (m_Wall is Wall || m_Wall.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                {
                    Curve wallcurve = (m_Wall.Location as LocationCurve).Curve;
                    XYZ vectorWall = (wallcurve.GetEndPoint(1) - wallcurve.GetEndPoint(0)).Normalize();
                    XYZ pointL = pointCur + vectorWall * val1;
                    XYZ pointS = pointCur - vectorWall * val1;
                    XYZ pointleft = pointCur + XYZ.BasisZ * val2;
                    XYZ pointRight = pointCur - XYZ.BasisZ * val2;
                    lstPoints.Add(pointL);
                    lstPoints.Add(pointS);
                    lstPoints.Add(pointleft);
                    lstPoints.Add(pointRight);
                }
                else
                {
                    // Otherwise (a floor host) the axes are world X and Y.
                    XYZ pointL = pointCur + XYZ.BasisX * val1;
                    XYZ pointS = pointCur - XYZ.BasisX * val1;
                    XYZ pointleft = pointCur + XYZ.BasisY * val2;
                    XYZ pointRight = pointCur - XYZ.BasisY * val2;
                    lstPoints.Add(pointL);
                    lstPoints.Add(pointS);
                    lstPoints.Add(pointleft);
                    lstPoints.Add(pointRight);
                }
            }
            // Reduces the points to four: for a wall or beam, the points nearest the host line's
            // start and end and the lowest and highest points; ties keep the first point found.
            if (m_Wall is Wall || m_Wall.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
            {
                XYZ pointleftS = XYZ.Zero;
                XYZ pointleftE = XYZ.Zero;
                XYZ pointRightS = XYZ.Zero;
                XYZ pointRightE = XYZ.Zero;
                double dL = double.MaxValue;
                double dS = double.MaxValue;
                double dZleft = double.MaxValue;
                double dZRight = double.MinValue;

                // Distances are full 3D point-to-point values, so the along-host size also
                // includes any height difference between the two chosen points.
                foreach (XYZ pointM in lstPoints)
                {
                    Curve wallcurve = (m_Wall.Location as LocationCurve).Curve;
                    LineExtend lineExtend = new LineExtend(wallcurve as Line);
                    double dLeftS = lineExtend.StartPoint.DistanceTo(pointM);
                    double dLeftE = lineExtend.EndPoint.DistanceTo(pointM);
                    if (dLeftS < dL)
                    {
                        dL = dLeftS;
                        pointleftS = pointM;
                    }
                    if (dLeftE < dS)
                    {
                        dS = dLeftE;
                        pointleftE = pointM;
                    }
                    if (pointM.Z < dZleft)
                    {
                        dZleft = pointM.Z;
                        pointRightS = pointM;
                    }
                    if (pointM.Z > dZRight)
                    {
                        dZRight = pointM.Z;
                        pointRightE = pointM;
                    }
                }
                lstPoints.Clear();
                lstPoints.Add(pointleftS);
                lstPoints.Add(pointleftE);
                lstPoints.Add(pointRightS);
                lstPoints.Add(pointRightE);
            }
            else
            {
                XYZ pointleftS = XYZ.Zero;
                XYZ pointleftE = XYZ.Zero;
                XYZ pointRightS = XYZ.Zero;
                XYZ pointRightE = XYZ.Zero;
                double dLeftS = double.MaxValue;
                double dLeftE = double.MinValue;
                double dRightS = double.MaxValue;
                double dRightE = double.MinValue;
                // For a floor, the extremes are minimum X, maximum X, minimum Y and maximum Y. For
                // example, two pipes at (0,0) and (1,0) with offsets 0.1 give (-0.1,0), (1.1,0),
                // (0,-0.1) and (0,0.1), which ISDECK turns into sizes 1.2 and 0.2 feet.
                foreach (XYZ XYZpoint in lstPoints)
                {
                    if (XYZpoint.X < dLeftS)
                    {
                        dLeftS = XYZpoint.X;
                        pointleftS = XYZpoint;
                    }
                    if (dLeftE < XYZpoint.X)
                    {
                        dLeftE = XYZpoint.X;
                        pointleftE = XYZpoint;
                    }
                    if (XYZpoint.Y < dRightS)
                    {
                        dRightS = XYZpoint.Y;
                        pointRightS = XYZpoint;
                    }
                    if (XYZpoint.Y > dRightE)
                    {
                        dRightE = XYZpoint.Y;
                        pointRightE = XYZpoint;
                    }
                }
                // Result order matters: points 0 and 1 give ISDECK's first size, and points 2 and
                // 3 give its second.
                lstPoints.Clear();
                lstPoints.Add(pointleftS);
                lstPoints.Add(pointleftE);
                lstPoints.Add(pointRightS);
                lstPoints.Add(pointRightE);
            }
            return lstPoints;
        }

        //根据相交构件创建洞口
        private List<Element> ExcuteOpening(Element elem)
        {
            // Chooses the opening shape key for one element and passes it to CreateHole; an
            // element of any other type returns an empty list.
            List<Element> lstElem = new List<Element>();
            if (elem is Duct)
            {
                double sss = CommonHelp.GetOffsetS(elem);
                // A duct with an S offset of 0 is given the round key; any other duct gets the
                // rectangular key.
                if (sss == 0)
                {
                    List<Element> lstTemp = CreateHole(elem, "圆形");
                    if (lstTemp.Count>0) lstElem.AddRange(lstTemp);
                }
                else
                {
                    List<Element> lstTemp = CreateHole(elem, "矩形");
                    if (lstTemp.Count > 0) lstElem.AddRange(lstTemp);
                }
            }
            // Pipes always use the round key, and cable trays always use the rectangular key.
            if (elem is Pipe)
            {
                List<Element> lstTemp = CreateHole(elem, "圆形");
                if (lstTemp.Count > 0) lstElem.AddRange(lstTemp);
            }
            if (elem is CableTray)
            {
                List<Element> lstTemp = CreateHole(elem, "矩形");
                if (lstTemp.Count > 0) lstElem.AddRange(lstTemp);
            }
            return lstElem;
        }

        //根据一组计算点创建合并洞口
        private List<Element> ISDECK(List<XYZ> lstPoint, List<Element> lstElem)
        {
            // Places one rectangular opening for a merged group from the four points of
            // CalculateHbPointsByElem and returns it in a list, or an empty list when the points
            // or the family are missing.
            List<Element> lstElement = new List<Element>();
            // Any count other than four means the group was not bounded, so nothing is placed.
            if (lstPoint.Count != 4) return lstElement;

            string strFamilyName = "矩形套管";
            string strFamilysType = "矩形";
            string strFamilySymbol = System.IO.Path.Combine(Product.FamilyLocation, "10_族文件", "洞口", strFamilyName + ".rfa");
            // The fixed rectangular sleeve family is loaded from the product's family folder; if
            // that type cannot be found, nothing is created.
            FamilySymbol fsymbol = FamilyHelper.GetFamilySymbolByName(strFamilySymbol, strFamilysType, m_Doc);
            if (fsymbol == null) return lstElement;
            fsymbol.Activate();


            XYZ totalSymbol = XYZ.Zero;
            foreach (XYZ point in lstPoint)
            {
                totalSymbol = totalSymbol + point;
            }
            // The opening is centred on the average of the four points.
            XYZ newPoint = totalSymbol / lstPoint.Count();
            // The level is chosen near the centre, starting from the active view's level.
            Autodesk.Revit.DB.Level levelCurr = RevitToolsHelp.GetLevelClose(m_Doc.ActiveView.GenLevel, newPoint, m_Doc);
            FamilyInstance familyInstance = m_Doc.Create.NewFamilyInstance(newPoint, fsymbol, levelCurr, StructuralType.NonStructural);

            //设置洞口的大小
            double a = lstPoint[0].DistanceTo(lstPoint[1]);
            // Sizes are distances in feet; 304.8 converts feet to millimetres for the rounding
            // step.
            double b = lstPoint[2].DistanceTo(lstPoint[3]);
            // Rounds each size up to the next multiple of nQzHoleDis millimetres; only a size of 0
            // is left alone. For example, with a 50 mm step, 0.5 ft is 152.4 mm, truncates to 3
            // steps and becomes 200 mm; an exact 150 mm also becomes 200 mm.
            if (m_set.isQzHole)
            {
                if (a * 304.8 / m_set.nQzHoleDis != 0)
                {
                    int aa = (int)(a * 304.8 / m_set.nQzHoleDis);
                    a = (aa + 1) * m_set.nQzHoleDis / 304.8;
                }
                if (b * 304.8 / m_set.nQzHoleDis != 0)
                {
                    int bb = (int)(b * 304.8 / m_set.nQzHoleDis);
                    b = (bb + 1) * m_set.nQzHoleDis / 304.8;
                }
            }
            // The first distance (points 0 and 1, along the host or X) sets the height parameter,
            // and the second sets the width.
            RevitToolsHelp.GetParameter(familyInstance, "高度度").Set(a);
            RevitToolsHelp.GetParameter(familyInstance, "宽度").Set(b);

            // Uses the first element's direction, flattened by GetVectorByHorizontal, as the
            // default rotation angle; only the beam branch keeps that angle.
            Curve curveTag = (lstElem.First().Location as LocationCurve).Curve;
            XYZ vectorTag = (curveTag.GetEndPoint(1) - curveTag.GetEndPoint(0)).Normalize();
            XYZ vector = RevitToolsHelp.GetVectorByHorizontal(vectorTag);
            XYZ CurveStartPoint = CommonHelp.SetZValue(newPoint, newPoint.Z + 10);
            // AngleTo gives the unsigned angle from 0 to π, so a direction and its mirror across
            // the X axis produce the same rotation.
            double dd = vector.AngleTo(XYZ.BasisX);
            // For a wall, the depth is the wall width, the rotation follows the wall's own
            // direction about a vertical axis through the centre, and the instance is then set to
            // void-cut the wall.
            if (m_Wall is Wall)
            {
                double d = (m_Wall as Wall).Width;
                RevitToolsHelp.GetParameter(familyInstance, "填充宽度").Set(d);
                Curve curve = (m_Wall.Location as LocationCurve).Curve;
                XYZ vectorn = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                dd = XYZ.BasisX.AngleTo(vectorn);
                ElementTransformUtils.RotateElement(m_Doc, familyInstance.Id, Line.CreateBound(newPoint, CurveStartPoint), dd);
                InstanceVoidCutUtils.AddInstanceVoidCut(m_Doc, m_Wall, familyInstance);
            }
            // For a floor, the depth is the floor thickness and the instance is turned by
            // CommonHelp.AngleToHd(90) about an X-direction line through the centre before it cuts
            // the floor.
            if (m_Wall is Floor)
            {
                double d = GetFloorHight(m_Wall as Floor);
                RevitToolsHelp.GetParameter(familyInstance, "填充宽度").Set(d);
                XYZ xyzP2 = newPoint + XYZ.BasisX * 10;
                Line line = Line.CreateBound(newPoint, xyzP2);
                ElementTransformUtils.RotateElement(m_Doc, familyInstance.Id, line, CommonHelp.AngleToHd(90));
                InstanceVoidCutUtils.AddInstanceVoidCut(m_Doc, m_Wall, familyInstance);
            }
            // For a beam, the depth comes from GetBeamHight, which can be -1 when no solid with
            // edges is found.
            if (m_Wall.Category.Id.IntegerValue==(int)BuiltInCategory.OST_StructuralFraming)
            {
                double d = GetBeamHight(m_Wall as FamilyInstance);
                RevitToolsHelp.GetParameter(familyInstance, "填充宽度").Set(d);
                ElementTransformUtils.RotateElement(m_Doc, familyInstance.Id, Line.CreateBound(newPoint, CurveStartPoint), dd);
                InstanceVoidCutUtils.AddInstanceVoidCut(m_Doc, m_Wall, familyInstance);
            }
            lstElement.Add(familyInstance);
            // lstTags comes from set.GetTagInfo. [0] == "是" adds a tag, [1] == "是" writes the
            // label and a history record, and [2] is the label prefix. Any other count skips both.
            if (lstTags.Count() == 3)
            {
                if (lstTags[0] == "是")
                {
                    InsertTag(lstElem, familyInstance, newPoint + XYZ.BasisY * 2);
                }
                if (lstTags[1] == "是")
                {
                    string str = lstTags[2];
                    // Height text in millimetres: for example, a centre at Z = 10 ft (3048 mm)
                    // with b = 0.5 ft (152.4 mm) gives 3048 − 76.2 − 50 = 2921.8, stored as
                    // "2921".
                    int tagHeigh = (int)(newPoint.Z * 304.8 - b * 304.8 / 2 - 50);
                    RevitToolsHelp.GetParameter(familyInstance, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set(tagHeigh.ToString());
                    LogicHelp.WriteMarkInfoToElement(familyInstance, MarkType.PoKouLabel, str + familyInstance.Id.IntegerValue.ToString());
                    LocationInfo info = new LocationInfo();
                    info.ProjectName = m_Doc.Title + "_基本";
                    info.LevelName = levelCurr.Name;
                    info.SelectId = (familyInstance).Id.IntegerValue;
                    info.Describe = "在位置：" + str + (familyInstance.Id.IntegerValue).ToString() + ";";
                    // Each labelled opening also adds a row to the local user history through
                    // SqlLiteHelp, with the document title, level and instance id.
                    SqlLiteHelp sql = new SqlLiteHelp();
                    sql.InsertUserHistoryData(info);
                }
            }
            return lstElement;
        }

        //把构件放入构件组
        private List<List<Element>> SearchHbGroups(List<Element> lst)
        {
            // Splits the elements into groups close enough to share one opening; the id list is
            // shared across all calls, so an element is placed in only one group.
            List<List<Element>> lstlstElement = new List<List<Element>>();
            List<int> lstId = new List<int>();
            foreach (Element elem in lst)
            {
                List<Element> lstTemp = new List<Element>();
                SearchHbGroups(elem, lst, ref lstTemp, ref lstId);
                // A seed that already belongs to an earlier group produces an empty list, which is
                // skipped.
                if (lstTemp.Count > 0)
                {
                    lstlstElement.Add(lstTemp);
                }
            }
            return lstlstElement;
        }

        //查找与此构件相近的构建
        private void SearchHbGroups(Element elem, List<Element> lst, ref List<Element> lstElem, ref List<int> lstId)
        {
            // Adds elem as a group seed unless it is already grouped, then adds every ungrouped
            // element whose clearance from the seed is within nHbHoleDis.
            Curve curve = (elem.Location as LocationCurve).Curve;
            XYZ intersection = IntersectionPoint(elem);
            // The H offset is treated as a half-size, matching CreateFamilyInstance, which doubles
            // it; with insulation enabled the insulation thickness is added on top.
            double dd1 = CommonHelp.GetOffsetH(elem);
            if(m_set.isBw)
            {
                double dd = RevitHelper.CalcInsulationThickness(elem);
                dd1 += dd;
            }
            // The id is recorded before any neighbour is tested, so the seed is never compared
            // with itself.
            if (!lstId.Contains(elem.Id.IntegerValue))
            {
                lstId.Add(elem.Id.IntegerValue);
                lstElem.Add(elem);
            }
            else
                return;
            foreach (Element lstElements in lst)
            {
                if (lstId.Contains(lstElements.Id.IntegerValue))
                {
                    continue;
                }
                Curve curve1 = (lstElements.Location as LocationCurve).Curve;

                double dd2 = CommonHelp.GetOffsetH(lstElements);
                if (m_set.isBw)
                {
                    double ddBw = RevitHelper.CalcInsulationThickness(lstElements);
                    dd2 += ddBw;
                }
                XYZ intersection1 = IntersectionPoint(lstElements);
                // Clearance is the distance between crossing points minus both half-sizes. For
                // example, points 0.5 ft apart with half-sizes of 0.1 ft each leave 0.3 ft (about
                // 91 mm), which joins when nHbHoleDis is 100 mm (about 0.328 ft).
                double dd = intersection.DistanceTo(intersection1) - dd1 - dd2;
                if (dd <= m_set.nHbHoleDis / 304.8)
                {
                    lstId.Add(lstElements.Id.IntegerValue);
                    lstElem.Add(lstElements);
                    SearchHbGroups(lstElements, lst, ref lstElem, ref lstId);
                }
            }
        }

        //计算相近的构建的相交墙点
        private XYZ IntersectionPoint(Element elem)
        {
            // Finds where elem meets the current host; if the host is none of the three handled
            // kinds, the origin is returned.
            Curve curve = (elem.Location as LocationCurve).Curve;
            XYZ insertPoint = new XYZ(0, 0, 0);
            //判断获取主体构建的类型并且求出插入的点
            LineExtend lineExtend = CommonHelp.SetZeroLine(curve as Line);
            // For a wall, both lines are flattened and intersected in plan, then the point is
            // lifted to the height of the element's start point.
            if (m_Wall is Wall)
            {
                Curve curved = (m_Wall.Location as LocationCurve).Curve;
                LineExtend lineExtend2 = CommonHelp.SetZeroLine(curved as Line);
                insertPoint = lineExtend.IntersectionPoint(lineExtend2.Line);
                insertPoint = CommonHelp.SetZValue(insertPoint, curve.GetEndPoint(0).Z);
            }
            // For a floor, the element's curve is intersected with the horizontal face returned by
            // GetFloorFace.
            if (m_Wall is Floor)
            {
                Face face = GetFloorFace(m_Wall as Floor);
                insertPoint = CommonHelp.CaculateIntersection(face, curve);
            }
            // For a beam, the plan intersection is projected back onto the element's own 3D line,
            // so a sloped element gets the height where it actually crosses.
            if (m_Wall.Category.Id.IntegerValue==(int)BuiltInCategory.OST_StructuralFraming)
            {
                Curve wallCurve = (m_Wall.Location as LocationCurve).Curve;
                LineExtend lineBeam = new LineExtend(curve as Line);
                LineExtend lineExtendZero = CommonHelp.SetZeroLine(curve as Line);
                LineExtend lineExtendZero1 = CommonHelp.SetZeroLine(wallCurve as Line);
                XYZ insB = lineExtendZero.IntersectionPoint(lineExtendZero1.Line);
                insertPoint = lineBeam.GetProject(insB);
            }
            return insertPoint;
        }

        //创建洞口
        private List<Element> CreateHole(Element elem, string strType)
        {
            // Places at most one opening for elem in the current host, using the family and type
            // configured for this host kind and shape key.
            List<Element> lstElement = new List<Element>();
            if (m_Wall is Wall)
            {
                string strFamilyName = "矩形套管";
                string strFamilysType = "矩形";
                AddTypePara addType = new AddTypePara();
                // The first settings row for wall openings whose line key equals strType wins; if
                // none matches, a default AddTypePara is used as it is.
                foreach (AddTypePara addTypePara in m_set.lstPara)
                {
                    if (addTypePara.Opens.Equals("墙体开洞") && addTypePara.Lines.Equals(strType))
                    {
                        addType = addTypePara;
                        break;
                    }
                }

                Curve curveWall = (m_Wall.Location as LocationCurve).Curve;
                XYZ vectorn = (curveWall.GetEndPoint(1) - curveWall.GetEndPoint(0)).Normalize();

                Curve elemCurve = (elem.Location as LocationCurve).Curve;
                LineExtend lineExEnd = CommonHelp.SetZeroLine(elemCurve as Line);
                LineExtend lineExd = CommonHelp.SetZeroLine(curveWall as Line);
                // The wall hole is placed at the plan crossing of the element and wall lines.
                XYZ pointOne = lineExEnd.IntersectionPoint(lineExd.Line);

                // No crossing in plan means no hole for this element.
                if (pointOne == null) return lstElement;
                pointOne = CommonHelp.SetZValue(pointOne, elemCurve.GetEndPoint(0).Z);

                Element elemss = CreateFamilyInstance(addType, pointOne, elem);
                if (elemss != null) lstElement.Add(elemss);
            }
            if (m_Wall is Floor)
            {
                Curve curve = (elem.Location as LocationCurve).Curve;
                Face face = GetFloorFace(m_Wall as Floor);
                XYZ pointX = CommonHelp.CaculateIntersection(face, curve);
                AddTypePara addType = new AddTypePara();
                // Floor and beam rows match when their line key contains strType rather than
                // equals it.
                foreach (AddTypePara addTypePara in m_set.lstPara)
                {
                    if (addTypePara.Opens.Equals("楼层开洞") && addTypePara.Lines.Contains(strType))
                    {
                        addType = addTypePara;
                        break;
                    }
                }
                Element elems = CreateFamilyInstance(addType, pointX, elem);
                if (elems != null) lstElement.Add(elems);
            }
            if (m_Wall.Category.Id.IntegerValue==(int)BuiltInCategory.OST_StructuralFraming)
            {
                AddTypePara addType = new AddTypePara();
                foreach (AddTypePara addTypePara in m_set.lstPara)
                {
                    if (addTypePara.Opens.Equals("梁开洞") && addTypePara.Lines.Contains(strType))
                    {
                        addType = addTypePara;
                        break;
                    }
                }
                XYZ point = IntersectionPoint(elem);
                Element elemsss = CreateFamilyInstance(addType, point, elem);
                if (elemsss != null) lstElement.Add(elemsss);
            }

            return lstElement;
        }

        private FamilyInstance CreateFamilyInstance(AddTypePara addType, XYZ point, Element elem)
        {
            // Loads the configured family type, places one instance at point, sizes it from elem,
            // sets its depth and rotation for the host, adds the void cut and optional tag and
            // label data; returns null only when the type is missing.
            string strFamilySymbol = System.IO.Path.Combine(Product.FamilyLocation, "10_族文件", "洞口", addType.Familys + ".rfa");
            FamilySymbol fSymbol = FamilyHelper.GetFamilySymbolByName(strFamilySymbol, addType.FamilyTypes, m_Doc);
            if (fSymbol == null) return null;

            fSymbol.Activate();
            Curve curve = (elem.Location as LocationCurve).Curve;
            XYZ vectorTag = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
            XYZ vector = RevitToolsHelp.GetVectorByHorizontal(vectorTag);
            // Level chosen near the insertion point, starting from the active view's level.
            Level levelCurr = RevitToolsHelp.GetLevelClose(m_Doc.ActiveView.GenLevel, point, m_Doc);
            FamilyInstance familyInstance = m_Doc.Create.NewFamilyInstance(point, fSymbol, levelCurr, StructuralType.NonStructural);
            // S and H are doubled into full sizes: a is the width and b the height or diameter.
            double a = CommonHelp.GetOffsetS(elem) * 2;
            double b = CommonHelp.GetOffsetH(elem) * 2;
            // Reads the element's own insulation thickness. It stays 0 when isBw is off, and for a
            // cable tray, which has no insulation parameter.
            double dOffsetWall = 0;
            if (m_set.isBw)
                dOffsetWall = elem.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS)?.AsDouble() ?? 0;
            b = b + dOffsetWall;

            // A pipe is forced onto the round path by clearing a.
            if (elem is Pipe)
            {
                a = 0;
            }
            // For a rectangular section the insulation is added to b a second time and to a once.
            // For example, half-sizes S = 0.5 and H = 0.25 with 0.1 insulation give a = 1.1 and b
            // = 0.7.
            if (a != 0)
            {
                b += dOffsetWall;
                a += dOffsetWall;
                // Same round-up rule as in ISDECK: each non-zero size rises to the next multiple
                // of nQzHoleDis millimetres.
                if (m_set.isQzHole)
                {
                    if (b * 304.8 / m_set.nQzHoleDis != 0)
                    {
                        int aa = (int)(b * 304.8 / m_set.nQzHoleDis);
                        b = (aa + 1) * m_set.nQzHoleDis / 304.8;
                    }
                    if (a * 304.8 / m_set.nQzHoleDis != 0)
                    {
                        int bb = (int)(a * 304.8 / m_set.nQzHoleDis);
                        a = (bb + 1) * m_set.nQzHoleDis / 304.8;
                    }
                }
                // A family with the height parameter takes b and a as height and width; otherwise
                // only the diameter is set, from b.
                if (RevitToolsHelp.GetParameter(familyInstance, "高度度") != null)
                {
                    RevitToolsHelp.GetParameter(familyInstance, "高度度").Set(b);
                    RevitToolsHelp.GetParameter(familyInstance, "宽度").Set(a);
                }
                else
                {
                    RevitToolsHelp.GetParameter(familyInstance, "直径").Set(b);
                }
            }
            else
            {
                // On the round path the insulation is also added a second time, so for example H =
                // 0.2 with 0.1 insulation gives a diameter of 0.6 before rounding.
                b = b + dOffsetWall;
                if (m_set.isQzHole)
                {
                    if (b * 304.8 / m_set.nQzHoleDis != 0)
                    {
                        int aa = (int)(b * 304.8 / m_set.nQzHoleDis);
                        b = (aa + 1) * m_set.nQzHoleDis / 304.8;
                    }
                }
                if (RevitToolsHelp.GetParameter(familyInstance, "直径") != null)
                {
                    RevitToolsHelp.GetParameter(familyInstance, "直径").Set(b);
                }
            }
            // The instance is already placed, so lowering point here only moves the tag and the
            // height text computed from it.
            if (elem is CableTray)
            {
                point = CommonHelp.SetZValue(point, point.Z - (a) / 2);
            }

            // A point 10 ft above gives a vertical rotation axis through the insertion point.
            XYZ CurveStartPoint = CommonHelp.SetZValue(point, point.Z + 10);
            double dd = vector.AngleTo(XYZ.BasisX);
            // For a wall, the depth is the wall width plus insulation, rounded by the same step,
            // and the instance is rotated to the wall's direction before it cuts the wall.
            if (m_Wall is Wall)
            {
                double d = (m_Wall as Wall).Width;
                d += dOffsetWall;
                if (m_set.isQzHole)
                {
                    if (d * 304.8 / m_set.nQzHoleDis != 0)
                    {
                        int aa = (int)(d * 304.8 / m_set.nQzHoleDis);
                        d = (aa + 1) * m_set.nQzHoleDis / 304.8;
                    }
                }
                RevitToolsHelp.GetParameter(familyInstance, "填充宽度").Set(d);
                Curve curveWall = (m_Wall.Location as LocationCurve).Curve;
                XYZ vectorn = (curveWall.GetEndPoint(1) - curveWall.GetEndPoint(0)).Normalize();
                dd = XYZ.BasisX.AngleTo(vectorn);
                ElementTransformUtils.RotateElement(m_Doc, familyInstance.Id, Line.CreateBound(point, CurveStartPoint), dd);
                InstanceVoidCutUtils.AddInstanceVoidCut(m_Doc, m_Wall, familyInstance);
            }
            // For a floor, the depth is the thickness plus insulation; the instance is turned by
            // CommonHelp.AngleToHd(90) about an X-direction line.
            if (m_Wall is Floor)
            {
                double d = GetFloorHight(m_Wall as Floor);
                d = d + dOffsetWall;
                if (m_set.isQzHole)
                {
                    if (d * 304.8 / m_set.nQzHoleDis != 0)
                    {
                        int aa = (int)(d * 304.8 / m_set.nQzHoleDis);
                        d = (aa + 1) * m_set.nQzHoleDis / 304.8;
                    }
                }
                RevitToolsHelp.GetParameter(familyInstance, "填充宽度").Set(d);
                XYZ xyzP2 = point + XYZ.BasisX * 10;
                Line line = Line.CreateBound(point, xyzP2);
                ElementTransformUtils.RotateElement(m_Doc, familyInstance.Id, line, CommonHelp.AngleToHd(90));
                // Then it is moved straight down by half the depth; only Z changes.
                XYZ xyzMove = CommonHelp.SetZValue(point, point.Z - (d / 2)) - point;
                ElementTransformUtils.MoveElement(m_Doc, familyInstance.Id, xyzMove);
                InstanceVoidCutUtils.AddInstanceVoidCut(m_Doc, m_Wall, familyInstance);
            }
            // For a beam, the depth is the beam height plus insulation, and the rotation uses the
            // element's flattened direction.
            if (m_Wall.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
            {
                double d = GetBeamHight(m_Wall as FamilyInstance);
                d = d + dOffsetWall;
                if (m_set.isQzHole)
                {
                    if (d * 304.8 / m_set.nQzHoleDis != 0)
                    {
                        int aa = (int)(d * 304.8 / m_set.nQzHoleDis);
                        d = (aa + 1) * m_set.nQzHoleDis / 304.8;
                    }
                }
                RevitToolsHelp.GetParameter(familyInstance, "填充宽度").Set(d);
                ElementTransformUtils.RotateElement(m_Doc, familyInstance.Id, Line.CreateBound(point, CurveStartPoint), dd);
                InstanceVoidCutUtils.AddInstanceVoidCut(m_Doc, m_Wall, familyInstance);
            }
            // Same tag, label and history handling as in ISDECK, but for a single element at its
            // own insertion point.
            if (lstTags.Count() == 3)
            {
                if (lstTags[0] == "是")
                {
                    InsertTag(new List<Element>() { elem }, familyInstance, point + XYZ.BasisY * 2);
                }
                if (lstTags[1] == "是")
                {
                    string str = lstTags[2];
                    // For example, point.Z = 3.0 ft (914.4 mm) and b = 0.5 ft (152.4 mm) give
                    // 914.4 − 76.2 − 50 = 788.2, stored as "788".
                    int tagHeigh = (int)((point.Z * 304.8) - (b * 304.8 / 2) - 50);
                    RevitToolsHelp.GetParameter(familyInstance, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set(tagHeigh.ToString());
                    LogicHelp.WriteMarkInfoToElement(familyInstance, MarkType.PoKouLabel, str + familyInstance.Id.IntegerValue.ToString());
                    LocationInfo info = new LocationInfo();
                    info.ProjectName = m_Doc.Title + "_基本";
                    info.LevelName = levelCurr.Name;
                    info.SelectId = (familyInstance).Id.IntegerValue;
                    info.Describe = "在位置：" + str + (familyInstance.Id.IntegerValue).ToString() + ";";
                    SqlLiteHelp sql = new SqlLiteHelp();
                    sql.InsertUserHistoryData(info);
                }
            }
            return familyInstance;
        }

        //添加标记
        private void InsertTag(List<Element> lstElement, Element el, XYZ point)
        {
            // The tag is placed 10 ft along X from the given point, and callers already add 2 ft
            // along Y.
            point = point + XYZ.BasisX * 10;
            // Tags are created only when RevitToolsHelp.ViewChecking accepts the active view.
            if (RevitToolsHelp.ViewChecking(m_Doc))
            {
                string strFamilySymbolForTag = "贯管标记";
                // Ducts and pipes share one tag family; any other first element, such as a cable
                // tray, uses the other family.
                if (lstElement.First() is Duct)
                {
                    strFamilySymbolForTag = "贯管标记";
                }
                else if (lstElement.First() is Pipe)
                {
                    strFamilySymbolForTag = "贯管标记";
                }
                else
                {
                    strFamilySymbolForTag = "生产结构标记";
                }
                string strFamilysForTag = "洞口";
                string strFamilySymbolForTagPath = System.IO.Path.Combine(Product.FamilyLocation, "10_族文件", strFamilysForTag, strFamilySymbolForTag + ".rfa");
                Family familyTag = null;
                // The tag family is loaded from the product folder each time; the returned family
                // object is not used afterwards.
                m_Doc.LoadFamily(strFamilySymbolForTagPath, out familyTag);
                // The tag type is looked up by family file name and type name among multi-category
                // tags; if it is missing, the new tag keeps its default type.
                FamilySymbol tagSymbol = FamilyHelper.GetFamilySymbol(strFamilySymbolForTag + ".rfa", "标签", m_Doc, BuiltInCategory.OST_MultiCategoryTags);
                // Creates a horizontal multi-category tag on the new opening, in the active view,
                // at the shifted point.
                IndependentTag tag = JalleNia.CloudFamily.RevitAPI2016.RevitVersionExtension.NewTag(m_Doc, m_Doc.ActiveView, new Reference(el), false, TagMode.TM_ADDBY_MULTICATEGORY, TagOrientation.Horizontal, point);
                if (tagSymbol != null) tag.ChangeTypeId(tagSymbol.Id);
                // A leader value of 1 turns the leader on.
                RevitToolsHelp.GetParameter(tag, BuiltInParameter.LEADER_LINE).Set(1);
            }
        }

        //获取楼板的厚度
        private double GetFloorHight(Floor floor)
        {
            if (floor == null) return 0;
            // Reads the floor's thickness. A null floor gives 0.
            return floor.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM).AsDouble();
        }

        //计算梁的高度
        private static double GetBeamHight(FamilyInstance beam)
        {
            // Measures the beam's depth from its type geometry at medium detail, using the first
            // solid that has edges; returns -1 when there is none.
            Options options = new Options();
            options.ComputeReferences = true;
            options.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Medium;
            GeometryElement geomElement = beam.Symbol.get_Geometry(options);
            Solid solid = null;
            Solid solids = null;
            foreach (GeometryObject geomObj in geomElement)
            {
                solids = geomObj as Solid;
                if (solids != null && (solids.Edges.Size != 0))
                {
                    solid = solids;
                    break;
                }
            }
            if (solid == null)
            {
                return -1;
            }

            Curve templateCurve = (beam.Location as LocationCurve).Curve;
            // First pass: straight edges at right angles to the beam curve, kept to horizontal
            // ones when any exist; the longest of these is taken as the cross-section's horizontal
            // edge.
            List<Line> lstLine = GetLineToSolid(solid, templateCurve, XYZ.BasisZ, Math.PI / 2);
            lstLine = lstLine.OrderByDescending(r => r.Length).ToList();

            // Indexing the first item assumes the first pass found at least one edge.
            Line lineLength = lstLine[0];
            XYZ vectorTag = (templateCurve.GetEndPoint(1) - templateCurve.GetEndPoint(0));
            // Second pass: edges at right angles to that horizontal edge, narrowed to those at
            // right angles to the beam direction, which leaves the vertical section edges; the
            // longest is returned as the height.
            List<Line> lstLines = GetLineToSolid(solid, lineLength, vectorTag, Math.PI / 2); 
            return lstLines.Max(r => r.Length);
        }

        /// <summary>
        /// Gets the lines along template line with angel dAngle on solid
        /// </summary>
        /// <param name="solid">target solid</param>
        /// <param name="template">template line</param>
        /// <param name="normal">normal of lines</param>
        /// <param name="dAngle">angle-slope</param>
        /// <returns></returns>
        public static List<Line> GetLineToSolid(Solid solid, Curve template, XYZ normal, double dAngle)
        {
            List<Line> lstLine = new List<Line>();
            // Edges are compared by the absolute cosine with the template direction, so the edge
            // direction's sign does not matter.
            double dBase = Math.Cos(dAngle);
            XYZ xyz = template.GetEndPoint(1) - template.GetEndPoint(0);
            xyz = xyz.Normalize();
            foreach (Edge edge in solid.Edges)
            {
                var msz = (edge.AsCurve().GetEndPoint(1) - edge.AsCurve().GetEndPoint(0));
                msz = msz.Normalize();
                double dTemp = Math.Abs(msz.DotProduct(xyz));
                // The 0.05 tolerance on the cosine means that for dAngle = π/2, edges between
                // about 87.1° and 92.9° from the template are kept; curved edges are dropped.
                if (Math.Abs(dTemp - dBase) < 0.05)
                {
                    if (edge.AsCurve() as Line != null)
                    {
                        lstLine.Add(edge.AsCurve() as Line);
                    }
                }
            }
            // The matches are narrowed to those nearly at right angles to normal; if none remain,
            // the broader list is returned instead of an empty one.
            var Msz1 = lstLine.Where(k => Math.Abs((k.GetEndPoint(1) - k.GetEndPoint(0)).Normalize().DotProduct(normal.Normalize())) < 0.05).ToList();
            if (Msz1.Count == 0)
            {
                return lstLine;
            }
            else
            {
                return Msz1;
            }
        }

        //创建圆形洞口
        public FamilyInstance CreateCirleHole(Document doc, Face face, XYZ insertPt, double d, Level level, Element wall, FamilySymbol circle)
        {
            // Places a face-based round family on face at insertPt and sets its diameter to d; any
            // failure, including a non-planar face, returns null. The level and wall arguments are
            // not used.
            try
            {
                PlanarFace pf = face as PlanarFace;
                XYZ pt = insertPt;
                // The insertion point is first projected onto the face so the instance sits on it.
                pt = face.Project(pt).XYZPoint;
                XYZ normal2 = pf.FaceNormal;
                // The face normal crossed with Z gives a reference direction lying in the face.
                XYZ cross2 = normal2.CrossProduct(XYZ.BasisZ);
                FamilyInstance fi = doc.Create.NewFamilyInstance(face, pt, cross2, circle);
                Parameter p = fi.LookupParameter("直径");
                p.Set(d);
                return fi;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public XYZ getNormal1(XYZ dir)
        {
            // For a horizontal direction (Z = 0) this is (Y, −X, 0), a horizontal perpendicular;
            // for example (1,0,0) gives (0,−1,0).
            return new XYZ(dir.Y + dir.Z, -dir.X + dir.Z, 0);
        }

        public Face GetWallFace(Element wall)
        {
            // Finds a planar face of the wall whose normal lies within 0.01 rad of the wall's
            // horizontal perpendicular, in either sense; returns null when none matches.
            Curve templateCurve = (wall.Location as LocationCurve).Curve;
            XYZ xyzs = (templateCurve.GetEndPoint(1) - templateCurve.GetEndPoint(0)).Normalize();
            var n1 = getNormal1(xyzs);
            Face face = null;
            Options opt = new Options();
            opt.ComputeReferences = true;
            opt.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Medium;
            GeometryElement geomElement = wall.get_Geometry(opt);
            foreach (GeometryObject geomObj in geomElement)
            {
                Solid solid = geomObj as Solid;
                if (solid != null && solid.Faces.Size > 0)
                {
                    foreach (Face f in solid.Faces)
                    {
                        PlanarFace pf = f as PlanarFace;
                        if (pf != null)
                        {
                            // Every matching face overwrites the last one, so the result is the
                            // last match in geometry order.
                            if (pf.FaceNormal.AngleTo(n1) < 0.01 || pf.FaceNormal.AngleTo(-n1) < 0.01)
                            {
                                face = f;
                            }
                        }
                    }
                }
            }
            return face;
        }

        //计算楼层的方向平面
        public Face GetFloorFace(Floor floor)
        {
            // Returns the last planar face whose normal is within 0.01 rad of straight up or
            // straight down; whether that is the top or bottom face depends on the order of the
            // geometry faces. Returns null when there is none.
            Face face = null;
            Options opt = new Options();
            opt.ComputeReferences = true;
            opt.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Medium;
            GeometryElement geomElement = floor.get_Geometry(opt);
            foreach (GeometryObject geomObj in geomElement)
            {
                Solid solid = geomObj as Solid;
                if (solid != null && solid.Faces.Size > 0)
                {
                    foreach (Face f in solid.Faces)
                    {
                        PlanarFace pf = f as PlanarFace;
                        if (pf != null)
                        {
                            if (pf.FaceNormal.AngleTo(new XYZ(0, 0, 1)) < 0.01 || pf.FaceNormal.AngleTo(new XYZ(0, 0, -1)) < 0.01)
                            {
                                face = f;
                            }
                        }
                    }
                }
            }
            return face;
        }

        //创建矩形洞口
        public CurveArray GetCurveArrayRec(XYZ intersection, double width, double height)
        {
            CurveArray curvesRec = new CurveArray();
            // Builds four lines in the XY plane at the height of intersection around a width ×
            // height rectangle centred on it; both sizes are given in millimetres and converted to
            // feet by dividing by 304.8.
            XYZ pointO = intersection + new XYZ(width / 304.8 / 2, height / 304.8 / 2, 0);
            XYZ pointS = intersection + new XYZ(width / 304.8 / 2, -height / 304.8 / 2, 0);
            XYZ pointT = intersection + new XYZ(-width / 304.8 / 2, -height / 304.8 / 2, 0);
            XYZ pointL = intersection + new XYZ(-width / 304.8 / 2, height / 304.8 / 2, 0);
            curvesRec.Append(Line.CreateBound(pointO, pointS));
            curvesRec.Append(Line.CreateBound(pointO, pointL));
            curvesRec.Append(Line.CreateBound(pointS, pointT));
            curvesRec.Append(Line.CreateBound(pointT, pointL));
            return curvesRec;
        }

    }
}
