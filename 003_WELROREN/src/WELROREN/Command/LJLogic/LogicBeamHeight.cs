/*
 * Colors beams by height band. The band limits (in metres) and their color strings are stored as
 * type 2 rows of the SQLite table hpbeamcolor; they can be read back as a DataTable or fully
 * replaced from a dictionary. For each beam, a flat rectangular plan outline is built from its
 * location line and a width parsed from its type name. That outline goes to
 * RevitHelper.GetHeightElement, and the returned height is matched against the sorted band limits
 * to choose a color. All color changes run in one transaction, and a failure outside the
 * per-element handler rolls the whole batch back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELROREN.Utils;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELROREN.Command.LJLogic
{
    public class LogicBeamHeight
    {
        /// <summary>
        /// Set only by the UIApplication constructor; the parameterless constructor leaves both
        /// null, and Excute reads both.
        /// </summary>
        UIApplication uiApp;
        Document doc;
        public LogicBeamHeight()
        {

        }
        public LogicBeamHeight(UIApplication m_uiApp)
        {
            uiApp = m_uiApp;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            doc = uiDoc.Document;
        }

        /// <summary>
        /// 获取梁色块数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetDicColorSet()
        {
            Dictionary<double, string> dic = new Dictionary<double, string>();
            // Rows come back ordered by the sort numbers that InsertDataTable writes.
            string sql = $"select value,color from hpbeamcolor where type=2 order by sort";
            SQLiteTool sQLiteTool = new SQLiteTool();
            var dt = sQLiteTool.ExecQuery(sql);
            return dt;
        }

        public void UpdateColor(string v, int id, double range)
        {
            // Only the value column changes; single quotes are doubled so the text stays one SQL
            // string literal.
            string sql = string.Format("update hpbeamcolor set value='{0}' where id={1}", v?.Replace("'", "''"), id);
            SQLiteTool sQLiteTool = new SQLiteTool();
            sQLiteTool.ExecQuery(sql);
        }

        public void InsertDataTable(Dictionary<double, string> dic)
        {
            SQLiteTool sQLiteTool = new SQLiteTool();
            // Every type 2 row is deleted first, so the dictionary replaces the stored bands
            // rather than merging with them.
            string sql = $"delete from hpbeamcolor where type=2; ";
            sQLiteTool.ExecQuery(sql);
            // Sort numbers start at 1 and follow the dictionary's enumeration order.
            int sort = 1;
            foreach (var kv in dic)
            {
                double value = kv.Key;
                string color = kv.Value;
                // The key is written as quoted text in its default string form, and quotes in the
                // color are doubled.
                string sqlInsert = string.Format("insert into hpbeamcolor(sort,value,color,type) values({0},'{1}','{2}',2)", sort, value, color?.Replace("'", "''"));
                sQLiteTool.ExecQuery(sqlInsert);
                sort++;
            }
        }
        public void Excute(Dictionary<double, string> dicColor, List<Element> eleList)
        {
            Transaction transaction = new Transaction(doc, "梁高着色");
            try
            {
                transaction.Start();
                foreach (var ele in eleList)
                {
                    // Types are skipped; only placed elements are colored.
                    if (ele is FamilySymbol)
                        continue;
                    // A failure on one element is swallowed, so the remaining beams are still
                    // colored in the same transaction.
                    try
                    {
                        LocationCurve locationCurve = ele.Location as LocationCurve;
                        double height = GetBeamHeight(ele as FamilyInstance);
                        List<Curve> eleline = GetBeamLineList(doc, ele);
                        // A null outline (no location, a non-line curve, or a throw while building
                        // it) leaves the element uncolored.
                        if (eleline != null)
                        {
                            double th = RevitHelper.GetHeightElement(uiApp, eleline, false);

                            // th comes back in millimetres; /1000 turns it into metres, the unit
                            // of the range keys, so th = 3100 gives 3.1.
                            Color color = GetColor(dicColor, th / 1000.0);
                            ElementColorUtils.SetElementColor(ele, color);
                        }
                    }
                    catch (Exception ex)
                    {

                    }

                }
                transaction.Commit();
            }
            catch
            {
                // Reached only when something throws outside the per-element handler; nothing from
                // the batch is kept.
                transaction.RollBack();
            }
        }
        /// <summary>
        /// 计算梁的高度
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        private static double GetBeamHeight(FamilyInstance fi)
        {
            // Geometry is read from the type, not the instance, at medium detail, and the first
            // solid with edges is taken as the beam body.
            Options options = new Options();
            options.ComputeReferences = true;
            options.DetailLevel = ViewDetailLevel.Medium;
            GeometryElement geometryElement = fi.Symbol.get_Geometry(options);
            Autodesk.Revit.DB.Solid revitSolid = null;
            Autodesk.Revit.DB.Solid geoSolid = null;

            foreach (Autodesk.Revit.DB.GeometryObject geoElement in geometryElement)
            {

                geoSolid = geoElement as Autodesk.Revit.DB.Solid;
                if (geoSolid != null && geoSolid.Edges.Size != 0)
                {

                    revitSolid = geoSolid;
                    break;
                }
            }
            if (revitSolid == null)
            {
                // -1 marks a type with no solid that has edges.
                return -1;
            }
            //得到梁中线
            var curve = (fi.Location as LocationCurve).Curve;
            //Z 方向上的直线
            List<Line> lineL = GetLineToSolid(revitSolid, curve, XYZ.BasisZ, Math.PI / 2);
            // The longest of those edges becomes rline, the reference for the second search.
            lineL = lineL.OrderByDescending(r => r.Length).ToList();
            var rline = lineL[0];
            //X方向上的直线集合

            var template = curve.GetEndPoint(1) - curve.GetEndPoint(0);

            // The second search keeps edges perpendicular to rline, preferring those also
            // perpendicular to the beam direction; the longest such edge is the height, in Revit
            // internal units.
            var linex = GetLineToSolid(revitSolid, rline, template, Math.PI / 2);
            return linex.Max(r => r.Length);
        }

        /// <summary>
        /// 得到solid和曲线夹角为dAngle的Edges集合
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="template"></param>
        /// <param name="normal"></param>
        /// <param name="dAngle"></param>
        /// <returns></returns>
        public static List<Line> GetLineToSolid(Autodesk.Revit.DB.Solid solid, Autodesk.Revit.DB.Curve template, XYZ normal, double dAngle)
        {
            List<Line> alineList = new List<Line>();
            // With dAngle = π/2 the cosine is essentially 0, so an edge passes when |dot| < 0.05,
            // an angle of about 87.1° to 92.9° to the template; the absolute value makes reversed
            // edges count alike.
            double cos = Math.Cos(dAngle);
            var xyz2 = template.GetEndPoint(1) - template.GetEndPoint(0);
            xyz2 = xyz2.Normalize();
            //找到两个面相交再和相应曲线边平行的才可认为是那个边
            foreach (Edge edge in solid.Edges)
            {
                var et = edge.AsCurve().GetEndPoint(1) - edge.AsCurve().GetEndPoint(0);
                et = et.Normalize();
                var d = Math.Abs(et.DotProduct(xyz2));
                if (Math.Abs(d - cos) < 0.05)
                {
                    // Arcs and other non-line edges are dropped.
                    if (edge.AsCurve() as Line != null)
                    {
                        alineList.Add(edge.AsCurve() as Line);
                    }
                }
            }
            //是竖直线
            var linline = alineList.Where(k => Math.Abs((k.GetEndPoint(1) - k.GetEndPoint(0)).Normalize().DotProduct(normal.Normalize())) < 0.05).ToList();
            // If no kept edge is also perpendicular to normal, the unfiltered list is returned
            // instead of an empty one.
            if (linline.Count == 0)
            {
                return alineList;
            }
            else
            {
                return linline;
            }
        }

        /// <summary>
        /// 得到指定梁的四条边
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="beam"></param>
        /// <returns></returns>
        public List<Curve> GetBeamLineList(Document doc, Element beam)
        {
            try
            {
                List<Curve> aLine = new List<Curve>();
                if (beam.Location == null)
                {
                    return null;
                }
                //获取梁的线
                LocationCurve lC = beam.Location as LocationCurve;
                // A non-line location curve leaves line null; the resulting exception is caught
                // and null is returned.
                Line line = lC.Curve as Line;
                XYZ start = line.GetEndPoint(0);
                XYZ end = line.GetEndPoint(1);

                //宽高z
                Parameter parameter = beam.get_Parameter(BuiltInParameter.SYMBOL_ID_PARAM);
                ElementId value = parameter.AsElementId();
                string name = doc.GetElement(value).Name;
                // The width is the text before the first "x" in the type name; "300x600" gives
                // 300, and /304.8 turns it into about 0.984 feet. index > 0 needs at least one
                // character before the "x", or an empty list (not null) is returned, and a
                // non-numeric prefix throws into the catch.
                int index = name.IndexOf("x");
                string left = string.Empty;
                if (index > 0)
                {
                    left = name.Substring(0, index);
                }
                else
                {
                    return aLine;
                }
                //基础属性获取值
                double width = Convert.ToDouble(left) / 304.8;
                //梁的平面图
                IList<XYZ> curvList = new List<XYZ>();
                curvList.Add(start);
                curvList.Add(end);
                //得到偏移后的两条线
                IList<XYZ> alinecurvList = new List<XYZ>();
                IList<XYZ> blinecurvList = new List<XYZ>();
                //得到上左上右
                CommonHelp.OffsetCurve(curvList, width / 2, out alinecurvList, 0);
                // The location endpoints are offset by +width/2 and −width/2 through
                // CommonHelp.OffsetCurve, giving the two long sides of the plan outline.
                CommonHelp.OffsetCurve(curvList, -width / 2, out blinecurvList, 0);
                // Z is forced to 0, so the outline lies at elevation zero whatever the beam's
                // level.
                XYZ a_left_up = new XYZ(alinecurvList[0].X, alinecurvList[0].Y, 0);
                XYZ a_right_up = new XYZ(alinecurvList[1].X, alinecurvList[1].Y, 0);
                //得到下左下右
                XYZ b_left_down = new XYZ(blinecurvList[0].X, blinecurvList[0].Y, 0);
                XYZ b_right_down = new XYZ(blinecurvList[1].X, blinecurvList[1].Y, 0);

                // The four lines run head to tail and close the loop: side a, one end, side b
                // reversed, then the other end. Line.CreateBound throws on points too close
                // together, which the catch turns into null.
                aLine.Add(Line.CreateBound(a_left_up, a_right_up));
                aLine.Add(Line.CreateBound(a_right_up, b_right_down));
                aLine.Add(Line.CreateBound(b_right_down, b_left_down));
                aLine.Add(Line.CreateBound(b_left_down, a_left_up));
                return aLine;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 取色
        /// </summary>
        /// <returns></returns>
        private Color GetColor(Dictionary<double, string> dicColorSet, double valueH)
        {
            // Keys are sorted ascending, so band i covers heights above key i−1 up to key i.
            var dictmp = dicColorSet.OrderBy(r => r.Key).ToDictionary(p => p.Key, o => o.Value);
            List<double> valueList = new List<double>();
            List<string> colorList = new List<string>();
            foreach (var kv in dictmp)
            {
                double value = kv.Key;
                valueList.Add(value);
                colorList.Add(kv.Value);
            }
            for (int i = 0; i < valueList.Count; i++)
            {
                // The first band has no lower limit: any height up to key 0, negatives included,
                // gets color 0.
                if (i == 0)
                {
                    if (valueH <= valueList[i])
                    {
                        System.Drawing.Color sysColor = CommonHelp.getColor(colorList[i]);
                        return new Color(sysColor.R, sysColor.G, sysColor.B);
                    }
                }
                else
                {
                    // Later bands are open at both ends; with keys 0.5, 1.0 and 1.5, a height of
                    // 0.8 gets the 1.0 color.
                    if (valueH > valueList[i - 1] && valueH < valueList[i])
                    {
                        System.Drawing.Color sysColor = CommonHelp.getColor(colorList[i]);
                        return new Color(sysColor.R, sysColor.G, sysColor.B);
                    }
                }
            }
            // Heights above the last key fall through to red, as 3.1 does with the keys above; an
            // empty dictionary does too.
            return new Color(255, 0, 0);
        }
    }
}
