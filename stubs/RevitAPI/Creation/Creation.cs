// Stands in for Revit's creation factories (Autodesk.Revit.Creation): Document (NewFamilyInstance, fittings,
// detail curves, dimensions, groups...) and Application (geometry helpers).
// Simplified: a fitting's connectors sit on the connectors it joins (the joined curves are not trimmed);
// a fitting's symbol is the routing preference of the first joined curve's type when one is set.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.Creation
{
    public class ItemFactoryBase
    {
        internal readonly DB.Document doc;
        internal ItemFactoryBase(DB.Document doc) { this.doc = doc; }

        public DetailCurve NewDetailCurve(View view, Curve curve)
        {
            if (curve == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException("geometryCurve");
            DetailCurve d = curve is Line ? new DetailLine(doc) : curve is Arc ? (DetailCurve)new DetailArc(doc) : new DetailCurve(doc);
            ((LocationCurve)d.Location).curve = curve;
            d.OwnerViewId = view.Id;
            return doc.AddElement(d);
        }
        public Dimension NewDimension(View view, Line line, ReferenceArray references) => NewDimension(view, line, references, null);
        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType type)
        {
            var d = new Dimension(doc) { line = line, refs = references, OwnerViewId = view.Id };
            d.typeId = type?.Id ?? doc.GetDefaultElementTypeId(ElementTypeGroup.DimensionType);
            foreach (Reference r in references)
                if (r.GlobalPoint == null)
                {
                    var e = doc.GetElement(r);
                    r.GlobalPoint = (r.GeometryObject as PlanarFace)?.Origin ?? (e?.Location as LocationPoint)?.Point ?? (e?.Location as LocationCurve)?.Curve.Evaluate(0.5, true) ?? (e as Grid)?.Curve.Evaluate(0.5, true) ?? line.Origin;
                }
            return doc.AddElement(d);
        }
        internal ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View view)
        {
            var r = new ReferencePlane(doc) { BubbleEnd = bubbleEnd, FreeEnd = freeEnd, Normal = (freeEnd - bubbleEnd).CrossProduct(cutVec).Normalize() };
            return doc.AddElement(r);
        }
        public ReferencePlane NewReferencePlane2(XYZ bubbleEnd, XYZ freeEnd, XYZ thirdPnt, View view) => NewReferencePlane(bubbleEnd, freeEnd, thirdPnt - bubbleEnd, view);
        public Group NewGroup(ICollection<ElementId> ids)
        {
            var g = new Group(doc);
            g.members.AddRange(ids);
            var pts = ids.Select(doc.GetElement).Where(e => e != null).SelectMany(e => e.GeometryPoints()).ToList();
            ((LocationPoint)g.Location).point = pts.Count == 0 ? XYZ.Zero : pts.Aggregate(XYZ.Zero, (a, b) => a + b) / pts.Count;
            doc.AddElement(g);
            foreach (var id in ids) { var e = doc.GetElement(id); if (e != null) e.GroupId = g.Id; }
            return g;
        }
        /// <summary>
        /// The rectangular flag is ignored here and only the host and profile are stored, whereas
        /// Revit uses that flag to choose between a rectangular opening and one that follows the
        /// profile.
        /// </summary>
        public Opening NewOpening(Element host, CurveArray profile, bool rectangular) => doc.AddElement(new Opening(doc) { hostId = host.Id, profile = profile });
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View view)
        {
            var fi = FamilyInstance.Place(doc, symbol, location, null, null, StructuralType.NonStructural);
            fi.OwnerViewId = view.Id;
            return fi;
        }
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, View view)
        {
            var fi = NewFamilyInstance(line.GetEndPoint(0), symbol, view);
            fi.location = new LocationCurve { owner = fi, curve = line };
            return fi;
        }
    }

    public class Document : ItemFactoryBase
    {
        internal Document(DB.Document doc) : base(doc) { }

        static void Check(FamilySymbol s) { if (s == null) throw new Exceptions.ArgumentNullException("symbol"); if (!s.IsActive) throw new Exceptions.ArgumentException("The symbol is not active."); }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) { Check(symbol); return FamilyInstance.Place(doc, symbol, location, null, null, structuralType); }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) { Check(symbol); if (level == null) throw new Exceptions.ArgumentNullException("level"); return FamilyInstance.Place(doc, symbol, location, level, null, structuralType); }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) { Check(symbol); return FamilyInstance.Place(doc, symbol, location, null, host, structuralType); }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType) { Check(symbol); return FamilyInstance.Place(doc, symbol, location, level, host, structuralType); }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType)
        {
            var fi = NewFamilyInstance(location, symbol, host, structuralType);
            ((LocationPoint)fi.Location).rotation = Math.Atan2(referenceDirection.Y, referenceDirection.X);
            return fi;
        }
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            Check(symbol);
            var fi = FamilyInstance.Place(doc, symbol, curve.GetEndPoint(0), level, null, structuralType);
            fi.location = new LocationCurve { owner = fi, curve = curve };
            return fi;
        }
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            NewFamilyInstance(location, symbol, referenceDirection, doc.GetElement(reference), StructuralType.NonStructural);
        /// <summary>
        /// The face is ignored and the instance gets no host, whereas Revit places a face-based
        /// instance on the given face.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            NewFamilyInstance(location, symbol, referenceDirection, null, StructuralType.NonStructural);
        public ICollection<ElementId> NewFamilyInstances2(List<FamilyInstanceCreationData> data) => data.Select(d => NewFamilyInstance(d.Location, d.Symbol, d.Level, d.StructuralType).Id).ToList();

        FamilySymbol FittingSymbol(Connector c, RoutingPreferenceRuleGroupType group, BuiltInParameter typeParam)
        {
            var type = doc.GetElement(c.Owner.GetTypeId()) as MEPCurveType;
            ElementId id = type?.get_Parameter(typeParam)?.AsElementId() ?? ElementId.InvalidElementId;
            if (id == ElementId.InvalidElementId && type != null && type.RoutingPreferenceManager.GetNumberOfRules(group) > 0)
                id = type.RoutingPreferenceManager.GetRule(group, 0).MEPPartId;
            var s = doc.GetElement(id) as FamilySymbol;
            if (s == null && !(c.Owner is FamilyInstance))
                throw new Exceptions.InvalidOperationException("failed to insert " + group.ToString().ToLower() + ": no fitting is defined for the type.");
            if (s == null)
                s = doc.elements.Values.OfType<FamilySymbol>().FirstOrDefault(f => f.partType == PartTypeOf(group)) ?? throw new Exceptions.InvalidOperationException("failed to insert fitting.");
            return s;
        }
        static PartType PartTypeOf(RoutingPreferenceRuleGroupType g) =>
            g == RoutingPreferenceRuleGroupType.Elbows ? PartType.Elbow : g == RoutingPreferenceRuleGroupType.Junctions ? PartType.Tee : g == RoutingPreferenceRuleGroupType.Crosses ? PartType.Cross : g == RoutingPreferenceRuleGroupType.Transitions ? PartType.Transition : PartType.Undefined;

        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2)
        {
            if (connector1.IsConnected || connector2.IsConnected) throw new Exceptions.InvalidOperationException("The connector is already connected.");
            double ang = connector1.Dir.AngleTo(connector2.Dir.Negate());
            if (ang < 1e-6 || Math.Abs(ang - Math.PI) < 1e-6) throw new Exceptions.InvalidOperationException("failed to insert elbow: the connectors are parallel.");
            return FamilyInstance.Fitting(doc, FittingSymbol(connector1, RoutingPreferenceRuleGroupType.Elbows, BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM), PartType.Elbow, connector1, connector2);
        }
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) =>
            FamilyInstance.Fitting(doc, FittingSymbol(connector1, RoutingPreferenceRuleGroupType.Junctions, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM), PartType.Tee, connector1, connector2, connector3);
        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4) =>
            FamilyInstance.Fitting(doc, FittingSymbol(connector1, RoutingPreferenceRuleGroupType.Crosses, BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM), PartType.Cross, connector1, connector2, connector3, connector4);
        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2)
        {
            if (connector1.Dir.AngleTo(connector2.Dir.Negate()) > 1e-3) throw new Exceptions.InvalidOperationException("failed to insert transition: the connectors are not aligned.");
            return FamilyInstance.Fitting(doc, FittingSymbol(connector1, RoutingPreferenceRuleGroupType.Transitions, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM), PartType.Transition, connector1, connector2);
        }
        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve)
        {
            var line = (Line)curve.LineCurve;
            var at = line.Project(connector.Origin).XYZPoint;
            var sym = FittingSymbol(connector, RoutingPreferenceRuleGroupType.Junctions, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TAKEOFF_PARAM);
            var fi = FamilyInstance.Fitting(doc, sym, PartType.TapPerpendicular, connector);
            var c2 = new Connector(fi, 2, connector.Domain, curve.ProfileShape) { radius = connector.Radius, width = connector.Width, height = connector.Height, localOrigin = at - fi.GetTransform().Origin, localDir = (connector.Origin - at).Normalize().Negate(), ConnectorType = ConnectorType.Curve };
            fi.MEPModel.ConnectorManager.list.Add(c2);
            // the main curve gets a curve connector where the takeoff sits
            var onMain = new Connector(curve, curve.ConnectorManager.list.Max(c => c.Id) + 1, connector.Domain, curve.ProfileShape) { localOrigin = at, localDir = (connector.Origin - at).Normalize(), ConnectorType = ConnectorType.Curve };
            curve.ConnectorManager.list.Add(onMain);
            curve.Changed("connection", () => curve.ConnectorManager.list.Remove(onMain));
            c2.ConnectTo(onMain);
            return fi;
        }
        public FlexDuct NewFlexDuct(IList<XYZ> points, DB.Mechanical.FlexDuctType ductType)
        {
            var d = DB.Mechanical.FlexDuct.Create(doc, ElementId.InvalidElementId, ductType.Id, ElementId.InvalidElementId, points);
            return d;
        }
        public FlexDuct NewFlexDuct(Connector connector1, Connector connector2, DB.Mechanical.FlexDuctType ductType) =>
            Join(NewFlexDuct(new List<XYZ> { connector1.Origin, connector2.Origin }, ductType), connector1, connector2);
        public FlexPipe NewFlexPipe(IList<XYZ> points, DB.Plumbing.FlexPipeType pipeType)
        {
            var p = new DB.Plumbing.FlexPipe(doc) { Points = points.ToList() };
            return MEPCurve.Setup(p, pipeType.Id, ElementId.InvalidElementId, points.First(), points.Last());
        }
        public FlexPipe NewFlexPipe(Connector connector1, Connector connector2, DB.Plumbing.FlexPipeType pipeType) =>
            Join(NewFlexPipe(new List<XYZ> { connector1.Origin, connector2.Origin }, pipeType), connector1, connector2);
        // a flex curve drawn between two connectors is joined to both
        static T Join<T>(T curve, Connector connector1, Connector connector2) where T : MEPCurve
        {
            curve.ConnectorManager.Lookup(0).ConnectTo(connector1);
            curve.ConnectorManager.Lookup(1).ConnectTo(connector2);
            return curve;
        }
        public Options NewGeometryOptions() => new Options();
    }

    public class FamilyInstanceCreationData
    {
        public FamilyInstanceCreationData(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) { Location = location; Symbol = symbol; Level = level; StructuralType = structuralType; }
        internal XYZ Location; internal FamilySymbol Symbol; internal Level Level; internal StructuralType StructuralType;
    }

    public class Application
    {
        public Options NewGeometryOptions() => new Options();
    }
}

namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
        internal Opening(Document doc) : base(doc) { }
        internal ElementId hostId = ElementId.InvalidElementId;
        internal CurveArray profile;
        public Element Host => Document.GetElement(hostId);
        internal override bool DeletedWith(Element owner) => base.DeletedWith(owner) || owner.Id == hostId;
    }
}
