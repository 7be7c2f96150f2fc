// Stands in for Revit's transactions (Transaction, SubTransaction, TransactionGroup), failure handling and
// dynamic model updaters (UpdaterRegistry, IUpdater, UpdaterData). A transaction remembers where the
// document's undo list stood at Start; RollBack replays the undo actions back to there. On Commit the
// registered updaters whose triggers match the changes run once inside the transaction, then
// Application.DocumentChanged fires. Simplified: no failures are ever posted, so preprocessors are not called;
// the updater registry is kept per thread and emptied by each new Application (a new session).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Transactions, subtransactions and groups share the document's undo list, its
    /// open-transaction slot and its list of open groups; each records the undo count at Start as
    /// its mark, and a commit that ends outside every open group pushes one history entry from that
    /// mark.
    /// </summary>
    public class Transaction : IDisposable
    {
        readonly Document doc;
        string name;
        int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        FailureHandlingOptions options = new FailureHandlingOptions();
        /// <summary>
        /// Supplies a default name, so Start() never fails for lack of one, unlike Revit, which
        /// throws when a transaction that has no name is started.
        /// </summary>
        public Transaction(Document document) : this(document, "Transaction") { }
        public Transaction(Document document, string name) { doc = document; this.name = name; }
        public bool IsValidObject => true;
        public string GetName() => name;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public FailureHandlingOptions GetFailureHandlingOptions() => options;
        public void SetFailureHandlingOptions(FailureHandlingOptions o) => options = o;
        public TransactionStatus Start(string n) { name = n; return Start(); }
        public TransactionStatus Start()
        {
            if (doc.openTransaction != null || status == TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet.");
            doc.openTransaction = this;
            doc.pending = new ChangeSet();
            mark = doc.undo.Count;
            return status = TransactionStatus.Started;
        }
        public TransactionStatus Commit() => Commit(options);
        public TransactionStatus Commit(FailureHandlingOptions o)
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started yet.");
            var changes = doc.pending;
            UpdaterRegistry.RunUpdaters(doc, changes);
            doc.openTransaction = null;
            if (doc.openGroups.Count == 0) doc.PushHistory(mark);
            else doc.groupTxMarks.Add(mark);
            status = TransactionStatus.Committed;
            if (!changes.IsEmpty) doc.Application?.RaiseDocumentChanged(doc, changes, name);
            return status;
        }
        public TransactionStatus RollBack() => RollBack(options);
        public TransactionStatus RollBack(FailureHandlingOptions o)
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started yet.");
            UndoTo(doc, mark);
            doc.openTransaction = null;
            doc.pending = new ChangeSet();
            return status = TransactionStatus.RolledBack;
        }
        internal static void UndoTo(Document doc, int mark)
        {
            for (int i = doc.undo.Count - 1; i >= mark; i--) doc.undo[i]();
            doc.undo.RemoveRange(mark, doc.undo.Count - mark);
        }
        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class SubTransaction : IDisposable
    {
        readonly Document doc;
        int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        public SubTransaction(Document document) { doc = document; }
        public bool IsValidObject => true;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public TransactionStatus Start()
        {
            if (doc.openTransaction == null) throw new Exceptions.InvalidOperationException("A sub-transaction can only be active inside an open Transaction.");
            mark = doc.undo.Count;
            return status = TransactionStatus.Started;
        }
        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            return status = TransactionStatus.Committed;
        }
        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            Transaction.UndoTo(doc, mark);
            return status = TransactionStatus.RolledBack;
        }
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }

    public class TransactionGroup : IDisposable
    {
        readonly Document doc;
        string name;
        internal int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        public TransactionGroup(Document document) : this(document, "Group") { }
        public TransactionGroup(Document document, string name) { doc = document; this.name = name; }
        public bool IsValidObject => true;
        public string GetName() => name;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public TransactionStatus Start(string n) { name = n; return Start(); }
        public TransactionStatus Start()
        {
            if (doc.openTransaction != null) throw new Exceptions.InvalidOperationException("A transaction group cannot be started while a transaction is open.");
            mark = doc.undo.Count;
            doc.openGroups.Add(this);
            return status = TransactionStatus.Started;
        }
        TransactionStatus End(TransactionStatus s)
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction group has not been started.");
            if (doc.openTransaction != null) throw new Exceptions.InvalidOperationException("A transaction inside the group is still open.");
            doc.openGroups.Remove(this);
            doc.groupTxMarks.RemoveAll(m => m >= mark);
            if (s == TransactionStatus.RolledBack) Transaction.UndoTo(doc, mark);
            else if (doc.openGroups.Count == 0) doc.PushHistory(mark);
            return status = s;
        }
        public TransactionStatus Commit() => End(TransactionStatus.Committed);
        public TransactionStatus RollBack() => End(TransactionStatus.RolledBack);
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor preprocessor;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor p) { preprocessor = p; return this; }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureSeverity { None = 0, Warning = 1, Error = 2, DocumentCorruption = 3 }

    public class FailuresAccessor
    {
        readonly List<FailureMessageAccessor> messages = new List<FailureMessageAccessor>();
        internal FailuresAccessor(Document doc) { Document = doc; }
        public Document Document { get; }
        public IList<FailureMessageAccessor> GetFailureMessages() => messages;
        public IList<FailureMessageAccessor> GetFailureMessages(FailureSeverity s) => messages.Where(m => m.GetSeverity() == s).ToList();
        public void DeleteWarning(FailureMessageAccessor m) => messages.Remove(m);
        public void ResolveFailure(FailureMessageAccessor m) => messages.Remove(m);
        public FailureSeverity GetSeverity() => messages.Count == 0 ? FailureSeverity.None : messages.Max(m => m.GetSeverity());
    }

    public partial class FailureMessageAccessor
    {
        internal FailureSeverity severity;
        internal string description;
        public FailureSeverity GetSeverity() => severity;
        public string GetDescriptionText() => description;
    }

    // ---- dynamic model update ----
    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid guid) { AddInId = addInId; Guid = guid; }
        public AddInId AddInId { get; }
        public Guid Guid { get; }
        public override bool Equals(object obj) => obj is UpdaterId u && u.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
    }

    public class AddInId
    {
        public AddInId(Guid guid) { GUID = guid; }
        public Guid GUID { get; }
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        UpdaterId GetUpdaterId();
        ChangePriority GetChangePriority();
        string GetUpdaterName();
        string GetAdditionalInformation();
    }

    /// <summary>
    /// Carries only the modified ids that RunUpdaters gathers; Revit's UpdaterData also gives the
    /// added and deleted ids and can be asked whether a given change type triggered the updater.
    /// </summary>
    public class UpdaterData
    {
        readonly Document doc;
        readonly List<ElementId> modified;
        internal UpdaterData(Document doc, List<ElementId> modified) { this.doc = doc; this.modified = modified; }
        public Document GetDocument() => doc;
        public ICollection<ElementId> GetModifiedElementIds() => modified;
    }

    public static class UpdaterRegistry
    {
        class Registration
        {
            internal IUpdater Updater; public Document Doc; public bool Enabled = true; public bool Optional;
            internal readonly List<KeyValuePair<ElementFilter, ChangeType>> Triggers = new List<KeyValuePair<ElementFilter, ChangeType>>();
        }
        // one registry per thread: a host session (and each test) registers and commits on its own thread
        [ThreadStatic] static List<Registration> perThread;
        static List<Registration> registrations => perThread ?? (perThread = new List<Registration>());
        internal static void Reset() => registrations.Clear();
        static Registration Find(UpdaterId id) => registrations.FirstOrDefault(r => r.Updater.GetUpdaterId().Equals(id));

        public static void RegisterUpdater(IUpdater updater) => RegisterUpdater(updater, null, false);
        public static void RegisterUpdater(IUpdater updater, bool isOptional) => RegisterUpdater(updater, null, isOptional);
        public static void RegisterUpdater(IUpdater updater, Document doc) => RegisterUpdater(updater, doc, false);
        public static void RegisterUpdater(IUpdater updater, Document doc, bool isOptional)
        {
            if (Find(updater.GetUpdaterId()) != null) throw new Exceptions.ArgumentException("The updater is already registered.");
            registrations.Add(new Registration { Updater = updater, Doc = doc, Optional = isOptional });
        }
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) =>
            (Find(id) ?? throw new Exceptions.ArgumentException("The updater is not registered.")).Triggers.Add(new KeyValuePair<ElementFilter, ChangeType>(filter, change));
        /// <summary>
        /// The document argument is dropped, so the trigger matches changes in any document the
        /// updater is registered for, where Revit limits the trigger to that document.
        /// </summary>
        public static void AddTrigger(UpdaterId id, Document doc, ElementFilter filter, ChangeType change) => AddTrigger(id, filter, change);
        public static void AddTrigger(UpdaterId id, Document doc, ICollection<ElementId> ids, ChangeType change) => AddTrigger(id, new ElementIdSetFilter(ids), change);

        // each matching updater runs once, on the elements its triggers select among the changes
        internal static void RunUpdaters(Document doc, ChangeSet changes)
        {
            foreach (var r in registrations.Where(r => r.Enabled && (r.Doc == null || r.Doc == doc)).OrderBy(r => r.Updater.GetChangePriority()).ToList())
            {
                var modified = r.Triggers.SelectMany(t => changes.modified.Where(kv => t.Value.Matches(kv.Value)).Select(kv => doc.GetElement(new ElementId(kv.Key))).Where(e => e != null && t.Key.PassesElement(e)))
                    .Select(e => e.Id).Distinct().ToList();
                if (modified.Count > 0) r.Updater.Execute(new UpdaterData(doc, modified));
            }
        }
    }
}
