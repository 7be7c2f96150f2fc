/*
 * Exports images of Revit views through the active document's ExportImage and positions the active
 * UI on elements. The two OutRevitImage overloads build the same options and export only the
 * current view; they differ only in whether the application comes from ExternalCommandData or from
 * a UIApplication. OutRevitImageManyView gathers every non-template view and exports them as one
 * set. GetFillPatternElement finds the document's solid fill pattern. SetUiView zooms the first
 * open view to a square around the first given element, then selects all the given elements.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WELROREN.Utils
{
    //
    // 摘要:
    //     导出图片
    public class OutImageRevit
    {

        //
        // 摘要:
        //     导出图片
        //
        // 参数:
        //   lstElems:
        //     需要导出的视图
        //
        //   dir:
        //     导出文件
        public static void OutRevitImage(Autodesk.Revit.UI.ExternalCommandData commandData, List<ElementId> lstElems, string dir)
        {
            // These options export only the active view, fitted to the page with its width fixed
            // at 1920 pixels, and write both hidden-line/wireframe and shadowed views as
            // medium-quality JPEG under the path in dir.
            Autodesk.Revit.DB.ImageExportOptions imageExportOptions = new Autodesk.Revit.DB.ImageExportOptions();
            imageExportOptions.ZoomType = Autodesk.Revit.DB.ZoomFitType.FitToPage;
            imageExportOptions.ExportRange = Autodesk.Revit.DB.ExportRange.CurrentView;
            imageExportOptions.FilePath = dir;
            imageExportOptions.FitDirection = Autodesk.Revit.DB.FitDirectionType.Horizontal;
            imageExportOptions.HLRandWFViewsFileType = Autodesk.Revit.DB.ImageFileType.JPEGMedium;
            imageExportOptions.ShadowViewsFileType = Autodesk.Revit.DB.ImageFileType.JPEGMedium;
            imageExportOptions.PixelSize = 1920;
            // The view exported is whichever one is current in the active UI document, so a
            // document must be open in the UI when this runs.
            commandData.Application.ActiveUIDocument.Document.ExportImage(imageExportOptions);
        }

        //
        // 摘要:
        //     导出图片
        //
        // 参数:
        //   lstElems:
        //     需要导出的视图
        //
        //   dir:
        //     导出文件
        public static void OutRevitImage(Autodesk.Revit.UI.UIApplication app, List<ElementId> lstElems, string dir)
        {
            Autodesk.Revit.DB.ImageExportOptions imageExportOptions = new Autodesk.Revit.DB.ImageExportOptions();
            imageExportOptions.ZoomType = Autodesk.Revit.DB.ZoomFitType.FitToPage;
            imageExportOptions.ExportRange = Autodesk.Revit.DB.ExportRange.CurrentView;
            imageExportOptions.FilePath = dir;
            imageExportOptions.FitDirection = Autodesk.Revit.DB.FitDirectionType.Horizontal;
            imageExportOptions.HLRandWFViewsFileType = Autodesk.Revit.DB.ImageFileType.JPEGMedium;
            imageExportOptions.ShadowViewsFileType = Autodesk.Revit.DB.ImageFileType.JPEGMedium;
            imageExportOptions.PixelSize = 1920;
            // This is the same export as the ExternalCommandData overload, reached directly
            // through the UIApplication.
            app.ActiveUIDocument.Document.ExportImage(imageExportOptions);
        }

        public static void OutRevitImageManyView(Autodesk.Revit.UI.ExternalCommandData commandData, string dir)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // OfCategory below is applied to this same collector, so both the View class filter
            // and the OST_Views category filter hold when it is enumerated.
            FilteredElementCollector fec = new FilteredElementCollector(doc).OfClass(typeof(View));
            fec.OfCategory(BuiltInCategory.OST_Views);
            IList<ElementId> lstEleid = new List<ElementId>();
            foreach (View item in fec)
            {
                // Templates are left out so that only actual views reach the export set.
                if (!item.IsTemplate)
                {
                    lstEleid.Add(item.Id);
                }
            }
            // Unlike the single-view export, this one sets 300 DPI and a SetOfViews range, so the
            // ids given to SetViewsAndSheets decide what is exported, not the active view.
            ImageExportOptions ieo = new ImageExportOptions
            {
                ZoomType = ZoomFitType.FitToPage,
                PixelSize = 1920,
                FilePath = dir,
                FitDirection = FitDirectionType.Horizontal,
                HLRandWFViewsFileType = ImageFileType.JPEGMedium,
                ShadowViewsFileType = ImageFileType.JPEGMedium,
                ImageResolution = ImageResolution.DPI_300,
                ExportRange = ExportRange.SetOfViews
            };
            // This has to be set before ExportImage, because with SetOfViews the export reads its
            // views from this list.
            ieo.SetViewsAndSheets(lstEleid);
            doc.ExportImage(ieo);
        }


        public static FillPatternElement GetFillPatternElement(Document doc)
        {
            FilteredElementCollector fillPatCollector = new FilteredElementCollector(doc);
            fillPatCollector.OfClass(typeof(FillPatternElement));
            // First throws when no fill pattern in the document is a solid fill; otherwise the
            // first solid one in collector order is returned.
            return fillPatCollector.First(f => (f as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;
        }

        public static void SetUiView(Autodesk.Revit.UI.UIApplication uiApp, List<ElementId> elemIds)
        {
            // Returning early on an empty list keeps elemIds[0] below from going out of range.
            if (elemIds.Count == 0)
            {
                return;
            }
            Autodesk.Revit.UI.UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document doc = uiDoc.Document;

            Autodesk.Revit.UI.Selection.Selection sec = uiApp.ActiveUIDocument.Selection;
            Element e = doc.GetElement(elemIds[0]);
            // The centre stays at the origin when the element has neither a point nor a curve
            // location.
            XYZ centerPt = new XYZ(0, 0, 0);
            LocationPoint locationPoint = e.Location as LocationPoint;
            if (locationPoint != null)
            {
                centerPt = locationPoint.Point;
            }
            LocationCurve locationCurve = e.Location as LocationCurve;
            if (locationCurve != null)
            {
                // For a curve location the centre is the midpoint of the two end points; for
                // example, ends (0,0,0) and (10,4,2) give (5,2,1).
                centerPt = (locationCurve.Curve.GetEndPoint(0) + locationCurve.Curve.GetEndPoint(1)) / 2;
            }
            // This builds a 16 by 16 square in model units, centred on the element in plan, with Z
            // flattened to 0; for example, centre (5,2,1) gives corners (-3,-6,0) and (13,10,0).
            var ptMin = new XYZ(centerPt.X - 8, centerPt.Y - 8, 0);
            var ptMax = new XYZ(centerPt.X + 8, centerPt.Y + 8, 0);
            IList<Autodesk.Revit.UI.UIView> openUIViews = uiDoc.GetOpenUIViews();
            // The zoom is applied to the first view in the list of open UI views, whichever view
            // that is.
            var view = openUIViews.First();
            view.ZoomAndCenterRectangle(ptMin, ptMax);
            // Clearing the selection before setting it means only the given elements end up
            // selected.
            sec.SetElementIds(new List<ElementId>());
            sec.SetElementIds(elemIds);
            // ShowElements then brings the first element into view.
            uiDoc.ShowElements(e);
        }
    }
}
