/*
 * Groups and orders Revit elements, mainly pipes, ducts, cable trays, conduits and walls, relative
 * to the active view of the stored document. Its view-based methods read that view's right
 * direction, up direction or origin at call time, so their results change when the active view
 * changes. ColSort projects each element's start point onto the view's horizontal axis, keeps one
 * side of a centre point and orders what remains before Will2DArrange packs it into two lists.
 * RowSort orders start points by height, and Will3DArrange splits them into a height band and the
 * rest, using the sizes from GetRadiusOrHeight. The wall and face helpers read solid geometry and
 * pick faces by their normal direction to return dimension references or extreme points.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using WELROREN.Revit;
using WELROREN.Utils;
using JalleNia.CloudFamily.RevitAPI2016;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELROREN.HVAC
{
    public partial class ElementSort
    {
        /// <summary>
        /// Document whose active view supplies every direction and origin used below;
        /// GetElemsOfComprhsivPipeline is the only method that works on a document passed in
        /// instead.
        /// </summary>
        private Document doc;

        public ElementSort(Document Doc)
        {
            doc = null;
            doc = Doc;
        }

        /// <summary>
        /// Unit vector pointing from the wall curve's second end point to its first. The wall's
        /// Location must be a LocationCurve.
        /// </summary>
        private XYZ GetWallDiretion(Wall wall)
        {
            return ((wall.Location as LocationCurve).Curve.GetEndPoint(0) - (wall.Location as LocationCurve).Curve.GetEndPoint(1)).Normalize();
        }

        /// <summary>
        /// Gathers the Revit link instances visible in the given document's active view and returns
        /// the first one, or null when there are none. The loop returns on its first pass.
        /// </summary>
        public RevitLinkInstance GetElemsOfComprhsivPipeline(Document document, bool operateElems)
        {
            var eElemsOfPipeline = new List<Element>();
            var cableTraysAndConds = new List<Element>();
            var cableTrayOrConduitIds = new List<Element>();


            #region 获取管线信息

            cableTrayOrConduitIds = new FilteredElementCollector(document, document.ActiveView.Id)
                                    .OfCategory(BuiltInCategory.OST_RvtLinks)
                                       .WhereElementIsNotElementType()
                                       .ToElements().ToList();

            #endregion

            if (cableTrayOrConduitIds.Count > 0)
            {
                var willUngroups = new List<Element>();

                foreach (Element element in cableTrayOrConduitIds)
                {
                    willUngroups.Clear();

                    return element as RevitLinkInstance;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds up to two dimension references from the side faces of walls that run vertically
        /// on screen, meaning they are perpendicular to the view's right direction. Only elements
        /// whose runtime type is exactly Wall are kept; subclasses are dropped by the type
        /// comparison.
        /// </summary>
        public List<Reference> GetLeftAndRightReference(List<Element> eles)
        {
            List<Reference> refs= new List<Reference>();//左步、右步

            List<PlanarFace> pp= new List<PlanarFace>();
            eles=eles.Where(s=>s.GetType()==typeof (Wall)).ToList();
            foreach (var e in eles)
            {
                 // AngleTo yields a value in 0..π, so a value within 0.001 rad of π/2 means the
                 // wall line is perpendicular to the view's right direction.
                 if(Math.Abs( GetWallDiretion(e as Wall).AngleTo (doc.ActiveView.RightDirection)-Math.PI/2)<0.001)
                 {
                     // A wall whose face lookup throws, for example because it has no solid with
                     // volume, is skipped, so it adds no faces at all.
                     try
                     {                   
                        pp.Add(GetFaceByDirction(e, doc.ActiveView.RightDirection));                   
                        pp.Add(GetFaceByDirction(e, -doc.ActiveView.RightDirection));
                     }
                     catch (Exception)
                     {                        
                        continue;
                     }                  
                 }
            }

           // Faces are ordered along the world axis that the view's right direction mostly
           // follows. A view whose right direction has almost no X component is ordered by Y.
           if( Math.Abs(doc.ActiveView.RightDirection.X)>0.01)
           {
               pp = pp.Where(s => (s!=null)).OrderByDescending(s => s.Origin.X).ToList();
           }
           else
           {
               pp = pp.Where(s => (s!=null)).OrderByDescending(s => s.Origin.Y).ToList();
           }

 
            // With two walls the sorted faces run outer, inner, inner, outer. For wall faces at X
            // = 10.5, 10, 0.5 and 0, index 1 gives 10 and index Count-2 gives 0.5, so the two
            // inner faces are chosen. A count of 3 matches neither branch and yields an empty
            // list.
            if(pp.Count >= 4)
            {
                refs.Add(GetReferenceOfFace(pp.ElementAt(1), doc.ActiveView.UpDirection));
                refs.Add(GetReferenceOfFace(pp.ElementAt(pp.Count-2), doc.ActiveView.UpDirection));
            }

            // A single wall gives two faces, and only the one nearer the view origin is used. On
            // equal distances the later face wins because of the <= comparison.
            if (pp.Count == 2)
            {
                PlanarFace pmin = null;
                foreach(var p in pp)
                {
                    if (pmin == null)
                    {
                        pmin = p;
                    }
                    else
                    {
                        if (p.Origin.DistanceTo(doc.ActiveView.Origin) <= pmin.Origin.DistanceTo(doc.ActiveView.Origin))
                        {
                            pmin = p;
                        }
                    }
                }
                if (pmin != null)
                {
                    refs.Add(GetReferenceOfFace(pmin, doc.ActiveView.UpDirection));
                }               
            }

            return refs;
        }

        /// <summary>
        /// Returns the first non-cylindrical face whose normal nearly equals the given direction,
        /// or null if none matches. Faces are read from the element's first Solid with volume above
        /// 0.001. Any other non-cylindrical face is cast to PlanarFace.
        /// </summary>
        private PlanarFace GetFaceByDirction(Element element, XYZ direction)
        {
            Autodesk.Revit.DB.Options options = new Options();
            options.ComputeReferences = true;
            options.IncludeNonVisibleObjects = true;
            // Geometry is read as displayed in the active view when there is one; otherwise it
            // falls back to fine detail.
            if (doc.ActiveView != null)
            {
                options.View = doc.ActiveView;
            }
            else
            {
                options.DetailLevel = ViewDetailLevel.Fine;
            }

            GeometryElement geometryOfWall = element.get_Geometry(options);

            foreach (Face item in (geometryOfWall.Where(s=>s.GetType()==typeof (Solid)&&(s as Solid).Volume>0.001).FirstOrDefault() as Solid).Faces)
            {
                if(item is CylindricalFace)
                {
                    continue;
                }
                else
                {
                    if(((PlanarFace)item).GetFaceFaceNormal ().IsAlmostEqualTo (direction))
                    {
                        return item as PlanarFace;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps the elements on one side of center and orders them along the view's right
        /// direction, so on screen the list always runs left to right. For a right direction of -X,
        /// the left side is X &gt; center.X, and descending X moves rightward on screen. When the
        /// right direction has neither a notable X component nor a non-zero Y, no filtering or
        /// ordering happens.
        /// </summary>
        public List<List<Element>> ColSort(List<Element> eles, bool isLeft,XYZ center)
        {
            var dictFacePoint = GetElementDict(eles);
            if (doc.ActiveView.RightDirection.X > 0.01)
            {
                if (isLeft)
                {
                    dictFacePoint = dictFacePoint.Where(s => s.Value.X < center.X).OrderBy(s => s.Value.X).ToDictionary(s => s.Key, v => v.Value);
                }
                else
                {
                    dictFacePoint = dictFacePoint.Where(s => s.Value.X >= center.X).OrderBy(s => s.Value.X).ToDictionary(s => s.Key, v => v.Value);
                }
            }
            else if (doc.ActiveView.RightDirection.X < -0.01)
            {
                if (isLeft)
                {
                    dictFacePoint = dictFacePoint.Where(s => s.Value.X > center.X).OrderByDescending(s => s.Value.X).ToDictionary(s => s.Key, v => v.Value);
                }
                else
                {
                    dictFacePoint = dictFacePoint.Where(s => s.Value.X <= center.X).OrderByDescending(s => s.Value.X).ToDictionary(s => s.Key, v => v.Value);
                }
            }
            else if (doc.ActiveView.RightDirection.Y < 0.00)
            {
                if (isLeft)
                {
                    dictFacePoint = dictFacePoint.Where(s => s.Value.Y > center.Y).OrderByDescending(s => s.Value.Y).ToDictionary(s => s.Key, v => v.Value);
                }
                else
                {
                    dictFacePoint = dictFacePoint.Where(s => s.Value.Y <= center.Y).OrderByDescending(s => s.Value.Y).ToDictionary(s => s.Key, v => v.Value);
                }
            }
            else if (doc.ActiveView.RightDirection.Y > 0.00)
            {
                if (isLeft)
                {
                    dictFacePoint = dictFacePoint.Where(s => s.Value.Y < center.Y).OrderBy(s => s.Value.Y).ToDictionary(s => s.Key, v => v.Value);
                }
                else
                {
                    dictFacePoint = dictFacePoint.Where(s => s.Value.Y >= center.Y).OrderBy(s => s.Value.Y).ToDictionary(s => s.Key, v => v.Value);
                }
            }
            // The order set here relies on the dictionary from ToDictionary enumerating pairs in
            // the order they were inserted.
            return Will2DArrange( dictFacePoint ,isLeft,center);
        }

        /// <summary>
        /// Orders elements from highest to lowest start point, then splits them into a top height
        /// band and the rest.
        /// </summary>
        public List<List<Element>> RowSort(List<Element> eles)
        {
            var dictFacePoint = GetEndPointDict(eles);
            dictFacePoint = dictFacePoint.OrderByDescending(x => x.Value.Z).ToDictionary(s => s.Key, v => v.Value);

            return Will3DArrange(dictFacePoint);
        }

        /// <summary>
        /// 将面的数据转成 二维排列集 传入的参数是经过处理后排序的集合
        /// </summary>
        /// <param name="dicts"></param>
        /// <param name="isleft"></param>
        /// <returns></returns>
        private List<List<Element>> Will2DArrange(Dictionary<Element, XYZ> dicts,bool isleft,XYZ center)
        {
            List<List<Element>> elesList = new List<List<Element>>();

            if (dicts != null && dicts.Count > 0)
            {
                List<Element> eles = new List<Element>();
                List<Element> restEles = new List<Element>();
                double maxY = 0, minY = 0;
                KeyValuePair<Element, XYZ> FirstKvp;
                if (isleft)
                {
                    FirstKvp = dicts.FirstOrDefault();
                }
                else
                {
                    FirstKvp = dicts.Last();
                }
                if (Math.Abs(doc.ActiveView.RightDirection.X)>0.01)
                {
                    maxY = FirstKvp.Value.X + Math.Abs(GetSizeAlongX(FirstKvp.Key, doc.ActiveView.RightDirection));
                    minY = FirstKvp.Value.X - Math.Abs(GetSizeAlongX(FirstKvp.Key, doc.ActiveView.RightDirection));
                    foreach (var item in dicts)
                    {
                        eles.Add(item.Key);
                    }
                }
                else if (Math.Abs(doc.ActiveView.RightDirection.Y) > 0.00)
                {
                    maxY = FirstKvp.Value.Y + Math.Abs(GetSizeAlongY(FirstKvp.Key, doc.ActiveView.RightDirection));
                    minY = FirstKvp.Value.Y - Math.Abs(GetSizeAlongY(FirstKvp.Key, doc.ActiveView.RightDirection));
                    foreach (var item in dicts)
                    {
                        eles.Add(item.Key);
                    }
                }
                elesList.Add(eles);
                elesList.Add(restEles);
            }


            return elesList;
        }

        /// <summary>
        /// 将始末点的集合转成 统一高度的三维排列集
        /// </summary>
        /// <param name="dicts">始末点的集合</param>
        /// <returns></returns>
        private List<List<Element>> Will3DArrange(Dictionary<Element, XYZ> dicts)
        {
            List<List<Element>> elesList = new List<List<Element>>();

            if (dicts != null && dicts.Count > 0)
            {
                List<Element> eles = new List<Element>();
                List<Element> restEles = new List<Element>();
                double maxZ = 0,minZ=0;
                maxZ= dicts.FirstOrDefault().Value.Z + Math.Abs(GetRadiusOrHeight(dicts.FirstOrDefault().Key, false));
                minZ = dicts.FirstOrDefault().Value.Z - Math.Abs(GetRadiusOrHeight(dicts.FirstOrDefault().Key, false));
                foreach (var item in dicts)
                {
                    if (item.Value.Z <= maxZ && item.Value.Z >= minZ)
                    {
                        eles.Add(item.Key);
                    }
                    else
                    {
                        // Ducts and cable trays outside the band are still kept with the main
                        // group; only other element types go to the second list.
                        if (item.Key is Duct || item.Key is CableTray)
                        {
                            eles.Add(item.Key);
                        }
                        else
                        {
                            restEles.Add(item.Key);
                        }                       
                    }
                }
                elesList.Add(eles);
                elesList.Add(restEles);
            }


            return elesList;
        }

        /// <summary>
        /// Maps each element to its start point projected onto the unbound line through the view
        /// origin along the right direction. Each element needs a LocationCurve, and a repeated
        /// element makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<Element, XYZ> GetElementDict(List<Element> eles)
        {
            Dictionary<Element, XYZ> dicts = new Dictionary<Element, XYZ>();

            var line = Line.CreateUnbound(doc.ActiveView.Origin, doc.ActiveView.RightDirection);
            foreach (var item in eles)
            {
                dicts.Add(item, line.Project((item.Location as LocationCurve).Curve.GetEndPoint(0)).XYZPoint);
            }

            return dicts;
        }

        /// <summary>
        /// Maps each element to its unprojected start point; the same LocationCurve and
        /// no-duplicate rules apply as in GetElementDict.
        /// </summary>
        private Dictionary<Element, XYZ> GetEndPointDict(List<Element> eles)
        {
            Dictionary<Element, XYZ> dicts = new Dictionary<Element, XYZ>();
            foreach (var item in eles)
            {
                dicts.Add(item, (item.Location as LocationCurve).Curve.GetEndPoint(0));
            }

            return dicts;
        }

        /// <summary>
        /// Scales the direction by the element's row half-size and takes one component. For
        /// direction (0.6, 0.8, 0) and size 2, this gives 1.6 along Y and 1.2 along X.
        /// </summary>
        private double GetSizeAlongY(Element element, XYZ direction)
        {
            return (direction * GetRadiusOrHeight(element, true)).Y;
        }

        private double GetSizeAlongX(Element element, XYZ direction)
        {
            return (direction * GetRadiusOrHeight(element, true)).X;
        }

        /// <summary>
        /// Returns half the element's cross-section in Revit internal units. isRow selects height
        /// and its false value selects width, for cable trays and rectangular ducts. For pipes and
        /// ducts the RBS_OFFSET_PARAM value is added when present, so a pipe of diameter 0.5 with
        /// offset 3 gives 3.25. Cable trays and conduits ignore the offset. Unlisted element types
        /// return 0.
        /// </summary>
        public double GetRadiusOrHeight(Element item,bool isRow=true)
        {
            double radiusOrHeight = 0;
            double value = 0;

            var ptOffset = item.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM);
            if (ptOffset != null)
            {
                value = ptOffset.AsDouble();
            }

            if (item is Pipe)
            {
                radiusOrHeight = item.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble() / 2 + value;
            }
            else if (item is CableTray)
            {
                if (isRow==false)
                {
                    radiusOrHeight = item.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble() / 2;
                }
                else
                {
                    radiusOrHeight = item.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM ).AsDouble() / 2;               
                }
            }
            else if (item is Duct)
            {
                Parameter p1 = null;
                if (isRow)
                {                  
                    p1 = item.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM); 
                }
                else
                {
                    p1 = item.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);                 
                }
                // A round duct has no height or width parameter to read, so its diameter is used
                // instead.
                var p2 = item.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                if (p1 != null)
                {
                    radiusOrHeight = p1.AsDouble() / 2 + value;
                }
                else if (p2 != null)
                {
                    radiusOrHeight = p2.AsDouble() / 2 + value;
                }
            }
            else if (item is Conduit)
            {
                radiusOrHeight = item.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).AsDouble() / 2;
            }

            return radiusOrHeight;
        }


        /// <summary>
        /// Returns the face point of the element that lies furthest along the given direction, or
        /// null when no element yields one. Levels are excluded.
        /// </summary>
        public XYZ GetDirectionInstance(List<Element> eles,XYZ direction, bool isUp=true)
        {           
            // For an upward direction, walls not parallel or antiparallel to the view's right
            // direction are removed. The removal happens on the caller's list itself, and the loop
            // runs over a copy so that the list can change during iteration.
            if (direction.IsAlmostEqualTo(new XYZ(0, 0, 1)))
            { 
                var wall = new List<Element>();
                wall.AddRange(eles);
                foreach (var item in wall)
                {
                    if (item is Wall)
                    {
                        if (!(item as Wall).Orientation.Normalize().IsAlmostEqualTo(doc.ActiveView.RightDirection.Normalize(),0.0001)
                            && !(item as Wall).Orientation.Normalize().IsAlmostEqualTo(doc.ActiveView.RightDirection.Normalize()*-1, 0.0001))
                        {
                            eles.Remove(item);
                        }                       
                    }
                }
            }

            var elesNoLevel = eles.Where(s => !(s is Level)).ToList();

            var dictFacePoint = GetFaceDict(elesNoLevel, direction, isUp);

            // Each branch sorts so the extreme point along the direction comes first. Directions
            // matching none of the branches, such as straight down, keep the order of GetFaceDict.
            if (direction.IsAlmostEqualTo(new XYZ(0, 0, 1)))
            {
                dictFacePoint = dictFacePoint.OrderByDescending(s => s.Value.Z).ToDictionary(s => s.Key, v => v.Value);
            }
            else if (direction.X > 0.01)
            {
                dictFacePoint = dictFacePoint.OrderByDescending(s => s.Value.X).ToDictionary(s => s.Key, v => v.Value);
            }
            else if (direction.X < -0.01)
            {
                dictFacePoint = dictFacePoint.OrderBy(s => s.Value.X).ToDictionary(s => s.Key, v => v.Value);
            }
            else if (direction.Y > 0.00)
            {
                dictFacePoint = dictFacePoint.OrderByDescending(s => s.Value.Y).ToDictionary(s => s.Key, v => v.Value);
            }
            else if (direction.Y < 0.00)
            {
                dictFacePoint = dictFacePoint.OrderBy(s => s.Value.Y).ToDictionary(s => s.Key, v => v.Value);
            }

            // On an empty dictionary FirstOrDefault gives a default pair, whose Value is null.
            var maxPoint = dictFacePoint.FirstOrDefault();

            return maxPoint.Value;
        }

        /// <summary>
        /// Projects a point onto the unbound line through the view origin along the direction; for
        /// a linked element, the result goes through GetPointInLinkDocument. A level uses the point
        /// (0, 0, elevation): with view origin (5, 3, 0), direction +Z and elevation 12, the result
        /// is (5, 3, 12). Other elements use the origin of their first non-cylindrical face whose
        /// normal matches the direction, and null is returned when none matches.
        /// </summary>
        public XYZ GetFacePoint(Element element, XYZ direction)
        {
            if (element is Level)
            {
                if (element.Document.IsLinked)
                {
                    LinkedDocument linkedDocument = LogicHelp.GetLinkedDocument(doc, element.Id);
                    return linkedDocument.GetPointInLinkDocument(Line.CreateUnbound(doc.ActiveView.Origin, direction).Project(new XYZ(0, 0, (element as Level).Elevation)).XYZPoint);
                }
                return (Line.CreateUnbound(doc.ActiveView.Origin, direction).Project(new XYZ(0, 0, (element as Level).Elevation)).XYZPoint);
            }

            GeometryElement ge = element.get_Geometry(CreateGeometryOption());
            foreach (var item in ge)
            {
                var solid = item as Solid;
                if (solid == null)
                {
                    continue;
                }
                foreach (Face f in solid.Faces)
                {
                    if (f is CylindricalFace)
                    {
                        continue;
                    }
                    else
                    {
                        if (((PlanarFace)f).GetFaceFaceNormal().IsAlmostEqualTo(direction))
                        {
                            if (element.Document.IsLinked)
                            {
                                LinkedDocument linkedDocument = LogicHelp.GetLinkedDocument(doc, element.Id);
                                return linkedDocument.GetPointInLinkDocument(Line.CreateUnbound(doc.ActiveView.Origin, direction).Project((f as PlanarFace).Origin).XYZPoint);
                            }
                            return (Line.CreateUnbound(doc.ActiveView.Origin, direction).Project((f as PlanarFace).Origin).XYZPoint);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Geometry options with references and fine detail but no view, so geometry is read
        /// independently of the active view's display settings. A UIDocument is built only to reach
        /// the application's creation object.
        /// </summary>
        private Options CreateGeometryOption()
        {
            UIDocument uidoc = new UIDocument(doc);
            UIApplication uiapp = uidoc.Application;

            Options geomOption = uiapp.Application.Create.NewGeometryOptions();
            geomOption.ComputeReferences = true;     
            geomOption.DetailLevel = ViewDetailLevel.Fine;

            return geomOption;
        }
    }
}
