// The runner: plays the CAD host's part. It loads the plug-ins, opens a drawing in the stand-in's
// JSON format, runs the commands of a script (answering their prompts and dialogs from it) and
// saves the drawing.
//   Host.exe <drawing.json> <script.scr> [<result.json>]
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace StandIn.Runner
{
    public static class Program
    {
        public static readonly string[] PlugIns = { "Common", "CydeVio", "NorriLix" };

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Host.exe <drawing.json> <script.scr> [<result.json>]");
                return 2;
            }
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            foreach (var name in PlugIns)
            {
                var path = Path.Combine(folder, name + ".dll");
                if (File.Exists(path)) StandIn.Host.Load(Assembly.LoadFrom(path));
            }
            var doc = StandIn.Host.Open(args[0]);
            StandIn.Host.Run(File.ReadAllText(args[1]));
            var result = args.Length > 2 ? args[2] : Path.ChangeExtension(args[0], ".result.json");
            doc.Database.SaveAs(result, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current);
            Console.WriteLine();
            Console.WriteLine("Saved " + result);
            return 0;
        }
    }
}
