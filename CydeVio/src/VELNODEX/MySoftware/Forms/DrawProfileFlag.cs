namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// lp-DrawProfileFlags. The form of that name is DrawIntersectionMarkers: its designer is
    /// still titled "DrawProfileFlags" and its load handler is DrawProfileFlags_Load, so the
    /// command opens that form under the name it calls.
    /// </summary>
    public class DrawProfileFlag : DrawIntersectionMarkers
    {
    }
}
