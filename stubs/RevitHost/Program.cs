// Stand-in for Revit.exe: a console host that loads the add-in manifest and runs its applications and commands.
// Usage: RevitHost.exe --addin FILE [--model FILE] [--pick P ...] [--run CLASS ...]; picks: "12" element, "12@x,y,z"
// element clicked at a point, "x,y,z" point, "x,y,z:x,y,z" rectangle (millimetres, as in the model file).
// Exit code 0 when every command succeeded. Nobody clicks under Xvfb: a WinForms message box is printed and closed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var addins = new List<string>();
            var runs = new List<string>();
            var picks = new List<string>();
            string model = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--addin": addins.Add(args[++i]); break;
                    case "--model": model = args[++i]; break;
                    case "--run": runs.Add(args[++i]); break;
                    case "--pick": while (i + 1 < args.Length && !args[i + 1].StartsWith("--")) picks.Add(args[++i]); break;
                    default: Console.Error.WriteLine("unknown argument " + args[i] + "\nusage: RevitHost.exe --addin FILE [--model FILE] [--pick P ...] [--run CLASS ...]"); return 2;
                }
            }
            var host = new Host();
            Application.Idle += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    object text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box);
                    Console.WriteLine("[MessageBox] " + box.Text + " " + text);
                    box.Close();
                }
            };
            foreach (string addin in addins) host.Start(addin);
            if (model != null) host.OpenModel(model);
            RevitAPIUI.UIHost.Enqueue(picks.ToArray());
            bool ok = true;
            foreach (string run in runs) ok &= host.Run(run) == Result.Succeeded;
            host.Shutdown();
            return ok ? 0 : 1;
        }
    }
}
