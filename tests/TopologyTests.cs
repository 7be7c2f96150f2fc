/*
 * Tests cover several parts: polygon finding and boolean union on Revit curves, element collection
 * across a document and its links, geometry boxes of instances and doors in links, and the merged
 * Word clash report. Geometry is built from lines at height 3 ft, and models are given as text,
 * one element per line with sizes in millimetres. Each Word test writes its template and base
 * documents with the Open XML SDK. It then reads back the merged report to check its tables, text
 * and image parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using OutWordS;
using VelbeNex.ElementSearchUtility.LinkDocumentSuite;
using VelbeNex.RevitTopologySuite;
using WELROREN.Command.RevitLink;
using Xunit;
using ZalreNor.TopologySuite;
using Document = DocumentFormat.OpenXml.Wordprocessing.Document;

public class TopologyTests
{
    // A 1x1 PNG, the clash picture of each record.
    private const string PngBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC";

    /// <summary>
    /// The body holds the single given element. Disposing the package writes the file to disk.
    /// </summary>
    private static void WriteDocx(string path, DocumentFormat.OpenXml.OpenXmlElement content)
    {
        using (WordprocessingDocument doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            doc.AddMainDocumentPart().Document = new Document(new Body(content));
        }
    }

    /// <summary>
    /// Each row has four cells: the label in the first and the other three empty, ready to be
    /// filled per record.
    /// </summary>
    private static TableRow Row(string label) =>
        new TableRow(new[] { label, "", "", "" }.Select(t => new TableCell(new Paragraph(new Run(new Text(t))))));

    /// <summary>
    /// Every line lies at z = 3, and that height comes back as the merged face's NowZ.
    /// </summary>
    private static Line L(double x0, double y0, double x1, double y1) => Line.CreateBound(new XYZ(x0, y0, 3), new XYZ(x1, y1, 3));

    /// <summary>
    /// The four lines run round the square from its lower-left corner (x, y) and close the loop
    /// back at that corner.
    /// </summary>
    private static RevitPolygonDataBean Square(double x, double y, double size) =>
        new RevitPolygonDataBean(CurveLoop.Create(new List<Curve> { L(x, y, x + size, y), L(x + size, y, x + size, y + size), L(x + size, y + size, x, y + size), L(x, y + size, x, y) }));

    [Fact]
    public void RevitPolygonFinder_SplitsASquareByACrossingLine()
    {
        // As the tag avoidance command calls it: lines are noded, faces found and touching faces merged.
        List<Curve> curves = new List<Curve> { L(0, 0, 4, 0), L(4, 0, 4, 4), L(4, 4, 0, 4), L(0, 4, 0, 0), L(2, -1, 2, 5) };
        // The vertical line at x = 2 runs past the 4x4 square at both ends. It cuts the square
        // into two 2x4 faces of area 8, and merging them gives back the area of 16.
        Assert.True(new RevitPolygonFinder().TryGetPolygon(curves, out List<RevitPolygonDataBean> faces, out List<RevitPolygonDataBean> merged, true, 3, false));
        Assert.Equal(new double?[] { 8, 8 }, faces.Select(f => f.Area));
        Assert.Equal(16, merged.Single().Area);
        Assert.Equal(3, merged[0].NowZ);
    }

    [Fact]
    public void RevitPolygonBooleanOperater_UnionKeepsTheInputPrecision()
    {
        // Two 1.5 squares offset by 0.75 overlap in a 0.75 square. The union is 2.25 + 2.25 -
        // 0.5625 = 3.9375.
        Assert.True(new RevitPolygonBooleanOperater().TryGetBooleanResult(Square(0, 0, 1.5), Square(0.75, 0.75, 1.5), BooleanOperatorKindEnum.Union, out List<RevitPolygonDataBean> union));
        // The result bean rounds to the default three digits; rounding to whole feet gave 4.
        Assert.Equal(3.9375, union.Single().Area.Value, 6);
    }

    // Link document suite, on models in the stand-in's format: DN100 pipes along X, 1001 at y 0 and 1000 mm high.
    private const string PipeModel = "pipe id=1001 start=0,0,1000 end=6000,0,1000 diameter=100\n";
    // and 2001, at y 5000 mm, in a model linked to it.
    private const string LinkedPipeModel = "pipe id=2001 start=0,5000,1000 end=6000,5000,1000 diameter=100\n";

    // Links a model of the given text into doc, as cmdLinkRevit does.
    private static RevitLinkInstance LinkTo(Autodesk.Revit.DB.Document doc, string text)
    {
        // The model text goes into a temporary file that is linked into doc. Single then requires
        // exactly one link instance.
        string linked = Path.GetTempFileName();
        File.WriteAllText(linked, text);
        Assert.True(new LinkRvtToRevit(doc, new List<string> { linked }).DoWork());
        return new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().Single();
    }

    [Fact]
    public void LinkDocumentCollector_FindsTheLinksOwnElementsWhereTheLinkHasNoActiveView()
    {
        Autodesk.Revit.DB.Document doc = TestSupport.ModelFrom(PipeModel);
        RevitLinkInstance link = LinkTo(doc, LinkedPipeModel);
        // A linked document has no active view, as in Revit.
        link.GetLinkDocument().ActiveView = null;
        // Both pipes are expected once each: 1001 without a link instance and 2001 with one.
        List<BaseLinkDocumentResultBean> beans = new FilteredElementCollectorLinkDocument(doc).WherePassLinkDoc(new ElementClassFilter(typeof(Autodesk.Revit.DB.Plumbing.Pipe))).ToBeans();
        // The host's own pipe came back a second time as the link's.
        Assert.Equal(new[] { "1001 host", "2001 link" }, beans.Select(b => b.ElementId + (b.UseLinkeInstance == null ? " host" : " link")));
    }

    [Fact]
    public void LinkedDocument_PickOnTheLinkAwayFromItsElementsGivesNoElement()
    {
        Autodesk.Revit.DB.Document doc = TestSupport.ModelFrom(PipeModel);
        var link = new WELROREN.Revit.LinkedDocument(LinkTo(doc, LinkedPipeModel));
        // The pick at (3000, 5000, 1000) mm lies on pipe 2001. The second pick, 3000 mm away from
        // it, is expected to give a null element.
        Assert.Equal(2001, link.GetSelectedElement(TestSupport.Mm(3000, 5000, 1000)).Element.Id.IntegerValue);
        // OrderMEPBySpacing's datum pick asks again when no element is found; the empty search threw.
        Assert.Null(link.GetSelectedElement(TestSupport.Mm(3000, 2000, 1000)).Element);
    }

    [Fact]
    public void LinkDocumentCollector_KeepsALevelLimitSetBeforeTheFirstFilter()
    {
        Autodesk.Revit.DB.Document doc = TestSupport.ModelFrom(PipeModel + "pipe id=1002 start=0,0,5000 end=6000,0,5000 diameter=100\n");
        // 1000 / 304.8 turns 1000 mm into feet. With that limit only pipe 1001, at 1000 mm, is
        // returned and 1002, at 5000 mm, is left out.
        List<BaseLinkDocumentResultBean> beans = new FilteredElementCollectorLinkDocument(doc).SetLevelLimit(1000 / 304.8).OfCalss(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).ToBeans();
        Assert.Equal(new[] { 1001 }, beans.Select(b => b.ElementId));
    }

    [Fact]
    public void LinkDocumentUtility_GeometryPackerOfAnInstanceAwayFromTheOrigin()
    {
        Autodesk.Revit.DB.Document doc = TestSupport.ModelFrom("family name=Chair category=OST_Furniture\nsymbol name=A family=Chair\ninstance id=1001 symbol=\"Chair:A\" at=5000,2000,0\n");
        // The packer's centre is expected to sit at the instance's own location of (5000, 2000, 0)
        // mm, within 0.01.
        ElementGeometryPacker packer = LinkDocumentUtility.TryGetGeometryPacker(out bool success, (FamilyInstance)doc.GetElement(new ElementId(1001)));
        Assert.True(success);
        // The instance's geometry was placed by its transform a second time: (10000, 4000, 0).
        Assert.True(packer.CenterPoint.IsAlmostEqualTo(TestSupport.Mm(5000, 2000, 0), 0.01), (packer.CenterPoint * 304.8).ToString());
    }

    [Fact]
    public void LinkDocumentUtility_DoorBoxInALinkTurnedAQuarterRound()
    {
        Autodesk.Revit.DB.Document doc = TestSupport.ModelFrom(PipeModel);
        RevitLinkInstance link = LinkTo(doc, "family name=Door category=OST_Doors\nsymbol name=A family=Door\ninstance id=2001 symbol=\"Door:A\" at=3000,1000,0\n");
        using (Transaction turn = new Transaction(doc, "turn"))
        {
            turn.Start();
            // A quarter turn about the Z axis through the origin takes (3000, 1000) to (-1000,
            // 3000).
            ElementTransformUtils.RotateElement(doc, link.Id, Line.CreateBound(XYZ.Zero, XYZ.BasisZ), Math.PI / 2);
            turn.Commit();
        }
        // The door's box, 304.8 mm about (3000, 1000), lands about (-1000, 3000); max and min X came out swapped.
        ElementGeometryPacker box = LinkDocumentUtility.QuickGetDocumetDoorBean(doc).Single().UseElementGeometryPacker;
        // The 304.8 mm box reaches ±152.4 mm about the turned point. That gives X from -1152.4 to
        // -847.6 and Y from 2847.6 to 3152.4, with each minimum below its maximum.
        Assert.Equal(new[] { -1152.4, -847.6, 2847.6, 3152.4 }, new[] { box.MinX, box.MaxX, box.MinY, box.MaxY }.Select(v => Math.Round(v * 304.8, 1)));
    }

    [Fact]
    public void OutWordCollide_WritesEachRecordIntoTheMergedReport()
    {
        // A new GUID-named folder keeps each run's files apart and is removed at the end.
        string dir = Path.Combine(Path.GetTempPath(), "TopologyTests_" + Guid.NewGuid().ToString("N"));
        string scratch = Path.Combine(dir, "scratch");
        Directory.CreateDirectory(scratch);
        string template = Path.Combine(dir, "template.docx");
        string baseDoc = Path.Combine(dir, "base.docx");
        string picture = Path.Combine(dir, "clash.png");
        string report = Path.Combine(dir, "report.docx");
        File.WriteAllBytes(picture, Convert.FromBase64String(PngBase64));
        // The template's first label carries the {碰撞} marker, which must be gone from the report.
        WriteDocx(template, new Table(Row("{碰撞}图元ID"), Row("碰撞单元"), Row("碰撞信息"), Row("碰撞图片")));
        WriteDocx(baseDoc, new Paragraph(new Run(new Text("碰撞报告"))));

        List<WordCollideStruct> records = new List<WordCollideStruct>
        {
            new WordCollideStruct { strId = "101", strLocation = "L1", strName = "model", strTime = "t1", strInfo = "pipe x duct", strImageDir = picture },
            new WordCollideStruct { strId = "202", strLocation = "L2", strName = "model", strTime = "t2", strInfo = "duct x tray", strImageDir = picture },
        };
        new OutWordCollide(template, scratch, baseDoc, report).ExcuteOutWordCollide(records);

        using (WordprocessingDocument doc = WordprocessingDocument.Open(report, false))
        {
            Body body = doc.MainDocumentPart.Document.Body;
            List<Table> tables = body.Elements<Table>().ToList();
            // Two tables are expected, one for each record, after the base document's opening
            // text.
            Assert.Equal(2, tables.Count);
            Assert.StartsWith("碰撞报告", body.InnerText);
            Assert.DoesNotContain("{碰撞}", body.InnerText);
            TableRow firstRow = tables[1].Elements<TableRow>().First();
            // The second table belongs to record 202: its label without the marker, the id, an
            // empty cell and the location L2.
            Assert.Equal(new[] { "图元ID", "202", "", "L2" }, firstRow.Elements<TableCell>().Select(c => c.InnerText));
            // Each record's picture adds its own image part, giving two in all.
            Assert.Equal(2, doc.MainDocumentPart.ImageParts.Count());
        }
        Directory.Delete(dir, true);
    }
}
