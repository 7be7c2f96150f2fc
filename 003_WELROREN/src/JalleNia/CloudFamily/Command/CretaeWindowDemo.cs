/*
 * Builds a basic wall along the Y axis on the first level in the document, loads a window family
 * from a fixed file path, and places a window of the named type at the wall's midpoint. The whole
 * sequence runs in one transaction, so GetFamilySymbol loads the family inside it.
 * FindFamilySymbol is its fallback and searches families already in the document by family and
 * type name. When no matching type is found, the transaction is rolled back, so the wall is
 * removed as well and the command returns Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace JalleNia.CloudFamily.Command
{
    [Transaction(TransactionMode.Manual)]
    public class CretaeWindowDemo : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uIDocument = commandData.Application.ActiveUIDocument;
            Document document = uIDocument.Document;

            Level level = null;
            ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(Level));
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
            filteredElementCollector = filteredElementCollector.WherePasses(elementClassFilter);
            // Takes whichever level the collector yields first; no ordering by elevation is
            // applied.
            foreach (Level level1 in filteredElementCollector)
            {
                level = level1;
                break;
            }
            FilteredElementCollector filteredElementCollector1 = new FilteredElementCollector(document);
            filteredElementCollector1.OfClass(typeof(WallType));
            WallType wallType = null;
            // Only Basic walls are accepted, so curtain and stacked wall types are skipped;
            // wallType stays null if the document has no basic type.
            foreach (WallType walltype in filteredElementCollector1)
            {
                if (walltype.Kind == WallKind.Basic)
                {
                    wallType = walltype;
                    break;
                }
            }


            string familyPath = "D:\\Families\\Create\\窗.rfa";
            string familyName = "窗";
            string familySymbolName = "1800 x 1600 mm";

            using (Transaction transaction = new Transaction(document, "创建窗"))
            {
                transaction.Start();
                // The line runs 20 feet along Y, and the wall is 10 feet high with zero base
                // offset, not flipped and not structural.
                Wall wall = Autodesk.Revit.DB.Wall.Create(document, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 20, 0)), wallType.Id, level.Id, (double)10, 0, false, false);
                //创建窗户
                FamilySymbol windowType = GetFamilySymbol(document, familyPath, familyName, familySymbolName);
                if (windowType == null)
                {
                    message = "Window type not found.";
                    transaction.RollBack();
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // Placing an instance requires an active symbol, and activation here happens
                // inside the open transaction.
                if (windowType != null && !windowType.IsActive)
                {
                    windowType.Activate();
                }

                //create a window on the wall
                FamilyInstance newWindow = document.Create.NewFamilyInstance(new XYZ(0, 10, 0), windowType, wall, level, StructuralType.NonStructural);
                transaction.Commit();
            }
            
            return Autodesk.Revit.UI.Result.Succeeded;

        }
        #region  1
        /// <summary>
        /// Loads the family file into doc and returns its type whose name equals familySymbolName,
        /// or null when the loaded family has no such type. Because LoadFamily changes the
        /// document, the caller must already have a transaction open.
        /// </summary>
        public FamilySymbol GetFamilySymbol(Document doc, string familyPath, string familyName, string familySymbolName)
        {
            Family family = null;
            // 尝试通过路径加载
            bool success = doc.LoadFamily(
                familyPath,
                new Utils.FamilyLoadOptions(),
                out family
            );
            FamilySymbol fs1 = null;
            // When no Family comes back from the load, the lookup falls back to a name search of
            // the families already in the document.
            if (family != null)
            {
                // 方法1：遍历族的所有类型
                ICollection<ElementId> symbolIds = family.GetFamilySymbolIds();
                foreach (ElementId symbolId in symbolIds)
                {
                    Element symbol = doc.GetElement(symbolId);
                    if (symbol != null)
                    {
                        FamilySymbol fs = symbol as FamilySymbol;
                        if (fs != null && fs.Name == familySymbolName)
                        {
                            fs1 = fs;
                            break;
                        }

                    }
                }
            }
            else
            {
                fs1 = FindFamilySymbol(doc,familyName,familySymbolName);

            }
            return fs1;
        }
        #endregion


        #region 2

        /// <summary>
        /// Walks every Family element in doc, checks the types of each family whose name equals
        /// familyName, and returns the first type named symbolName. It returns null when nothing
        /// matches.
        /// </summary>
        private FamilySymbol FindFamilySymbol(Document doc, string familyName, string symbolName)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            FilteredElementIterator iterator = filteredElementCollector.OfClass(typeof(Family)).GetElementIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                Element current = iterator.Current;
                // Only elements whose runtime type is exactly Family are examined.
                if (current.GetType() != typeof(Family))
                {
                    continue;
                }
                if (current.Name == familyName)
                {
                    Family family = (Family)current;
                    ICollection<ElementId> familySymbolIds = family.GetFamilySymbolIds();
                    foreach (ElementId item in familySymbolIds)
                    {
                        FamilySymbol familySymbol = (FamilySymbol)doc.GetElement(item);
                        if (familySymbol.Name == symbolName)
                        {
                            return familySymbol;
                        }
                    }
                }
            }
            return null;
        }

        #endregion


    }
}
