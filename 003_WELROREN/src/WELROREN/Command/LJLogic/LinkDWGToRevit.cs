/*
 * Links a DWG file into the active view of a Revit document as one undoable transaction. The
 * constructor records the elevation of the active view's level. SetDWGImportOptions turns that
 * elevation into the Z of the import reference point. DoWork calls Link with those options, unpins
 * the new element and passes its id to SetLinkGraphics, then returns whether linking succeeded; if
 * any step throws, it shows the exception message in a dialog.
 */
using System;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELROREN.Command.LJLogic {
    public class LinkDWGToRevit {
        private Document doc;

        private string strNeedFile;

        /// <summary>
        /// Despite its name this holds the active view's level elevation, which becomes the Z of
        /// the import reference point.
        /// </summary>
        private double dLevelThickness;

        private XYZ refPos;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkDWGToRevit(Document doc, string strNeedFile) {
            RuntimeSupport.RuntimeInitializer.Initialize();
            this.strNeedFile = String.Empty;
            dLevelThickness = 0.0;
            refPos = new XYZ();
            this.doc = doc;
            // When the active view has an associated level, this stores that level's elevation
            // for the import reference point; otherwise it stays 0.
            dLevelThickness = doc.ActiveView.GenLevel != null ? doc.ActiveView.GenLevel.Elevation : 0.0;
            this.strNeedFile = strNeedFile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DoWork() {
            bool result = false;
            using (Transaction transaction = new Transaction(doc, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9860))) {
                ElementId elementId = null;
                transaction.Start();
                try {
                    try {
                        // Link fills elementId with the new link element; if Link throws,
                        // GetElement is never reached and the catch rolls the transaction back.
                        result = doc.Link(strNeedFile, SetDWGImportOptions(), doc.ActiveView, out elementId);
                        Element element = doc.GetElement(elementId);
                        element.Pinned = false;
                        SetLinkGraphics( element.Id );
                    }
                    catch (Exception ex) {
                        result = false;
                        TaskDialog.Show(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9882), ex.Message);
                        transaction.RollBack();
                    }
                }
                finally {
                    // Settles the transaction before the using block disposes it: a transaction
                    // still Started (the success path) is committed, one left in Error or Proceed
                    // is rolled back, and one the catch already rolled back is left alone.
                    TransactionStatus status = transaction.GetStatus();
                    if (status == TransactionStatus.Started) {
                        transaction.Commit();
                    }
                    else if (status == TransactionStatus.Error || status == TransactionStatus.Proceed) {
                        transaction.RollBack();
                    }
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DWGImportOptions SetDWGImportOptions() {
            DWGImportOptions dwgimportOptions = new DWGImportOptions();
            dwgimportOptions.AutoCorrectAlmostVHLines = false;
            dwgimportOptions.ColorMode = ImportColorMode.Inverted;
            dwgimportOptions.Placement = ImportPlacement.Centered;
            dwgimportOptions.OrientToView = true;
            dwgimportOptions.ThisViewOnly = true;
            dwgimportOptions.Unit = ImportUnit.Foot;
            dwgimportOptions.VisibleLayersOnly = true;
            // Rebuilt on every call from the stored elevation, so with the level at 12.5 feet the
            // DWG is placed with its reference point at (0, 0, 12.5).
            refPos = new XYZ(0.0, 0.0, dLevelThickness);
            dwgimportOptions.ReferencePoint = refPos;
            return dwgimportOptions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLinkGraphics(ElementId id) {
        }
    }
}
