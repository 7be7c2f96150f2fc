// Stands in for Revit's project files: the stand-in reads and writes its own small plain-text model file.
//
// Format: one element per line, "kind key=value key=value ...". Blank lines and lines starting with '#'
// are skipped. Lengths are millimetres, angles degrees, points "x,y,z" (millimetres), values with spaces
// in double quotes. Any element line may carry id=N to fix its ElementId (for --pick and connect lines);
// other elements get ids from 200000 up. Types, levels, views and systems are referred to by name.
// A new document (and every loaded one) starts with default types: wall type "Generic - 200mm", pipe type
// "Default", duct types "Default" (rectangular) and "Round", cable tray type "Default", conduit type
// "Default", piping systems "Domestic Cold Water"/"Domestic Hot Water"/"Sanitary", duct systems
// "Supply Air"/"Return Air"/"Exhaust Air", text note type "3.5mm", dimension type "Linear", pipe/duct/
// cable tray fittings (elbow, tee, cross, transition, takeoff) set on the curve types. If the file has
// no level, "Level 1" at 0 with plan view "Level 1" is added. The first plan view is the active view.
// Every plan view comes with a sketch plane at its level's elevation (added after the file's elements).
//
//   level       name= elevation=
//   viewplan    name= level=                      view3d name=
//   viewsection name= origin= right=dx,dy,dz up=dx,dy,dz [scale=]   (looks along -(right x up), as Revit's views)
//   walltype    name= width=                      wall start= end= level= type= height=
//   pipetype / ducttype / cabletraytype / conduittype  name= [shape=round|rect (ducts)]
//               [family= (ducts: the type's family name, e.g. 圆形风管; by default "Round Duct" or "Rectangular Duct")]
//   pipingsystem / ductsystem  name= class=<MEPSystemClassification> [abbr=]
//   family      name= category=<OST_...> [part=<PartType>] [params=a,b,...]  (instance length parameters, 0 at first)
//   symbol      name= family= [category=]         (category defaults to the family's)
//   pipe        start= end= diameter= [outer=] [type=] [system=] [level=]   (outer: the outside diameter at that size;
//                                                  none given, the outside diameter is the nominal one)
//   duct        start= end= (width= height= | diameter=) [type=] [system=] [level=]   (a rectangular duct has width
//                                                  and height parameters, a round one diameter, as in Revit)
//   cabletray   start= end= width= height= [type=] [level=]
//   conduit     start= end= diameter= [type=] [level=]
//   instance    symbol="Family:Type" at= [level=] [rotation=]
//               or symbol= start= end= [level=]   (on a line, e.g. a beam: its line is the top of the beam, and a
//                                                  framing type's section is its "WxH" name, e.g. 300x600, else
//                                                  its b and h parameters, given by param lines on the symbol)
//   connector   owner=<id> at= dir=dx,dy,dz (diameter= | width= height=)   (adds a connector to an instance)
//   connect     a=<id>:<connector index> b=<id>:<connector index>
//   grid        name= start= end=
//   floor       min= max= [level=]                (a box: its sketch at max's height, as thick as max - min)
//   room        name= [number=] at= [level=] boundary=x,y;x,y;...  (closed polygon at the level's elevation)
//   textnotetype name= [size=]                    textnote view= at= text= [type=]
//   detailcurve view= start= end=                 modelcurve start= end=
//   param       element=<id> name= value=         (sets, or adds, a parameter by name, e.g. "Comments";
//                                                  number values of Double parameters are millimetres)
// Document.SaveAs / ModelFile.Save write this format back (a takeoff's tie to its main curve is not kept, nor an
// instance's turn about a non-vertical axis: rotation= is its turn about Z).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Builds Documents from a line-based text model and writes them back in the same format.
    /// NewEmpty and Load both set doc.loading, add the default types, then create elements, and
    /// finally reset HostChanges. Load reports any failing line as a CorruptModelException carrying
    /// the path and line number. Save handles a family document with SaveFamilyFile. Otherwise it
    /// writes levels, views, families and types ahead of the elements that name them, and skips any
    /// type or family whose class and name match a fresh NewEmpty's. After the elements it writes
    /// their parameters, then connections, each from the side with the lower owner id and connector
    /// id.
    /// </summary>
    public static class ModelFile
    {
        const double Mm = 304.8;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static Document NewEmpty(Application app, string title)
        {
            var doc = new Document(app, title);
            doc.loading = true;
            AddDefaults(doc);
            var lvl = doc.AddElement(new Level(doc) { name = "Level 1" });
            var plan = doc.AddElement(new ViewPlan(doc) { name = "Level 1", levelId = lvl.Id, typeId = doc.elements.Values.OfType<ViewFamilyType>().First().Id });
            doc.AddElement(new View3D(doc) { name = "{3D}" });
            plan.SketchPlane = SketchPlane.Create(doc, lvl.Id);
            doc.ActiveView = plan;
            doc.loading = false;
            doc.HostChanges.Reset();
            return doc;
        }

        static T Named<T>(Document doc, string name) where T : Element => doc.elements.Values.OfType<T>().FirstOrDefault(e => e.Name == name);

        static void AddDefaults(Document doc)
        {
            doc.AddElement(new ProjectInformation(doc) { name = "Project Information" });
            doc.AddElement(new LevelType(doc) { name = "Level Head" });
            doc.AddElement(new ViewFamilyType(doc) { name = "Floor Plan", ViewFamily = ViewFamily.FloorPlan });
            doc.AddElement(new ViewFamilyType(doc) { name = "3D View", ViewFamily = ViewFamily.ThreeDimensional });
            doc.AddElement(new WallType(doc) { name = "Generic - 200mm" });
            doc.AddElement(new TextNoteType(doc) { name = "3.5mm" }).get_Parameter(BuiltInParameter.TEXT_SIZE).value = 3.5 / Mm;
            doc.AddElement(new DimensionType(doc) { name = "Linear" });
            doc.AddElement(new FillPatternElement(doc) { name = "Solid fill" });
            doc.AddElement(new FilledRegionType(doc) { name = "Solid Black" });
            var lines = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            foreach (var n in new[] { "Lines", "Thin Lines", "Medium Lines", "Wide Lines" })
                doc.AddElement(new GraphicsStyle(doc) { name = n, GraphicsStyleCategory = lines });
            foreach (var s in new[] { ("Domestic Cold Water", MEPSystemClassification.DomesticColdWater, "DCW"), ("Domestic Hot Water", MEPSystemClassification.DomesticHotWater, "DHW"), ("Sanitary", MEPSystemClassification.Sanitary, "SAN") })
                doc.AddElement(new PipingSystemType(doc) { name = s.Item1, SystemClassification = s.Item2, abbreviation = s.Item3 });
            foreach (var s in new[] { ("Supply Air", MEPSystemClassification.SupplyAir, "SA"), ("Return Air", MEPSystemClassification.ReturnAir, "RA"), ("Exhaust Air", MEPSystemClassification.ExhaustAir, "EA") })
                doc.AddElement(new MechanicalSystemType(doc) { name = s.Item1, SystemClassification = s.Item2, abbreviation = s.Item3 });
            var pipe = doc.AddElement(new PipeType(doc) { name = "Default" });
            var duct = doc.AddElement(new DuctType(doc) { name = "Default" });
            var round = doc.AddElement(new DuctType(doc) { name = "Round", familyName = "Round Duct" }); round.Shape = ConnectorProfileType.Round;
            var tray = doc.AddElement(new CableTrayType(doc) { name = "Default" });
            var conduit = doc.AddElement(new ConduitType(doc) { name = "Default" });
            Fittings(doc, pipe, BuiltInCategory.OST_PipeFitting, "Pipe");
            Fittings(doc, duct, BuiltInCategory.OST_DuctFitting, "Duct");
            Fittings(doc, round, BuiltInCategory.OST_DuctFitting, "Round Duct");
            Fittings(doc, tray, BuiltInCategory.OST_CableTrayFitting, "Cable Tray");
            Fittings(doc, conduit, BuiltInCategory.OST_ConduitFitting, "Conduit");
        }

        static void Fittings(Document doc, MEPCurveType type, BuiltInCategory cat, string prefix)
        {
            var parts = new[] { (PartType.Elbow, BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM, RoutingPreferenceRuleGroupType.Elbows), (PartType.Tee, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, RoutingPreferenceRuleGroupType.Junctions),
                (PartType.Cross, BuiltInParameter.RBS_CURVETYPE_DEFAULT_CROSS_PARAM, RoutingPreferenceRuleGroupType.Crosses), (PartType.Transition, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, RoutingPreferenceRuleGroupType.Transitions),
                (PartType.TapPerpendicular, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TAKEOFF_PARAM, (RoutingPreferenceRuleGroupType)(-2)) };
            foreach (var p in parts)
            {
                string fname = $"{prefix} {(p.Item1 == PartType.TapPerpendicular ? "Takeoff" : p.Item1.ToString())} - Generic";
                var fam = Named<Family>(doc, fname) ?? doc.AddElement(new Family(doc) { name = fname, familyCategory = doc.Settings.Categories.get_Item(cat) });
                var sym = doc.elements.Values.OfType<FamilySymbol>().FirstOrDefault(s => s.familyId == fam.Id) ?? doc.AddElement(new FamilySymbol(doc) { name = "Standard", familyId = fam.Id, partType = p.Item1 });
                type.get_Parameter(p.Item2).value = sym.Id;
                if ((int)p.Item3 >= 0) type.RoutingPreferenceManager.Group(p.Item3).Add(new RoutingPreferenceRule(sym.Id, ""));
            }
        }

        static Dictionary<string, string> Attrs(string line, out string kind)
        {
            var m = Regex.Match(line, @"^\s*(\S+)");
            kind = m.Groups[1].Value.ToLowerInvariant();
            var d = new Dictionary<string, string>();
            foreach (Match a in Regex.Matches(line.Substring(m.Length), "(\\w+)=(\"([^\"]*)\"|\\S+)"))
                d[a.Groups[1].Value.ToLowerInvariant()] = a.Groups[3].Success ? a.Groups[3].Value : a.Groups[2].Value;
            return d;
        }
        internal static double Num(string s) => double.Parse(s, Inv);
        static XYZ Pt(string s) { var c = s.Split(',').Select(Num).ToArray(); return new XYZ(c[0] / Mm, c[1] / Mm, c.Length > 2 ? c[2] / Mm : 0); }
        static XYZ Vec(string s) { var c = s.Split(',').Select(Num).ToArray(); return new XYZ(c[0], c[1], c.Length > 2 ? c[2] : 0).Normalize(); }

        public static Document Load(Application app, string path)
        {
            var doc = new Document(app, Path.GetFileNameWithoutExtension(path)) { PathName = path };
            doc.loading = true;
            AddDefaults(doc);
            int no = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                no++;
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                try { LoadLine(doc, line); }
                catch (Exception ex)
                {
                    throw new Exceptions.CorruptModelException($"{path}({no}): {ex.Message}");
                }
            }
            if (!doc.elements.Values.OfType<Level>().Any())
            {
                var lvl = doc.AddElement(new Level(doc) { name = "Level 1" });
                doc.AddElement(new ViewPlan(doc) { name = "Level 1", levelId = lvl.Id });
            }
            foreach (var v in doc.elements.Values.OfType<ViewPlan>().ToList()) v.SketchPlane = SketchPlane.Create(doc, v.levelId);
            doc.ActiveView = doc.elements.Values.OfType<ViewPlan>().FirstOrDefault() ?? doc.elements.Values.OfType<View>().FirstOrDefault();
            doc.loading = false;
            doc.HostChanges.Reset();
            return doc;
        }

        static void LoadLine(Document doc, string line)
        {
            var a = Attrs(line, out string kind);
            string Get(string k, string def = null) => a.TryGetValue(k, out var v) ? v : def ?? throw new FormatException($"'{kind}' needs {k}=");
            ElementId LevelOf() => a.TryGetValue("level", out var ln) && ln != "" ? (Named<Level>(doc, a["level"]) ?? throw new FormatException("no level " + a["level"])).Id : doc.elements.Values.OfType<Level>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
            T Type<T>(string def) where T : ElementType => Named<T>(doc, Get("type", def)) ?? throw new FormatException("no type " + Get("type", def));
            T Add<T>(T e) where T : Element
            {
                if (a.TryGetValue("id", out var id)) doc.AddElementWithId(e, int.Parse(id, Inv));
                else doc.AddElement(e);
                if (a.TryGetValue("name", out var n)) e.name = n;
                return e;
            }
            switch (kind)
            {
                case "level": Add(new Level(doc) { elevation = Num(Get("elevation", "0")) / Mm }); break;
                case "viewplan": Add(new ViewPlan(doc) { levelId = LevelOf(), typeId = doc.elements.Values.OfType<ViewFamilyType>().First().Id }); break;
                case "view3d": Add(new View3D(doc)); break;
                case "viewsection":
                    var vs = Add(new ViewSection(doc) { Origin = Pt(Get("origin")), RightDirection = Vec(Get("right")), UpDirection = Vec(Get("up")), scale = int.Parse(Get("scale", "100"), Inv) });
                    vs.ViewDirection = vs.RightDirection.CrossProduct(vs.UpDirection);
                    vs.CropBox.Transform = new Transform(Transform.CreateTranslation(vs.Origin)) { BasisX = vs.RightDirection, BasisY = vs.UpDirection, BasisZ = vs.ViewDirection };
                    break;
                case "walltype": Add(new WallType(doc) { width = Num(Get("width", "200")) / Mm }); break;
                case "wall":
                    var w = new Wall(doc) { levelId = LevelOf(), typeId = Type<WallType>("Generic - 200mm").Id, height = Num(Get("height", "3000")) / Mm };
                    ((LocationCurve)w.location).curve = Line.CreateBound(Pt(Get("start")), Pt(Get("end")));
                    Add(w).name = doc.GetElement(w.typeId).Name;
                    break;
                case "pipetype": AddOrUpdateType(doc, Named<PipeType>(doc, Get("name")) ?? Add(new PipeType(doc)), BuiltInCategory.OST_PipeFitting, "Pipe"); break;
                case "ducttype":
                    var dt = Named<DuctType>(doc, Get("name")) ?? Add(new DuctType(doc));
                    if (Get("shape", "rect").StartsWith("round")) { dt.Shape = ConnectorProfileType.Round; dt.familyName = "Round Duct"; }
                    dt.familyName = Get("family", dt.familyName);
                    AddOrUpdateType(doc, dt, BuiltInCategory.OST_DuctFitting, dt.Shape == ConnectorProfileType.Round ? "Round Duct" : "Duct");
                    break;
                case "cabletraytype": AddOrUpdateType(doc, Named<CableTrayType>(doc, Get("name")) ?? Add(new CableTrayType(doc)), BuiltInCategory.OST_CableTrayFitting, "Cable Tray"); break;
                case "conduittype": AddOrUpdateType(doc, Named<ConduitType>(doc, Get("name")) ?? Add(new ConduitType(doc)), BuiltInCategory.OST_ConduitFitting, "Conduit"); break;
                case "pipingsystem":
                case "ductsystem":
                    MEPSystemType st = kind == "pipingsystem" ? (MEPSystemType)new PipingSystemType(doc) : new MechanicalSystemType(doc);
                    st.SystemClassification = (MEPSystemClassification)Enum.Parse(typeof(MEPSystemClassification), Get("class", "OtherPipe"), true);
                    st.abbreviation = Get("abbr", "");
                    Add(st);
                    break;
                case "family":
                    Add(new Family(doc) { familyCategory = doc.Settings.Categories.get_Item((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), Get("category", "OST_GenericModel"))) }).instanceParams.AddRange(Get("params", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "symbol":
                    var fam = Named<Family>(doc, Get("family")) ?? throw new FormatException("no family " + Get("family"));
                    var sym = new FamilySymbol(doc) { familyId = fam.Id };
                    if (a.TryGetValue("category", out var sc)) sym.category = doc.Settings.Categories.get_Item((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), sc));
                    if (a.TryGetValue("part", out var part)) sym.partType = (PartType)Enum.Parse(typeof(PartType), part, true);
                    Add(sym);
                    break;
                case "pipe":
                case "duct":
                case "cabletray":
                case "conduit":
                    MEPCurve c = kind == "pipe" ? new Pipe(doc) : kind == "duct" ? new Duct(doc) : kind == "cabletray" ? (MEPCurve)new CableTray(doc) : new Conduit(doc);
                    c.typeId = (kind == "pipe" ? Type<PipeType>("Default") : kind == "duct" ? Type<DuctType>("Default") : kind == "cabletray" ? Type<CableTrayType>("Default") : (ElementType)Type<ConduitType>("Default")).Id;
                    c.levelId = LevelOf();
                    ((LocationCurve)c.location).curve = Line.CreateBound(Pt(Get("start")), Pt(Get("end")));
                    if (a.TryGetValue("diameter", out var dia)) c.diameter = Num(dia) / Mm;
                    if (a.TryGetValue("width", out var wd)) c.width = Num(wd) / Mm;
                    if (a.TryGetValue("height", out var ht)) c.height = Num(ht) / Mm;
                    if (a.TryGetValue("system", out var sys)) c.systemTypeId = (Named<MEPSystemType>(doc, sys) ?? throw new FormatException("no system " + sys)).Id;
                    else if (kind == "pipe") c.systemTypeId = Named<PipingSystemType>(doc, "Domestic Cold Water").Id;
                    else if (kind == "duct") c.systemTypeId = Named<MechanicalSystemType>(doc, "Supply Air").Id;
                    Add(c).name = doc.GetElement(c.typeId).Name;
                    if (c is Duct d) { d.TypeChanged(); if (a.ContainsKey("diameter") && !a.ContainsKey("width")) { d.shape = ConnectorProfileType.Round; d.SizeParams(); } }
                    if (c is Pipe pp && a.TryGetValue("outer", out var od)) pp.outerGiven = (pp.diameter, Num(od) / Mm);
                    break;
                case "instance":
                    var parts = Get("symbol").Split(':');
                    var s = doc.elements.Values.OfType<FamilySymbol>().FirstOrDefault(x => x.FamilyName == parts[0] && (parts.Length < 2 || x.Name == parts[1])) ?? throw new FormatException("no symbol " + Get("symbol"));
                    var fi = new FamilyInstance(doc) { typeId = s.Id, levelId = LevelOf() }.WithFamilyParams();
                    if (a.ContainsKey("start"))
                    {
                        fi.location = new LocationCurve { owner = fi, curve = Line.CreateBound(Pt(Get("start")), Pt(Get("end"))) };
                        if (s.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming) fi.StructuralType = Structure.StructuralType.Beam;
                    }
                    else
                    {
                        ((LocationPoint)fi.location).point = Pt(Get("at", "0,0,0"));
                        ((LocationPoint)fi.location).rotation = Num(Get("rotation", "0")) * Math.PI / 180;
                    }
                    if (FamilyInstance.IsMep(s.Category)) fi.mepModel = s.partType != PartType.Undefined ? new MechanicalFitting(fi) { PartType = s.partType } : new MEPModel(fi);
                    Add(fi);
                    break;
                case "connector":
                    var owner = doc.GetElement(new ElementId(int.Parse(Get("owner"), Inv))) as FamilyInstance ?? throw new FormatException("connector owner must be an instance");
                    if (owner.mepModel == null) owner.mepModel = new MEPModel(owner);
                    var cat = (BuiltInCategory)(owner.Category?.Id.IntegerValue ?? 0);
                    var domain = cat == BuiltInCategory.OST_MechanicalEquipment && a.ContainsKey("width") ? Domain.DomainHvac : Connector.DomainOf(cat);
                    var inv = owner.GetTransform().Inverse;
                    var list = owner.mepModel.ConnectorManager.list;
                    list.Add(new Connector(owner, list.Count + 1, domain, a.ContainsKey("width") ? ConnectorProfileType.Rectangular : ConnectorProfileType.Round)
                    {
                        localOrigin = inv.OfPoint(Pt(Get("at"))), localDir = inv.OfVector(Vec(Get("dir"))), radius = Num(Get("diameter", "0")) / Mm / 2, width = Num(Get("width", "0")) / Mm, height = Num(Get("height", "0")) / Mm
                    });
                    break;
                case "connect":
                    Connector End(string v)
                    {
                        var p = v.Split(':');
                        var e = doc.GetElement(new ElementId(int.Parse(p[0], Inv)));
                        var cm = Connector.ManagerOf(e) ?? throw new FormatException("no connectors on " + p[0]);
                        return cm.Lookup(int.Parse(p[1], Inv)) ?? throw new FormatException("no connector " + v);
                    }
                    Connector ca = End(Get("a")), cb = End(Get("b"));
                    ca.refs.Add(cb); cb.refs.Add(ca);
                    break;
                case "room":
                    var room = new Architecture.Room(doc) { levelId = LevelOf(), Number = Get("number", "") };
                    ((LocationPoint)room.location).point = Pt(Get("at"));
                    double z = room.LevelElevation;
                    var corners = Get("boundary").Split(';').Select(xy => { var c = xy.Split(',').Select(Num).ToArray(); return new XYZ(c[0] / Mm, c[1] / Mm, z); }).ToList();
                    room.boundary.Add(corners.Select((c, i) => new BoundarySegment { curve = Line.CreateBound(c, corners[(i + 1) % corners.Count]) }).ToList());
                    Add(room);
                    break;
                case "grid": Add(new Grid(doc) { curve = Line.CreateBound(Pt(Get("start")), Pt(Get("end"))) }); break;
                case "floor":
                    XYZ lo = Pt(Get("min")), hi = Pt(Get("max"));
                    var fl = new Floor(doc) { levelId = LevelOf(), thickness = hi.Z - lo.Z };
                    var fc = new[] { new XYZ(lo.X, lo.Y, hi.Z), new XYZ(hi.X, lo.Y, hi.Z), hi, new XYZ(lo.X, hi.Y, hi.Z) };
                    for (int i = 0; i < 4; i++) fl.profile.Append(Line.CreateBound(fc[i], fc[(i + 1) % 4]));
                    Add(fl);
                    break;
                case "textnotetype": Add(new TextNoteType(doc)).get_Parameter(BuiltInParameter.TEXT_SIZE).value = Num(Get("size", "2.5")) / Mm; break;
                case "textnote":
                    var view = Named<View>(doc, Get("view")) ?? throw new FormatException("no view " + Get("view"));
                    Add(new TextNote(doc) { OwnerViewId = view.Id, coord = Pt(Get("at")), text = Get("text").Replace("\\n", "\n"), typeId = Type<TextNoteType>("3.5mm").Id }).FitWidth();
                    break;
                case "detailcurve":
                    var dv = Named<View>(doc, Get("view")) ?? throw new FormatException("no view " + Get("view"));
                    var dc = new DetailLine(doc) { OwnerViewId = dv.Id };
                    ((LocationCurve)dc.location).curve = Line.CreateBound(Pt(Get("start")), Pt(Get("end")));
                    Add(dc);
                    break;
                case "modelcurve":
                    var mc = new ModelLine(doc);
                    ((LocationCurve)mc.location).curve = Line.CreateBound(Pt(Get("start")), Pt(Get("end")));
                    Add(mc);
                    break;
                case "param":
                    var target = doc.GetElement(new ElementId(int.Parse(Get("element"), Inv))) ?? throw new FormatException("no element " + Get("element"));
                    string value = Get("value");
                    var p0 = target.LookupParameter(Get("name"));
                    if (p0 == null) target.Param(Get("name"), double.TryParse(value, NumberStyles.Float, Inv, out _) ? StorageType.Double : StorageType.String, null);
                    p0 = target.LookupParameter(Get("name"));
                    object v0 = p0.StorageType == StorageType.Double ? Num(value) / Mm : p0.StorageType == StorageType.Integer ? (object)int.Parse(value, Inv) : p0.StorageType == StorageType.ElementId ? new ElementId(int.Parse(value, Inv)) : value;
                    if (p0.setter != null) p0.setter(v0); else p0.value = v0;
                    break;
                default: throw new FormatException("unknown element kind " + kind);
            }
        }

        static void AddOrUpdateType(Document doc, MEPCurveType t, BuiltInCategory cat, string prefix)
        {
            if (t.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM).AsElementId() == ElementId.InvalidElementId) Fittings(doc, t, cat, prefix);
        }

        static string F(double feet) => Math.Round(feet * Mm, 3).ToString(Inv);
        static string P(XYZ p) => $"{F(p.X)},{F(p.Y)},{F(p.Z)}";
        static string V(XYZ v) => $"{v.X.ToString(Inv)},{v.Y.ToString(Inv)},{v.Z.ToString(Inv)}";
        static string Q(string s) => "\"" + (s ?? "").Replace("\"", "'").Replace("\n", "\\n") + "\"";

        // writes the elements the loader understands (levels, views, types and families that are not defaults,
        // walls, MEP curves, instances with their connectors, notes, named parameters, connections)
        public static void Save(Document doc, string path)
        {
            if (doc.IsFamilyDocument) { doc.SaveFamilyFile(path); return; }
            var sb = new StringBuilder("# stand-in model file (see ModelFile.cs)\n");
            var defaults = NewEmpty(null, "defaults").elements.Values.Where(e => e is ElementType || e is Family).Select(e => e.GetType().Name + ":" + e.Name).ToList();
            bool IsDefault(Element e) => defaults.Contains(e.GetType().Name + ":" + e.Name);
            string N(ElementId id) => Q(doc.GetElement(id)?.Name);
            foreach (var e in doc.elements.Values.OrderBy(x => x is Level ? 0 : x is View ? 1 : x is Family ? 2 : x is ElementType ? 3 : 4))   // what a line refers to comes first
            {
                string id = " id=" + e.Id.IntegerValue;
                switch (e)
                {
                    case Level l: sb.AppendLine($"level{id} name={Q(l.Name)} elevation={F(l.Elevation)}"); break;
                    case ViewPlan v: sb.AppendLine($"viewplan{id} name={Q(v.Name)} level={N(v.levelId)}"); break;
                    case View3D v3: sb.AppendLine($"view3d{id} name={Q(v3.Name)}"); break;
                    case ViewSection vs: sb.AppendLine($"viewsection{id} name={Q(vs.Name)} origin={P(vs.Origin)} right={V(vs.RightDirection)} up={V(vs.UpDirection)} scale={vs.Scale}"); break;
                    case Floor fl: var fb = fl.get_BoundingBox(null); sb.AppendLine($"floor{id} min={P(fb.Min)} max={P(fb.Max)} level={N(fl.levelId)}"); break;
                    case ElementType t when IsDefault(t): break;
                    case Family f when IsDefault(f): break;
                    case WallType wt: sb.AppendLine($"walltype{id} name={Q(wt.Name)} width={F(wt.width)}"); break;
                    case PipeType _: sb.AppendLine($"pipetype{id} name={Q(e.Name)}"); break;
                    case DuctType dt: sb.AppendLine($"ducttype{id} name={Q(e.Name)} shape={(dt.Shape == ConnectorProfileType.Round ? "round" : "rect")} family={Q(dt.FamilyName)}"); break;
                    case CableTrayType _: sb.AppendLine($"cabletraytype{id} name={Q(e.Name)}"); break;
                    case ConduitType _: sb.AppendLine($"conduittype{id} name={Q(e.Name)}"); break;
                    case MEPSystemType st: sb.AppendLine($"{(st is PipingSystemType ? "pipingsystem" : "ductsystem")}{id} name={Q(st.Name)} class={st.SystemClassification} abbr={Q(st.abbreviation)}"); break;
                    case TextNoteType tt: sb.AppendLine($"textnotetype{id} name={Q(tt.Name)} size={F(tt.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble())}"); break;
                    case Family f: sb.AppendLine($"family{id} name={Q(f.Name)} category={(BuiltInCategory)(f.familyCategory?.Id.IntegerValue ?? (int)BuiltInCategory.OST_GenericModel)}" + (f.instanceParams.Count > 0 ? " params=" + Q(string.Join(",", f.instanceParams)) : "")); break;
                    case FamilySymbol fs when fs.Family != null: sb.AppendLine($"symbol{id} name={Q(fs.Name)} family={Q(fs.Family.Name)}" + (fs.partType != PartType.Undefined ? " part=" + fs.partType : "")); break;
                    case Wall w: sb.AppendLine($"wall{id} start={P(w.LocationLine().GetEndPoint(0))} end={P(w.LocationLine().GetEndPoint(1))} level={N(w.levelId)} type={N(w.typeId)} height={F(w.height)}"); break;
                    case MEPCurve c when c is Pipe || c is Duct || c is CableTray || c is Conduit:
                        string kind = c is Pipe ? "pipe" : c is Duct ? "duct" : c is CableTray ? "cabletray" : "conduit";
                        string size = c.ProfileShape == ConnectorProfileType.Round ? $"diameter={F(c.diameter)}" : $"width={F(c.width)} height={F(c.height)}";
                        if (c is Pipe pp && pp.OuterDiameter != pp.diameter) size += $" outer={F(pp.OuterDiameter)}";
                        string sys = c.systemTypeId != ElementId.InvalidElementId ? $" system={N(c.systemTypeId)}" : "";
                        sb.AppendLine($"{kind}{id} start={P(c.LineCurve.GetEndPoint(0))} end={P(c.LineCurve.GetEndPoint(1))} {size} type={N(c.typeId)} level={N(c.levelId)}{sys}");
                        break;
                    case FamilyInstance fi when fi.Symbol != null && fi.location is LocationPoint lp:
                        sb.AppendLine($"instance{id} symbol={Q(fi.Symbol.FamilyName + ":" + fi.Symbol.Name)} at={P(lp.point)} rotation={Math.Round(lp.rotation * 180 / Math.PI, 6).ToString(Inv)} level={N(fi.levelId)}");
                        foreach (var c in fi.MEPModel?.ConnectorManager.list ?? new List<Connector>())
                            sb.AppendLine($"connector owner={e.Id} at={P(c.Origin)} dir={V(c.Dir)} " + (c.Shape == ConnectorProfileType.Round ? $"diameter={F(c.radius * 2)}" : $"width={F(c.width)} height={F(c.height)}"));
                        break;
                    case FamilyInstance fi when fi.Symbol != null && fi.location is LocationCurve lc && lc.curve is Line:
                        sb.AppendLine($"instance{id} symbol={Q(fi.Symbol.FamilyName + ":" + fi.Symbol.Name)} start={P(lc.curve.GetEndPoint(0))} end={P(lc.curve.GetEndPoint(1))} level={N(fi.levelId)}");
                        break;
                    case Grid g: sb.AppendLine($"grid{id} name={Q(g.Name)} start={P(g.Curve.GetEndPoint(0))} end={P(g.Curve.GetEndPoint(1))}"); break;
                    case TextNote t: sb.AppendLine($"textnote{id} view={N(t.OwnerViewId)} at={P(t.Coord)} text={Q(t.Text)} type={N(t.GetTypeId())}"); break;
                    case DetailCurve dc when dc.GeometryCurve is Line: sb.AppendLine($"detailcurve{id} view={N(dc.OwnerViewId)} start={P(dc.GeometryCurve.GetEndPoint(0))} end={P(dc.GeometryCurve.GetEndPoint(1))}"); break;
                    case ModelCurve mc when mc.GeometryCurve is Line: sb.AppendLine($"modelcurve{id} start={P(mc.GeometryCurve.GetEndPoint(0))} end={P(mc.GeometryCurve.GetEndPoint(1))}"); break;
                }
            }
            foreach (var e in doc.elements.Values.Where(x => !(x is ElementType) || !IsDefault(x)))
                foreach (var p in e.parms.Where(p => p.getter == null && p.value != null && !(p.value is string s0 && s0 == "") && !(p.value is ElementId i0 && i0 == ElementId.InvalidElementId) && !(p.value is double d0 && d0 == 0) && !(p.value is int n0 && n0 == 0)))
                    sb.AppendLine($"param element={e.Id} name={Q(p.Definition.Name)} value={(p.value is double d ? F(d) : p.value is ElementId i ? i.IntegerValue.ToString() : Q(Convert.ToString(p.value, Inv)))}");
            foreach (var e in doc.elements.Values)
                foreach (var c in Connector.ManagerOf(e)?.list ?? new List<Connector>())
                    foreach (var r in c.refs.Where(r => doc.GetElement(r.Owner.Id) == r.Owner && !(c.owner is MEPCurve && c.end < 0) && !(r.owner is MEPCurve && r.end < 0) && (c.Owner.Id.IntegerValue, c.Id).CompareTo((r.Owner.Id.IntegerValue, r.Id)) < 0))
                        sb.AppendLine($"connect a={c.Owner.Id}:{c.Id} b={r.Owner.Id}:{r.Id}");
            File.WriteAllText(path, sb.ToString());
        }
    }

    public partial class Document
    {
        /// <summary>
        /// Revit's API lets no caller choose an ElementId. Here an id= on a model line fixes one, a
        /// taken id is rejected, and nextId is raised past the fixed id.
        /// </summary>
        internal T AddElementWithId<T>(T e, int id) where T : Element
        {
            if (elements.ContainsKey(id)) throw new FormatException("duplicate id " + id);
            e.Id = new ElementId(id);
            elements[id] = e;
            if (id >= nextId) nextId = id + 1;
            return e;
        }
    }

    public partial class Wall
    {
        internal Curve LocationLine() => ((LocationCurve)location).curve;
    }
}
