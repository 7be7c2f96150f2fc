// Stands in for Revit's Autodesk.Revit.ApplicationServices (Application, ControlledApplication) and the
// document events of Autodesk.Revit.DB.Events. OpenDocumentFile reads the stand-in's model file
// (ModelFile.cs), or an .rfa as a family document (Loading.cs); NewProjectDocument makes an empty project
// with the default types. Simplified: there is one application per host, version "2020", no shared
// parameter file.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum ProductType { Unknown = 0, Revit = 1, MEP = 2, Architecture = 3, Structure = 4 }

    public class Application : IDisposable
    {
        internal readonly List<Document> documents = new List<Document>();
        // a new application is a new Revit session: no updaters registered yet
        public Application() { UpdaterRegistry.Reset(); }
        public string VersionNumber => "2020";
        public string VersionName => "Autodesk Revit 2020";
        public ProductType Product => ProductType.Revit;
        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
        public Creation.Application Create { get; } = new Creation.Application();
        public void Dispose() { }

        public Document OpenDocumentFile(string path)
        {
            if (!System.IO.File.Exists(path)) throw new Exceptions.FileNotFoundException("The file does not exist: " + path);
            var doc = System.IO.Path.GetExtension(path).Equals(".rfa", StringComparison.OrdinalIgnoreCase) ? Document.OpenFamilyFile(this, path) : ModelFile.Load(this, path);
            return doc;
        }
        /// <summary>
        /// The options are ignored, and only the path is opened.
        /// </summary>
        public Document OpenDocumentFile(ModelPath path, OpenOptions options) => OpenDocumentFile(path.Path);
        /// <summary>
        /// The template name is ignored and an empty project is made, whereas Revit builds the new
        /// project from the named template.
        /// </summary>
        public Document NewProjectDocument(string templateFileName)
        {
            var doc = ModelFile.NewEmpty(this, "Project1");
            return doc;
        }
        /// <summary>
        /// The unit system is ignored.
        /// </summary>
        public Document NewProjectDocument(UnitSystem unitSystem) => NewProjectDocument("");

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;

        internal void RaiseDocumentChanged(Document doc, ChangeSet changes, string transactionName)
        {
            var added = changes.added.Where(id => doc.elements.ContainsKey(id)).Select(id => new ElementId(id)).ToList();
            var modified = changes.modified.Keys.Where(id => doc.elements.ContainsKey(id) && !changes.added.Contains(id)).Select(id => new ElementId(id)).ToList();
            var deleted = changes.deleted.Keys.Select(id => new ElementId(id)).ToList();
            if (added.Count + modified.Count + deleted.Count == 0) return;
            DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(doc, added, modified, deleted, transactionName));
        }
        internal void RaiseSavingAs(Document doc, string path) => DocumentSavingAs?.Invoke(this, new DocumentSavingAsEventArgs(doc, path));
    }

    public class ControlledApplication
    {
        // the controlled application (OnStartup) forwards to the host's application
        public ControlledApplication(Application app) { Application = app; }
        internal Application Application { get; }
        public string VersionNumber => Application.VersionNumber;
        public string VersionName => Application.VersionName;
        public Creation.Application Create => Application.Create;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => Application.DocumentChanged += value; remove => Application.DocumentChanged -= value; }
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs { add => Application.DocumentSavingAs += value; remove => Application.DocumentSavingAs -= value; }
    }
}

namespace Autodesk.Revit.DB
{

    public class ModelPath { internal string Path; }
    public class FilePath : ModelPath { public FilePath(string path) { Path = path; } }
    public class OpenOptions { }
    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath p) => p.Path;
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs
    {
    }
    public class RevitAPIPreDocEventArgs : RevitAPIEventArgs
    {
        internal RevitAPIPreDocEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
        /// <summary>
        /// Cancel does nothing in this stub, so the operation goes ahead; in Revit it cancels a
        /// pre-event that can be cancelled.
        /// </summary>
        public void Cancel() { }
    }
    public class RevitAPIPostDocEventArgs : RevitAPIEventArgs
    {
        internal RevitAPIPostDocEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
    }

    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        readonly Document doc; readonly ICollection<ElementId> added, modified, deleted; readonly string name;
        internal DocumentChangedEventArgs(Document doc, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted, string name)
        { this.doc = doc; this.added = added; this.modified = modified; this.deleted = deleted; this.name = name; }
        public Document GetDocument() => doc;
        public ICollection<ElementId> GetAddedElementIds() => added;
        public ICollection<ElementId> GetModifiedElementIds() => modified;
        public ICollection<ElementId> GetDeletedElementIds() => deleted;
        public ICollection<ElementId> GetAddedElementIds(ElementFilter f) => added.Where(id => f.PassesFilter(doc, id)).ToList();
        public ICollection<ElementId> GetModifiedElementIds(ElementFilter f) => modified.Where(id => f.PassesFilter(doc, id)).ToList();
    }
    public class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs
    {
        internal DocumentSavingAsEventArgs(Document doc, string path) : base(doc) { PathName = path; }
        public string PathName { get; }
    }
}
