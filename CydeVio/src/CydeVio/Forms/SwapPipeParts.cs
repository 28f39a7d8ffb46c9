namespace CydeVio.Forms
{
    /// <summary>
    /// lp-SwapPipeParts. The form that swaps pipes' part family and size is FindReplacePipeParts,
    /// so the command opens that form under the name it calls.
    /// </summary>
    public class SwapPipeParts : FindReplacePipeParts
    {
    }
}
