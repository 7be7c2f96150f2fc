// Stands in for Revit's Autodesk.Revit.DB.Document: an in-memory list of elements keyed by id. Every change
// goes through RecordChange/AddElement/Delete, which keep an undo list for the open transaction and the
// change set that updaters and DocumentChanged see. Host side: HostChanges reports what a command added,
// changed or deleted. Simplified: no worksharing, no phases, no file format of Revit's own (see ModelFile.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public partial class Document : IDisposable
    {
        internal readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        int nextId = 200000;
        internal bool loading;
        internal readonly List<Action> undo = new List<Action>();
        internal Transaction openTransaction;
        internal readonly List<TransactionGroup> openGroups = new List<TransactionGroup>();
        internal ChangeSet pending = new ChangeSet();

        internal Document(Application app, string title, bool isFamily = false)
        {
            Application = app; Title = title; IsFamilyDocument = isFamily;
            Create = new Creation.Document(this);
            app?.documents.Add(this);
            HostChanges = new HostChangeLog(this);
            Settings.Categories.doc = this;
        }

        public Application Application { get; }
        public Creation.Document Create { get; }
        public Settings Settings { get; } = new Settings();
        internal Guid Guid { get; } = Guid.NewGuid();
        public string Title { get; internal set; }
        public string PathName { get; internal set; } = "";
        public bool IsFamilyDocument { get; }
        public bool IsLinked { get; internal set; }
        /// <summary>
        /// Always false in this stub; Revit reports true for a document opened read-only.
        /// </summary>
        public bool IsReadOnly => false;
        internal bool IsModified { get; set; }
        internal bool IsModifiable => openTransaction != null;
        public bool IsValidObject => !closed;
        public View ActiveView { get; set; }
        public ProjectInformation ProjectInformation => elements.Values.OfType<ProjectInformation>().FirstOrDefault();
        public FamilyManager FamilyManager => IsFamilyDocument ? familyManager ?? (familyManager = new FamilyManager(this)) : null;
        internal FamilyManager familyManager;
        internal Family OwnerFamily { get; set; }
        public Units GetUnits() => units;
        Units units = new Units(UnitSystem.Metric);
        bool closed;

        // host side: net changes since the last Reset (the host resets before running a command)
        public HostChangeLog HostChanges { get; }

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.IntegerValue, out var e) ? e : null;
        public Element GetElement(Reference r) => r == null ? null : GetElement(r.ElementId);
        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        internal T AddElement<T>(T e) where T : Element
        {
            if (!loading) Require();
            int id = nextId++;
            e.Id = new ElementId(id);
            elements[id] = e;
            if (!loading)
            {
                undo.Add(() => elements.Remove(id));
                pending.added.Add(id);
                IsModified = true;
            }
            return e;
        }

        internal void Require()
        {
            if (loading) return;
            if (closed) throw new Exceptions.InvalidOperationException("The document is closed.");
            if (openTransaction == null)
                throw new Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }

        internal void RecordChange(Element e, string kind, Action undoAction)
        {
            if (loading || !elements.TryGetValue(e.Id.IntegerValue, out var x) || x != e) return;
            Require();
            e.version++;
            undo.Add(() => { undoAction(); e.version--; });
            MarkChanged(e, kind);
        }

        internal void MarkChanged(Element e, string kind)
        {
            if (loading || openTransaction == null) return;
            pending.Modify(e.Id.IntegerValue, kind);
            if (kind.StartsWith("param:") || kind == "geometry" || kind == "type") pending.Modify(e.Id.IntegerValue, "param");
            IsModified = true;
        }

        public ICollection<ElementId> Delete(ElementId id) => Delete(new List<ElementId> { id });
        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            Require();
            var result = new List<ElementId>();
            var queue = new Queue<ElementId>(ids);
            while (queue.Count > 0)
            {
                var id = queue.Dequeue();
                if (!elements.TryGetValue(id.IntegerValue, out var e)) continue;
                if (e is View v && ActiveView == v) throw new Exceptions.ArgumentException("The active view cannot be deleted.");
                foreach (var dep in elements.Values.Where(d => d != e && d.DeletedWith(e)).Select(d => d.Id).ToList())
                    queue.Enqueue(dep);
                e.BeforeDelete();
                int key = id.IntegerValue;
                elements.Remove(key);
                undo.Add(() => elements[key] = e);
                if (!pending.added.Remove(key)) pending.deleted[key] = e;
                pending.modified.Remove(key);
                result.Add(id);
            }
            IsModified = true;
            return result;
        }

        // committed transactions (or groups), newest last, each as its undo actions
        internal readonly List<List<Action>> history = new List<List<Action>>();
        internal void PushHistory(int mark)
        {
            history.Add(undo.GetRange(mark, undo.Count - mark));
            undo.RemoveRange(mark, undo.Count - mark);
        }

        // undo-list positions where transactions committed inside open groups started (newest last)
        internal readonly List<int> groupTxMarks = new List<int>();

        // host side: undoes the last n committed transactions (Revit's Undo button); inside an open
        // transaction group it takes back the group's last committed transactions. Returns how many were undone.
        public int HostUndo(int n)
        {
            if (openTransaction != null) throw new Exceptions.InvalidOperationException("Undo is not possible while a transaction is open.");
            int done = 0;
            for (; done < n; done++)
            {
                if (openGroups.Count > 0)
                {
                    int groupMark = openGroups[openGroups.Count - 1].mark;
                    if (groupTxMarks.Count == 0 || groupTxMarks[groupTxMarks.Count - 1] < groupMark) break;
                    int m = groupTxMarks[groupTxMarks.Count - 1];
                    groupTxMarks.RemoveAt(groupTxMarks.Count - 1);
                    Transaction.UndoTo(this, m);
                    continue;
                }
                if (history.Count == 0) break;
                var last = history[history.Count - 1];
                history.RemoveAt(history.Count - 1);
                for (int i = last.Count - 1; i >= 0; i--) last[i]();
            }
            return done;
        }

        /// <summary>
        /// Does nothing in this stub; Revit brings the model's derived geometry and parameters up
        /// to date here.
        /// </summary>
        public void Regenerate() { }
        public bool Close() => Close(false);
        public bool Close(bool saveModified)
        {
            if (saveModified && !string.IsNullOrEmpty(PathName)) Save();
            closed = true;
            Application?.documents.Remove(this);
            return true;
        }
        public void Dispose() { }
        public void Save()
        {
            if (string.IsNullOrEmpty(PathName)) throw new Exceptions.InvalidOperationException("The document has never been saved.");
            ModelFile.Save(this, PathName);
            IsModified = false;
        }
        public void SaveAs(string path) => SaveAs(path, new SaveAsOptions());
        public void SaveAs(string path, SaveAsOptions options)
        {
            if (System.IO.File.Exists(path) && !options.OverwriteExistingFile) throw new Exceptions.InvalidOperationException("The file already exists.");
            Application?.RaiseSavingAs(this, path);
            ModelFile.Save(this, path);
            PathName = path;
            Title = System.IO.Path.GetFileNameWithoutExtension(path);
            IsModified = false;
        }

        public ElementId GetDefaultElementTypeId(ElementTypeGroup group)
        {
            var set = DefaultTypeOverride(group);
            if (set != null) return set;
            Type t;
            switch (group)
            {
                case ElementTypeGroup.TextNoteType: t = typeof(TextNoteType); break;
                case ElementTypeGroup.DuctType: t = typeof(Mechanical.DuctType); break;
                case ElementTypeGroup.PipeType: t = typeof(Plumbing.PipeType); break;
                case ElementTypeGroup.WallType: t = typeof(WallType); break;
                case ElementTypeGroup.LevelType: t = typeof(LevelType); break;
                default: t = typeof(DimensionType); break;
            }
            return elements.Values.FirstOrDefault(e => t.IsInstanceOfType(e))?.Id ?? ElementId.InvalidElementId;
        }
    }

    public partial class Element
    {
        internal int version;
        // true when deleting `owner` deletes this element too (instances of a deleted type, views of a level...)
        internal virtual bool DeletedWith(Element owner) => typeId == owner.Id || OwnerViewId == owner.Id;
        internal virtual void BeforeDelete() { }
    }

    internal class ChangeSet
    {
        internal readonly HashSet<int> added = new HashSet<int>();
        internal readonly Dictionary<int, Element> deleted = new Dictionary<int, Element>();
        internal readonly Dictionary<int, HashSet<string>> modified = new Dictionary<int, HashSet<string>>();
        internal void Modify(int id, string kind)
        {
            if (added.Contains(id)) return;
            if (!modified.TryGetValue(id, out var s)) modified[id] = s = new HashSet<string>();
            s.Add(kind);
        }
        internal bool IsEmpty => added.Count == 0 && deleted.Count == 0 && modified.Count == 0;
    }

    public class HostChangeLog
    {
        readonly Document doc;
        Dictionary<int, KeyValuePair<Element, int>> snapshot = new Dictionary<int, KeyValuePair<Element, int>>();
        internal HostChangeLog(Document doc) { this.doc = doc; }
        public void Reset() => snapshot = doc.elements.ToDictionary(kv => kv.Key, kv => new KeyValuePair<Element, int>(kv.Value, kv.Value.version));
        // systems are made on first use by the stand-in, not by a command
        public IList<Element> Added => doc.elements.Where(kv => !(kv.Value is MEPSystem) && (!snapshot.ContainsKey(kv.Key) || snapshot[kv.Key].Key != kv.Value)).Select(kv => kv.Value).ToList();
        public IList<Element> Modified => doc.elements.Where(kv => snapshot.TryGetValue(kv.Key, out var s) && s.Key == kv.Value && s.Value != kv.Value.version).Select(kv => kv.Value).ToList();
        public IList<Element> Deleted => snapshot.Where(kv => !doc.elements.TryGetValue(kv.Key, out var e) || e != kv.Value.Key).Select(kv => kv.Value.Key).ToList();
    }

    public partial class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }
    public enum UnitSystem { Imperial = 0, Metric = 1 }

    public class Units
    {
        readonly Dictionary<UnitType, FormatOptions> options = new Dictionary<UnitType, FormatOptions>();
        /// <summary>
        /// The unit system is ignored in this stub, and any unit type that was never set gets a
        /// fresh default; Revit's constructor fills in the default formats of the chosen system.
        /// </summary>
        public Units(UnitSystem system) { }
        public FormatOptions GetFormatOptions(UnitType t) => options.TryGetValue(t, out var o) ? o : new FormatOptions(t == UnitType.UT_Length ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_UNDEFINED);
    }

    public class FormatOptions
    {
        public FormatOptions() { }
        public FormatOptions(DisplayUnitType unit) { DisplayUnits = unit; }
        public DisplayUnitType DisplayUnits { get; set; } = DisplayUnitType.DUT_MILLIMETERS;
    }
}
