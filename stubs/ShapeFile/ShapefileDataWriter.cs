// Stand-in for NetTopologySuite.IO.ShapeFile's writer (that package is not served here): the
// members the code calls, handing the features on to NetTopologySuite.IO.Esri.Shapefile, which
// writes the .shp, .shx and .dbf (a column per attribute of the first feature).
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Features;
using NetTopologySuite.IO.Esri;

namespace NetTopologySuite.IO
{
    /// <summary>The dBase columns (attribute names and value types) and the number of records.</summary>
    public class DbaseFileHeader
    {
        public int NumRecords { get; set; }
        public IList<(string Name, Type Type)> Fields { get; } = new List<(string, Type)>();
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
                header.Fields.Add((name, feature.Attributes.GetType(name)));
            return header;
        }

        /// <summary>Writes the features; each must hold the header's columns.</summary>
        public void Write(IEnumerable<IFeature> features)
        {
            var list = features.ToList();
            if (Header != null && Header.NumRecords != list.Count)
                throw new ArgumentException("The header counts " + Header.NumRecords + " records, not " + list.Count + ".");
            Shapefile.WriteAllFeatures(list, path);
        }
    }
}
