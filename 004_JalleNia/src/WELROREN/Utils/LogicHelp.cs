/*
 * Geometry, lookup and storage helpers for a Revit add-in that draws leader lines.
 * DrawMutilSelectLeadWire builds one short leader per selected element, stacked along a given
 * direction, using GetVerticalHyLine for the perpendicular and also appending each leader to the
 * static leaderLines list. GetLinkedDocuments walks loaded Revit links recursively, and
 * GetLinkedDocument searches them for an element id. The WriteMarkInfoToElement overloads and
 * GetMarkInfoFromElement store and read a string map on an element through one extensible-storage
 * schema, built on demand if not yet registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.RevitAPI2016;


using Autodesk.Revit.DB.ExtensibleStorage;
using System.Runtime.CompilerServices;
using WELROREN.Revit;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.Utils
{
    public class LogicHelp
    {
        /// <summary>
        /// Shared across calls: DrawMutilSelectLeadWire appends every leader here too, and this
        /// class never clears it.
        /// </summary>
        public static List<Line> leaderLines = new List<Line>();
        /// <summary>
        /// 获取垂线，垂线都经过point点.线应在xy平面，即Z值相等
        /// </summary>
        /// <param name="hyLine"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LineExtend GetVerticalHyLine(LineExtend hyLine, XYZ point)
        {
            // Rotates the unit direction 90 degrees about Z, (x, y) to (-y, x), so (1, 0, 0)
            // becomes (0, 1, 0); Z is kept, so the result is perpendicular only for a flat line,
            // which is why the caller passes one moved to Z = 0.
            XYZ lineDirection = hyLine.Line.Direction.Normalize();

            XYZ verticalDirection = new XYZ(-lineDirection.Y, lineDirection.X, lineDirection.Z).Normalize();

            return new LineExtend(point, point + verticalDirection);
        }

        /// <summary>
        /// 生成多根风管引出线
        /// </summary>
        /// <param name="view"></param>
        /// <param name="pipePoint"></param>
        /// <param name="location"></param>
        /// <param name="tagLocation"></param>
        /// <param name="directionVector"></param>
        /// <param name="hyline"></param>
        /// <param name="mutilDirection"></param>
        /// <param name="selectElems"></param>
        /// <param name="lineLenght"></param>
        /// <param name="fontHigtht"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Line> DrawMutilSelectLeadWire(View view, XYZ pipePoint, XYZ location,
                        ref XYZ tagLocation, ref DirectionVector directionVector, LineExtend hyline,
                        XYZ mutilDirection, List<Element> selectElems, double lineLenght, double fontHigtht, double leadDistance)
        {
            List<Line> leadLines = new List<Line>();

            LineExtend line = new LineExtend(new XYZ(hyline.StartPoint.X, hyline.StartPoint.Y, 0),
                new XYZ(hyline.EndPoint.X, hyline.EndPoint.Y, 0));//将线转到xy平面上，垂直方向上偏移是一样的。

            line.MakeUnBound();
            LineExtend verticalLine = GetVerticalHyLine(line, new XYZ(pipePoint.X, pipePoint.Y, 0));//获取线的垂线，垂线总过标注点
            verticalLine.MakeUnBound();
            //与投影线计算交点，确定水平向的单位方向向量
            XYZ projectPoint = verticalLine.GetProject(location);
            // Subtracting the projection onto the perpendicular through the pipe point leaves only
            // the offset along the flattened line, so the horizontal direction follows the line
            // toward the location's side.
            XYZ HorizontalDirection = (new XYZ(location.X, location.Y, 0) - projectPoint).Normalize();

            //拷贝原始方向向量作为垂直的方向向量
            XYZ VerticalDirectionVector = mutilDirection;
            try
            {
                XYZ tempPoint = new XYZ(pipePoint.X, pipePoint.Y, 0);
                // Lengths arrive in millimetres and are divided by 304.8 to get Revit's internal
                // feet.
                double leadLineLenght = lineLenght / 304.8;
                for (int i = 0; i < selectElems.Count; i++)
                {
                    // Each leader starts one step further along mutilDirection; the step is font
                    // height plus twice the lead distance, e.g. 3.5 and 1 give 5.5 mm, about 0.018
                    // ft, and mutilDirection is not normalized, so its length scales the step.
                    XYZ pipeCopy = pipePoint + i * VerticalDirectionVector * ((fontHigtht + leadDistance * 2) / 304.8);//一个管中心点加上横向的偏移基长得出来的点
                    XYZ location2 = pipeCopy + leadLineLenght * HorizontalDirection;
                    leadLines.Add(Line.CreateBound(pipeCopy, location2));
                    leaderLines.Add(Line.CreateBound(pipeCopy, location2));
                }
                if (selectElems.Count > 1)
                {
                    // With several elements a connector runs from the first start point to the
                    // last; it starts at the pipe point with Z = 0, while the leaders keep the
                    // pipe point's own Z.
                    leadLines.Add(Line.CreateBound(tempPoint, tempPoint + (selectElems.Count - 1) * VerticalDirectionVector * ((fontHigtht + leadDistance * 2) / 304.8)));
                }
                // Results return through the ref parameters, set even when no element was given
                // and no leader was made.
                tagLocation = pipePoint;
                directionVector.HorizontalVector = HorizontalDirection;
                directionVector.VerticalVector = VerticalDirectionVector;
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw ex;
            }
            return leadLines;
        }
        /// <summary>
        /// 返回1为SPP风管，2为SPIRO风管，其余为0
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetPipeType(Element elem)
        {
            Pipe pipe = elem as Pipe;
            if (pipe != null)
            {
                // The parameter's value string is matched by substring and the SPP names are
                // tested first, so a value holding both SPP and SPIRO text gives 1; non-Pipe
                // elements and pipes without the parameter give 0.
                Parameter pipeType = pipe.get_Parameter("类型");
                if (pipeType != null)
                {
                    string typeValue = pipeType.AsValueString();
                    if (typeValue.Contains("SPP-碰头连接") || typeValue.Contains("SPP-焊接"))
                        return 1;
                    else if (typeValue.Contains("SPIRO"))
                        return 2;
                    else
                        return 0;
                }
            }
            return 0;
        }
        /// <summary>
        /// 获取轻量级模型文字的长度
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetWidthByRevitVersion(Document doc, double width)
        {
            // Both operands of the division are integers, so it truncates: view scale 100 adds
            // 150, scale 40000 adds 0. Versions 2017 and 2018 multiply by 95 instead, and any
            // other version returns the width unchanged.
            if (RevitVersion.Version == "2016" || RevitVersion.Version == "2019" || RevitVersion.Version == "2020")
            {
                width = width + 15000 / doc.ActiveView.Scale;
            }
            else if (RevitVersion.Version == "2018" || RevitVersion.Version == "2017")
            {
                width = width * 95;
            }
            return width;

        }
        /// <summary>
        /// 获取所有T类型元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="document"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> GetElements<T>(Document document)
        where T : Element
        {
            return new FilteredElementCollector(document)
            .OfClass(typeof(T))
            .ToElements()
            .Cast<T>();
        }


        /// <summary>
        /// 获取所有链接
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<LinkedDocument> GetLinkedDocuments(Document document)
        {
            //get all LinkedDocument
            IEnumerable<LinkedDocument> docLinks = Enumerable.Empty<LinkedDocument>();
            // Only links with a loaded document count; the query is lazy, so Any() and each later
            // enumeration query the document again.
            IEnumerable<RevitLinkInstance> linkInstances = from ins in GetElements<RevitLinkInstance>(document)
                                                           where ins.GetLinkDocument() != null
                                                           select ins;

            if (!linkInstances.Any())
            {
                return docLinks;
            }
            IEnumerable<LinkedDocument> linkedDocs = linkInstances.Select(ins => new LinkedDocument(ins));
            docLinks = docLinks.Concat(linkedDocs);

            var linkedLnkDoc = new List<LinkedDocument>();
            // Each direct link is searched recursively, so the result lists all direct links
            // first, then the links found inside each one in turn.
            linkedDocs.ToList().ForEach(
                lnkDoc => linkedLnkDoc.AddRange(GetLinkedDocuments(lnkDoc.Document)));
            return docLinks.Concat(linkedLnkDoc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LinkedDocument GetLinkedDocument(Document document, ElementId elementIdInLinkDocument)
        {
            // Element ids are per document, so when the same id exists in several links the first
            // in GetLinkedDocuments order wins.
            IEnumerable<LinkedDocument> linkedDocs = GetLinkedDocuments(document);
            // First throws when no loaded link contains the element.
            return linkedDocs.First(lnkDoc => lnkDoc.Document.GetElement(elementIdInLinkDocument) != null);
        }
        /// <summary>
        /// 给一个组写入标注信息
        /// </summary>
        /// <param name="group"></param>
        /// <param name="dic"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteMarkInfoToElement(Element group, IDictionary<string, string> dic)
        {
            // Looked up by a fixed GUID and built only if not yet known, with one string-to-string
            // map field and public read and write access.
            Schema schema = Schema.Lookup(new Guid("5228A7EC-D324-4FD2-8AF6-3718E1CB01BA"));
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid("5228A7EC-D324-4FD2-8AF6-3718E1CB01BA"));
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.SetVendorId("Eltazo");
                schemaBuilder.AddMapField("MarkInfo", typeof(string), typeof(string));
                schemaBuilder.SetSchemaName("ELTAZO_MEPCURVE");
                schema = schemaBuilder.Finish();
            }
            Entity entity = new Entity(schema);
            Field field = schema.GetField("MarkInfo");
            // SetEntity replaces any entity of this schema already on the element, so the stored
            // map is overwritten, not merged; modifying the element needs an open transaction.
            entity.Set(field, dic);
            group.SetEntity(entity);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IDictionary<string, string> GetMarkInfoFromElement(Element group)
        {
            // Builds the same schema definition as the writer if missing, so reading works even
            // before anything was written.
            Schema schema = Schema.Lookup(new Guid("5228A7EC-D324-4FD2-8AF6-3718E1CB01BA"));
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid("5228A7EC-D324-4FD2-8AF6-3718E1CB01BA"));
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.SetVendorId("Eltazo");
                schemaBuilder.AddMapField("MarkInfo", typeof(string), typeof(string));
                schemaBuilder.SetSchemaName("ELTAZO_MEPCURVE");
                schema = schemaBuilder.Finish();
            }
            Entity entity = group.GetEntity(schema);
            // An element with no data under this schema yields an invalid entity, and null is
            // returned instead of an empty map.
            if (!entity.IsValid()) return null;
            IDictionary<string, string> dic = entity.Get<IDictionary<string, string>>(schema.GetField("MarkInfo"));
            return dic;
        }
        /// <summary>
        /// 给一个元素写入类型
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="markType"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteMarkInfoToElement(Element ele, MarkType markType)
        {
            IDictionary<string, string> dic = new Dictionary<string, string>();
            // Stores the enum member's name under "MarkType"; since the whole map is replaced, a
            // hostId written earlier is dropped.
            dic.Add("MarkType", markType.ToString());
            WriteMarkInfoToElement(ele, dic);
        }
        /// <summary>
        /// 给一个元素写入类型&id
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="markType"></param>
        /// <param name="strId"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteMarkInfoToElement(Element ele, MarkType markType, string strId)
        {
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("MarkType", markType.ToString());
            // The host id is kept beside the type under "hostId", and GetMarkInfoFromElement
            // returns both in one map.
            dic.Add("hostId", strId);
            WriteMarkInfoToElement(ele, dic);
        }
    }
}
