namespace NorriLix.DesignConnect
{
    /// <summary>
    /// What Model.SearchForPipe found for a row: the pipe's handle ("" when none matched) and the
    /// dash suffix its End MH carried (missing from the first commit; written for it).
    /// </summary>
    public class PipeSearchResult
    {
        public string PipeHandleStr { get; set; }
        public string DashSuffix { get; set; }
    }
}
