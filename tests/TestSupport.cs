// What several test classes share: the data files, models written on the fly, commands run on the host, windows
// answered while a run shows them, and the shipped databases put back after a test writes them.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalleNia.CloudFamily.Utils;
using Xunit;

internal static class TestSupport
{
    /// <summary>The file name under tests/Data/area.</summary>
    public static string Data(string area, string name) => Path.Combine(SourceDir(), "Data", area, name);

    private static string SourceDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

    /// <summary>A point given in millimetres.</summary>
    public static XYZ Mm(double x, double y, double z) => new XYZ(x / 304.8, y / 304.8, z / 304.8);

    /// <summary>Opens a model given in the stand-in's model format, without the host.</summary>
    public static Document ModelFrom(string text)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
    }

    /// <summary>The curve's connector at the point.</summary>
    public static Connector At(MEPCurve curve, XYZ point) =>
        curve.ConnectorManager.Connectors.Cast<Connector>().Single(c => c.Origin.IsAlmostEqualTo(point));

    /// <summary>Runs the command on the host's model with the picks queued; it must succeed. Returns what it added.</summary>
    public static IList<Element> Added(RevitHost.Host host, IExternalCommand command, params string[] picks)
    {
        Assert.Equal(Result.Succeeded, host.Run(command, picks));
        return host.Document.HostChanges.Added;
    }

    /// <summary>Until disposed, act is done on each shown form of type T whenever WinForms idles (a dialog's modal loop idles too).</summary>
    public static IDisposable OnOpenForms<T>(Action<T> act) where T : Form
    {
        EventHandler idle = (s, e) =>
        {
            foreach (T form in Application.OpenForms.OfType<T>().ToList())
                if (form.IsHandleCreated && !form.Disposing) act(form);
        };
        Application.Idle += idle;
        return new Undo(() => Application.Idle -= idle);
    }

    /// <summary>Until disposed, each message box or question shown is closed.</summary>
    public static IDisposable DialogsClosed() => OnOpenForms<Form>(f => f.Close());

    /// <summary>The shipped database of settings and history, Data/材料定额.db.</summary>
    public static string MaterialDb => Path.Combine(Product.DataLocation, "材料定额.db");

    /// <summary>Copies the shipped databases a test writes; disposing puts the copies back.</summary>
    public static IDisposable DatabasesKept(params string[] dbs)
    {
        foreach (string db in dbs) File.Copy(db, db + ".bak", true);
        return new Undo(() =>
        {
            SQLiteConnection.ClearAllPools();
            foreach (string db in dbs)
            {
                File.Copy(db + ".bak", db, true);
                File.Delete(db + ".bak");
            }
        });
    }

    private sealed class Undo : IDisposable
    {
        private readonly Action undo;
        public Undo(Action undo) => this.undo = undo;
        public void Dispose() => undo();
    }
}
