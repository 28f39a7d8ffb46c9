using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test opens a copy of the example drawing in the stand-in host, with its own home folder.</summary>
    public abstract class Drawing : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "qtest-" + Guid.NewGuid().ToString("N"));
        protected Database Db;
        protected static readonly string Settings = VELNODEX.MySoftware.PointSetup.SettingsPath;
        private readonly string saved;

        protected Drawing()
        {
            Directory.CreateDirectory(Folder);
            saved = File.Exists(Settings) ? File.ReadAllText(Settings) : null;
            File.Delete(Settings);
            Host.Load(typeof(ACPOintTools.AutoCADPoints).Assembly);
            OpenExample("points.json");
        }

        /// <summary>A file of the repository's example folder.</summary>
        protected static string ExampleFile(string name)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "example"))) root = Path.GetDirectoryName(root);
            return Path.Combine(root, "example", name);
        }

        /// <summary>Closes what is open and opens a copy of an example drawing in the test's folder.</summary>
        protected void OpenExample(string name)
        {
            Host.Reset();
            File.Copy(ExampleFile(name), InFolder(name), true);
            Db = Host.Open(InFolder(name)).Database;
        }

        protected string Run(params string[] lines) { Host.Run(string.Join("\n", lines)); return Host.Output; }
        protected string InFolder(string name) => Path.Combine(Folder, name);

        protected Entity[] ModelSpace() =>
            ((BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(Db).GetObject(OpenMode.ForRead)).Cast<ObjectId>().Select(id => (Entity)id.GetObject(OpenMode.ForRead)).ToArray();

        /// <summary>Adds the entity to model space and returns its handle.</summary>
        protected string Add(Entity e)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(Db), OpenMode.ForWrite);
                ms.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                tr.Commit();
            }
            return e.Handle.ToString();
        }

        /// <summary>
        /// Imports POINT blocks #21 (0,50) ELEV 50 and #22 (30,90) ELEV 55 with ImportStaElevCSV, which inserts
        /// them at Z = ELEV (a 10 % grade over 50 in plan), and returns their handles.
        /// </summary>
        protected string[] RaisedPair()
        {
            File.WriteAllLines(InFolder("raised.csv"), new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "21,0,50,0,0,50", "22,50,55,0,30,90" });
            Run("ImportStaElevCSV", InFolder("raised.csv"), "", "", "", "");
            return ModelSpace().OfType<BlockReference>().Skip(ModelSpace().OfType<BlockReference>().Count() - 2).Select(b => b.Handle.ToString()).ToArray();
        }

        protected static string Attribute(BlockReference br, string tag) =>
            br.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)id.GetObject(OpenMode.ForRead)).First(a => a.Tag == tag).TextString;

        protected void WriteSettings(string line)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Settings));
            File.WriteAllText(Settings, line + "\n");
        }

        public void Dispose()
        {
            Host.Reset();
            File.Delete(Settings);
            if (saved != null) File.WriteAllText(Settings, saved);
            Directory.Delete(Folder, true);
        }
    }
}
