/*
 * Links a list of Revit files into a document in one transaction. For each path DoWork creates a
 * link type with CreateLinkType and places one instance of it with PlaceLinkInstance, which moves
 * the instance by offset. If any path throws, every link made so far is rolled back and DoWork
 * returns false.
 */
using System.Collections.Generic;

using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;

namespace WELROREN.Command.RevitLink {
    public class LinkRvtToRevit {
        private Document doc;

        private List<string> filePaths;

        private double levelElevation;

        /// <summary>
        /// Public so callers can set it before DoWork; left at the zero vector, Move leaves each
        /// instance where Create put it.
        /// </summary>
        public XYZ offset;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkRvtToRevit(Document document, List<string> paths) {
            RuntimeSupport.RuntimeInitializer.Initialize();
            filePaths = new List<string>();
            levelElevation = 0.0;
            offset = new XYZ();
            doc = document;
            // Views without an associated level have a null GenLevel; the elevation then stays
            // zero.
            if (document.ActiveView.GenLevel != null) {
                levelElevation = document.ActiveView.GenLevel.Elevation;
            }
            // Keeps the caller's list itself, so changes to it before DoWork change which files
            // are linked.
            filePaths = paths;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DoWork() {
            Transaction transaction = new Transaction(doc, NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(4900));
            transaction.Start();
            try {
                // Paths are linked in list order, and one failure undoes the links already created
                // for earlier paths.
                foreach (string path in filePaths) {
                    ElementId elementId = CreateLinkType(doc, path);
                    PlaceLinkInstance(doc, elementId);
                }
                transaction.Commit();
            }
            catch {
                transaction.RollBack();
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElementId CreateLinkType(Document document, string filePath) {
            FilePath path = new FilePath(filePath);
            // false requests an absolute rather than relative path for the link.
            RevitLinkOptions options = new RevitLinkOptions(false);
            RevitLinkLoadResult revitLinkLoadResult = RevitLinkType.Create(document, path, options);
            return revitLinkLoadResult.ElementId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlaceLinkInstance(Document document, ElementId linkTypeId) {
            RevitLinkInstance revitLinkInstance = RevitLinkInstance.Create(document, linkTypeId);
            Location location = revitLinkInstance.Location;
            location.Move(offset);
        }
    }
}
