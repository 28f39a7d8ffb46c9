// Stand-in for NetTopologySuite.IO.ShapeFile's writer (that package is not served here): the
// members the code calls, handing the features on to NetTopologySuite.IO.Esri.Shapefile, which
// writes the .shp, .shx and .dbf (a column per attribute of the first feature, its name cut to the
// ten characters a dBase column name holds, as the original header does).
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Features;
using NetTopologySuite.IO.Esri;

namespace NetTopologySuite.IO
{
    /// <summary>The dBase columns (attribute, column name and value type) and the number of records.</summary>
    public class DbaseFileHeader
    {
        public int NumRecords { get; set; }
        public IList<(string Attribute, string Name, Type Type)> Fields { get; } = new List<(string, string, Type)>();
    }

    public class ShapefileDataWriter
    {
        private readonly string path;
        public ShapefileDataWriter(string fileName) { path = fileName; }
        public DbaseFileHeader Header { get; set; }

        public static DbaseFileHeader GetHeader(IFeature feature, int count)
        {
            var header = new DbaseFileHeader { NumRecords = count };
            foreach (var name in feature.Attributes.GetNames())
                header.Fields.Add((name, name.Length > 10 ? name.Substring(0, 10) : name, feature.Attributes.GetType(name)));
            return header;
        }

        /// <summary>Writes the features; each must hold the header's attributes.</summary>
        public void Write(IEnumerable<IFeature> features)
        {
            var list = features.ToList();
            var header = Header ?? GetHeader(list[0], list.Count);
            if (header.NumRecords != list.Count)
                throw new ArgumentException("The header counts " + header.NumRecords + " records, not " + list.Count + ".");
            var columns = list.Select(f =>
            {
                var table = new AttributesTable();
                foreach (var field in header.Fields) table.Add(field.Name, f.Attributes[field.Attribute]);
                return (IFeature)new Feature(f.Geometry, table);
            }).ToList();
            Shapefile.WriteAllFeatures(columns, path);
        }
    }
}
