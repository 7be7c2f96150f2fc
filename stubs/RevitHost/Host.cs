// Stand-in for Revit.exe's add-in side: loads a RevitAddIns manifest, starts its applications (printing each result and
// the ribbon built), opens a model through the RevitAPI stand-in, runs external commands answering their prompts from
// the pick queue, prints what they did, and shuts the applications down. Tests drive it through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.RevitAddIns;
using RevitAPIUI;
using W = Autodesk.Windows;

namespace RevitHost
{
    public class Host
    {
        readonly List<(RevitAddInApplication Entry, IExternalApplication App, UIControlledApplication UIApp)> started = new List<(RevitAddInApplication, IExternalApplication, UIControlledApplication)>();
        readonly List<(string Assembly, string ClassName)> commands = new List<(string, string)>();

        public Host(TextWriter output = null)
        {
            UIHost.Reset();
            UIHost.Out = output ?? Console.Out;
            Application = new Application();
            ControlledApplication = new ControlledApplication(Application);
            UIApplication = new UIApplication(Application);
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
            UIFrameworkServices.QuickAccessToolBarService.UndoRedoHandler = UndoRedo;
        }

        // Revit's Undo button: undoes the last committed transactions of the active document; Redo is not kept.
        static void UndoRedo(bool undo, int count)
        {
            if (!undo || UIHost.ActiveDocument == null) { Out.WriteLine("[Redo] not available"); return; }
            try { Out.WriteLine("[Undo] " + UIHost.ActiveDocument.HostUndo(count) + " transaction(s)"); }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) { Out.WriteLine("[Undo] not possible: " + ex.Message); }
        }

        public Application Application { get; }
        public ControlledApplication ControlledApplication { get; }
        public UIApplication UIApplication { get; }
        public Document Document { get => UIHost.ActiveDocument; set => UIHost.ActiveDocument = value; }
        public string Message { get; private set; }
        public IDictionary<string, Result> StartupResults { get; } = new Dictionary<string, Result>();
        static TextWriter Out => UIHost.Out;

