using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>
/// Text style helpers (written for the build: missing from the first commit).
/// </summary>
public static class qacText
{
    /// <summary>Adds the text style (font file, height) to the active drawing unless it exists; the stand-in keeps no oblique angle or width factor.</summary>
    public static void CreateTextStyle(string name, string font, double height, double oblique, double widthFactor)
    {
        var db = Application.DocumentManager.MdiActiveDocument.Database;
        using (Application.DocumentManager.MdiActiveDocument.LockDocument())
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var table = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
            if (!table.Has(name))
            {
                var style = new TextStyleTableRecord { Name = name, FileName = font, TextSize = height };
                table.UpgradeOpen();
                table.Add(style);
                tr.AddNewlyCreatedDBObject(style, true);
            }
            tr.Commit();
        }
    }

    /// <summary>The text style of that name in the active drawing, or ObjectId.Null.</summary>
    public static ObjectId GetTextStyleIDbyName(string name)
    {
        var db = Application.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var table = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
            return table.Has(name) ? table[name] : ObjectId.Null;
        }
    }
}
