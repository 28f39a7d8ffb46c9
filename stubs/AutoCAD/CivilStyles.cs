// Stand-in for the Civil 3D styles: named style objects kept in the drawing, one dictionary per
// kind under the named objects dictionary entry "AECC_STYLES". A kind that holds no style yet
// gets a "Standard" one when first asked for, as a new drawing's template would give it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        public StylesRoot Styles => new StylesRoot(Database);
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    public abstract class StyleBase : DBObject
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
    }

    public class StyleCollectionBase : IEnumerable<ObjectId>
    {
        private readonly Database db;
        private readonly string kind;
        private readonly Type type;
        internal StyleCollectionBase(Database db, string kind, Type type) { this.db = db; this.kind = kind; this.type = type; }

        private DBDictionary Dictionary
        {
            get
            {
                var root = (DBDictionary)db.NamedObjectsDictionaryId.GetObject(OpenMode.ForRead);
                if (!root.Contains("AECC_STYLES")) root.SetAt("AECC_STYLES", new DBDictionary());
                var all = (DBDictionary)root.GetAt("AECC_STYLES").GetObject(OpenMode.ForRead);
                if (!all.Contains(kind)) all.SetAt(kind, new DBDictionary());
                var dict = (DBDictionary)all.GetAt(kind).GetObject(OpenMode.ForRead);
                if (dict.Count == 0) Add(dict, "Standard");
                return dict;
            }
        }
        private ObjectId Add(DBDictionary dict, string name)
        {
            var style = (StyleBase)Activator.CreateInstance(type, true);
            style.Name = name;
            return dict.SetAt(name, style);
        }
        /// <summary>
        /// The dictionary's SetAt replaces an entry that has the same name, so adding a name that
        /// is already present swaps in a fresh style here, unlike Civil 3D, whose Add throws an
        /// ArgumentException when that name is already taken.
        /// </summary>
        public ObjectId Add(string name) => Add(Dictionary, name);
        public bool Contains(string name) => Dictionary.Contains(name);
        public int Count => Dictionary.Count;
        public ObjectId this[int index] => this.ElementAt(index);
        public ObjectId this[string name] => Dictionary.GetAt(name);
        public void Remove(string name) => Dictionary.Remove(name);
        public IEnumerator<ObjectId> GetEnumerator() => Dictionary.Select(e => e.Value).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StylesRoot
    {
        private readonly Database db;
        internal StylesRoot(Database db) { this.db = db; }
        public AlignmentStyleCollection AlignmentStyles => new AlignmentStyleCollection(db);
        public MarkerStyleCollection MarkerStyles => new MarkerStyleCollection(db);
        public ProfileStyleCollection ProfileStyles => new ProfileStyleCollection(db);
        public ProfileViewStyleCollection ProfileViewStyles => new ProfileViewStyleCollection(db);
        public ProfileViewBandSetStyleCollection ProfileViewBandSetStyles => new ProfileViewBandSetStyleCollection(db);
        public SurfaceStyleCollection SurfaceStyles => new SurfaceStyleCollection(db);
        public PipeStyleCollection PipeStyles => new PipeStyleCollection(db);
        public StructureStyleCollection StructureStyles => new StructureStyleCollection(db);
        public FeatureLineStyleCollection FeatureLineStyles => new FeatureLineStyleCollection(db);
        public PointStyleCollection PointStyles => new PointStyleCollection(db);
        public LabelSetStylesRoot LabelSetStyles => new LabelSetStylesRoot(db);
        public LabelStylesRoot LabelStyles => new LabelStylesRoot(db);
    }

    public class LabelStylesRoot
    {
        private readonly Database db;
        internal LabelStylesRoot(Database db) { this.db = db; }
        public AlignmentLabelStylesRoot AlignmentLabelStyles => new AlignmentLabelStylesRoot(db);
    }

    public class AlignmentLabelStylesRoot
    {
        private readonly Database db;
        internal AlignmentLabelStylesRoot(Database db) { this.db = db; }
        public LabelStyleCollection StationOffsetLabelStyles => new LabelStyleCollection(db, "StationOffsetLabelStyles");
    }

    public class LabelSetStylesRoot
    {
        private readonly Database db;
        internal LabelSetStylesRoot(Database db) { this.db = db; }
        public AlignmentLabelSetStyleCollection AlignmentLabelSetStyles => new AlignmentLabelSetStyleCollection(db);
        public ProfileLabelSetStyleCollection ProfileLabelSetStyles => new ProfileLabelSetStyleCollection(db);
    }

    public class AlignmentStyle : StyleBase { }
    public class AlignmentStyleCollection : StyleCollectionBase { internal AlignmentStyleCollection(Database db) : base(db, "AlignmentStyles", typeof(AlignmentStyle)) { } }
    public class MarkerStyle : StyleBase { }
    public class MarkerStyleCollection : StyleCollectionBase { internal MarkerStyleCollection(Database db) : base(db, "MarkerStyles", typeof(MarkerStyle)) { } }
    public class ProfileStyle : StyleBase { }
    public class ProfileStyleCollection : StyleCollectionBase { internal ProfileStyleCollection(Database db) : base(db, "ProfileStyles", typeof(ProfileStyle)) { } }
    public class ProfileViewStyle : StyleBase { }
    public class ProfileViewStyleCollection : StyleCollectionBase { internal ProfileViewStyleCollection(Database db) : base(db, "ProfileViewStyles", typeof(ProfileViewStyle)) { } }
    public class ProfileViewBandSetStyle : StyleBase { }
    public class ProfileViewBandSetStyleCollection : StyleCollectionBase { internal ProfileViewBandSetStyleCollection(Database db) : base(db, "ProfileViewBandSetStyles", typeof(ProfileViewBandSetStyle)) { } }
    public class SurfaceStyle : StyleBase { }
    public class SurfaceStyleCollection : StyleCollectionBase { internal SurfaceStyleCollection(Database db) : base(db, "SurfaceStyles", typeof(SurfaceStyle)) { } }
    public class PipeStyle : StyleBase { }
    public class PipeStyleCollection : StyleCollectionBase { internal PipeStyleCollection(Database db) : base(db, "PipeStyles", typeof(PipeStyle)) { } }
    public class StructureStyle : StyleBase { }
    public class StructureStyleCollection : StyleCollectionBase { internal StructureStyleCollection(Database db) : base(db, "StructureStyles", typeof(StructureStyle)) { } }
    public class FeatureLineStyle : StyleBase { }
    public class FeatureLineStyleCollection : StyleCollectionBase { internal FeatureLineStyleCollection(Database db) : base(db, "FeatureLineStyles", typeof(FeatureLineStyle)) { } }
    public class PointStyle : StyleBase { }
    public class PointStyleCollection : StyleCollectionBase { internal PointStyleCollection(Database db) : base(db, "PointStyles", typeof(PointStyle)) { } }
    public class LabelStyle : StyleBase { }
    public class LabelStyleCollection : StyleCollectionBase { internal LabelStyleCollection(Database db, string kind) : base(db, kind, typeof(LabelStyle)) { } }
    public class AlignmentLabelSetStyle : StyleBase { }
    public class AlignmentLabelSetStyleCollection : StyleCollectionBase { internal AlignmentLabelSetStyleCollection(Database db) : base(db, "AlignmentLabelSetStyles", typeof(AlignmentLabelSetStyle)) { } }
    public class ProfileLabelSetStyle : StyleBase { }
    public class ProfileLabelSetStyleCollection : StyleCollectionBase { internal ProfileLabelSetStyleCollection(Database db) : base(db, "ProfileLabelSetStyles", typeof(ProfileLabelSetStyle)) { } }
}
