using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// List helpers (written for the build: missing from the first commit).
/// </summary>
public static class qLsFunc
{
    /// <summary>The items joined with the separator.</summary>
    public static string qF_AggrStrLs(List<string> items, string separator) => string.Join(separator, items);

    /// <summary>Each grid row's cells as text (the new-row placeholder left out).</summary>
    public static List<List<string>> GetContentOfDataGridRow(ref DataGridView dg)
    {
        var rows = new List<List<string>>();
        foreach (DataGridViewRow r in dg.Rows)
        {
            if (r.IsNewRow) continue;
            var cells = new List<string>();
            foreach (DataGridViewCell c in r.Cells) cells.Add(c.Value == null ? "" : c.Value.ToString());
            rows.Add(cells);
        }
        return rows;
    }
}
