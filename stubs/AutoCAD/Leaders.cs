// Stand-in for the host's multileaders: an MText content with its leader lines (the points they end at).
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum ContentType { NoneContent = 0, BlockContent = 1, MTextContent = 2, ToleranceContent = 3 }

    /// <summary>A multileader: its text (Contents, Location) and the points its leader lines end at (Vertices).</summary>
    public class MLeader : Entity, IHasSavedData
    {
        private readonly List<Point3d> ends = new List<Point3d>();
        private readonly Dictionary<int, double> arrowSizes = new Dictionary<int, double>();
        public ContentType ContentType { get; set; } = ContentType.MTextContent;
        [NotSaved] public MText MText { get; set; }
        public double TextHeight { get; set; } = 0.18;
        public string Contents { get => MText?.Contents ?? ""; set { if (MText == null) MText = new MText(); MText.Contents = value; } }
        public Point3d TextLocation { get => MText?.Location ?? Point3d.Origin; set { if (MText == null) MText = new MText(); MText.Location = value; } }
        /// <summary>Adds a leader line ending at the point; returns its index.</summary>
        public int AddLeaderLine(Point3d point) { ends.Add(point); return ends.Count - 1; }
        public Point3d GetFirstVertex(int leaderLineIndex) => ends[leaderLineIndex];
        public void SetArrowSize(int leaderLineIndex, double arrowSize) => arrowSizes[leaderLineIndex] = arrowSize;
        public double GetArrowSize(int leaderLineIndex) => arrowSizes.TryGetValue(leaderLineIndex, out var s) ? s : 0.18;
        internal override IEnumerable<Point3d> ExtentPoints => ends.Concat(new[] { TextLocation });
        public override void TransformBy(Matrix3d m)
        {
            for (int i = 0; i < ends.Count; i++) ends[i] = ends[i].TransformBy(m);
            if (MText != null) MText.TransformBy(m);
        }
        void IHasSavedData.Save(Newtonsoft.Json.Linq.JObject j) => j["leaders"] = new Newtonsoft.Json.Linq.JArray(ends.Select(p => new Newtonsoft.Json.Linq.JArray(p.X, p.Y, p.Z)));
        void IHasSavedData.Load(Newtonsoft.Json.Linq.JObject j, List<System.Action<Database>> links)
        {
            foreach (var p in j["leaders"] ?? new Newtonsoft.Json.Linq.JArray()) ends.Add(new Point3d(p.Select(x => (double)x).ToArray()));
        }
        void IHasSavedData.AddChild(DBObject child) { }
    }
}
