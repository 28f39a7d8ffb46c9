/*
 * One report row: a record of any type plus its depth results keyed by name. The single-argument
 * constructor starts the results as an empty dictionary.
 */
using System.Collections.Generic;

namespace CydeVio.Model
{
    public class ReportRowsModel<T>
    {
        public T record { get; set; }
        public Dictionary<string, string> depthResults { get; set; }
        public ReportRowsModel(T record, Dictionary<string, string> depthResults)
        {
            this.record = record;
            this.depthResults = depthResults;
        }
        public ReportRowsModel(T record)
        {
            this.record = record;
            this.depthResults = new Dictionary<string, string>();
        }
    }
}
