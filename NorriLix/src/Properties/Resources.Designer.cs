namespace NorriLix.Properties {
    /// <summary>
    /// The images of the NorriLix screens (written for the build: missing from the first commit;
    /// each is a blank placeholder in Resources.resx).
    /// </summary>
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("NorriLix.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Control_SaveFileDialog => (System.Drawing.Bitmap)ResourceManager.GetObject("Control_SaveFileDialog");

        internal static System.Drawing.Bitmap save_16xLG => (System.Drawing.Bitmap)ResourceManager.GetObject("save_16xLG");

        internal static System.Drawing.Bitmap OpenFileDialog_692 => (System.Drawing.Bitmap)ResourceManager.GetObject("OpenFileDialog_692");

        internal static System.Drawing.Bitmap AddMark_10580 => (System.Drawing.Bitmap)ResourceManager.GetObject("AddMark_10580");

        internal static System.Drawing.Bitmap _112_DownArrowShort_Grey_16x16_72 => (System.Drawing.Bitmap)ResourceManager.GetObject("_112_DownArrowShort_Grey_16x16_72");

        internal static System.Drawing.Bitmap _112_UpArrowShort_Grey_16x16_72 => (System.Drawing.Bitmap)ResourceManager.GetObject("_112_UpArrowShort_Grey_16x16_72");

        internal static System.Drawing.Bitmap VSO_Remove_16x => (System.Drawing.Bitmap)ResourceManager.GetObject("VSO_Remove_16x");
    }
}