        public IDictionary<string, Result> Start(string manifestPath)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(manifestPath));
            RevitAddInManifest manifest = AddInManifestUtility.GetRevitAddInManifest(manifestPath);
            foreach (RevitAddInCommand c in manifest.AddInCommands) commands.Add((Path.Combine(dir, c.Assembly), c.FullClassName));
            foreach (RevitAddInApplication a in manifest.AddInApplications)
            {
                Result result;
                var uiapp = new UIControlledApplication(ControlledApplication, new AddInId(a.AddInId));
                IExternalApplication app = null;
                try
                {
                    app = (IExternalApplication)Activator.CreateInstance(Load(Path.Combine(dir, a.Assembly)).GetType(a.FullClassName, true));
                    started.Add((a, app, uiapp));
                    result = app.OnStartup(uiapp);
                }
                catch (Exception ex)
                {
                    Out.WriteLine("[Application] " + a.FullClassName + (app == null ? " failed to load: " : " threw ") + Text(ex));
                    result = Result.Failed;
                }
                StartupResults[a.FullClassName] = result;
                Out.WriteLine("[Application] " + a.FullClassName + " OnStartup: " + result);
            }
            PrintRibbon();
            return StartupResults;
        }

        public Document OpenModel(string path)
        {
            Document doc = UIApplication.OpenAndActivateDocument(path).Document;
            Out.WriteLine("[Model] " + path);
            return doc;
        }

        public Result Run(string className, params string[] picks) => Run((IExternalCommand)Activator.CreateInstance(FindCommand(className)), picks);

        public Result Run(IExternalCommand command, params string[] picks)
        {
            UIHost.Enqueue(picks);
            string className = command.GetType().FullName;
            Out.WriteLine("[Command] " + className);
            string message = string.Empty;
            Result result;
            Document?.HostChanges.Reset();
            try
            {
                result = command.Execute(new ExternalCommandData(UIApplication), ref message, new ElementSet());
            }
            catch (Exception ex) when (Inner(ex) is Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                result = Result.Cancelled;
            }
            catch (Exception ex)
            {
                Out.WriteLine("[Command] " + className + " threw " + Inner(ex));
                result = Result.Failed;
            }
            // Raised external events run here, straight after the command returns, while Revit
            // runs them on a later idle cycle. Tests can therefore read their effects as soon as
            // Run returns.
            UIHost.RunRaisedEvents(UIApplication);
            Message = message;
            Out.WriteLine("Result: " + result);
            if (!string.IsNullOrEmpty(message)) Out.WriteLine("Message: " + message);
            PrintChanges();
            return result;
        }

        void PrintChanges()
        {
            if (Document == null) return;
            foreach (Element e in Document.HostChanges.Added) Out.WriteLine("Added: " + e.Describe());
            foreach (Element e in Document.HostChanges.Modified) Out.WriteLine("Changed: " + e.Describe());
            foreach (Element e in Document.HostChanges.Deleted) Out.WriteLine("Deleted: " + e.Describe());
        }

        public void Shutdown()
        {
            foreach (var (entry, app, uiapp) in started)
            {
                Result result;
                try { result = app.OnShutdown(uiapp); }
                catch (Exception ex) { Out.WriteLine("[Application] " + entry.FullClassName + " threw " + Text(ex)); result = Result.Failed; }
                Out.WriteLine("[Application] " + entry.FullClassName + " OnShutdown: " + result);
            }
            started.Clear();
            AppDomain.CurrentDomain.AssemblyResolve -= Resolve;
        }

        Type FindCommand(string className)
        {
            // Revit runs only commands named in an add-in manifest or bound to a ribbon push
            // button. This stub also takes any type of that name from an assembly already loaded,
            // so a command can run without being declared.
            foreach (var (assembly, name) in commands.Concat(RibbonButtons().Select(b => (b.AssemblyName, b.ClassName))))
                if (name == className) return Load(assembly).GetType(className, true);
            Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(x => x != null);
            return t ?? throw new ArgumentException("No external command " + className + " in the manifest, the ribbon or the loaded assemblies.");
        }

        static IEnumerable<PushButton> RibbonButtons() =>
            W.ComponentManager.Ribbon.Tabs.SelectMany(t => t.Panels).SelectMany(p => p.Source.Items)
                .SelectMany(i => i is W.RibbonListButton l ? (IEnumerable<W.RibbonItem>)l.Items : new[] { i }).Select(i => i.Tag).OfType<PushButton>();

        public static void PrintRibbon()
        {
            foreach (W.RibbonTab tab in W.ComponentManager.Ribbon.Tabs)
            {
                Out.WriteLine("Tab " + tab.Title);
                foreach (W.RibbonPanel panel in tab.Panels)
                {
                    Out.WriteLine("  Panel " + panel.Source.Title);
                    foreach (W.RibbonItem item in panel.Source.Items) PrintItem(item, "    ");
                }
            }
        }

        static void PrintItem(W.RibbonItem item, string indent)
        {
            if (item is W.RibbonSeparator) { Out.WriteLine(indent + "---"); return; }
            string kind = item.Tag is RibbonItem r ? r.ItemType.ToString() : item.GetType().Name;
            string target = item.Tag is PushButton b ? " -> " + Path.GetFileName(b.AssemblyName) + " " + b.ClassName : "";
            Out.WriteLine(indent + kind + " " + item.Text + target);
            if (item is W.RibbonListButton list) foreach (W.RibbonItem sub in list.Items) PrintItem(sub, indent + "  ");
        }

        static readonly Dictionary<string, Assembly> loaded = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
        static Assembly Load(string path)
        {
            path = Path.GetFullPath(path);
            if (!loaded.TryGetValue(path, out Assembly a)) loaded[path] = a = Assembly.LoadFrom(path);
            return a;
        }

        // Dependencies of the add-in are looked up next to the assemblies already loaded from the manifest.
        static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            string file = new AssemblyName(args.Name).Name + ".dll";
            string hit = loaded.Keys.Select(p => Path.Combine(Path.GetDirectoryName(p), file)).FirstOrDefault(File.Exists);
            return hit == null ? null : Load(hit);
        }

        static Exception Inner(Exception ex) => ex is TargetInvocationException t && t.InnerException != null ? Inner(t.InnerException) : ex;
        static string Text(Exception ex) => Inner(ex).GetType().FullName + ": " + Inner(ex).Message;
    }
}
