namespace QuaviRen.Properties
{
    /// <summary>
    /// The QuaviRen settings the surface screens read (written for the build: the first commit had
    /// no settings file). Segment lengths and the offset are drawing units; qMaterialList is the
    /// material library file (empty: the per-user default, see qmsIO).
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default => defaultInstance;

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double qLinearSegment { get => (double)this["qLinearSegment"]; set => this["qLinearSegment"] = value; }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double qArchSegment { get => (double)this["qArchSegment"]; set => this["qArchSegment"] = value; }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0001")]
        public double qMathPrecision { get => (double)this["qMathPrecision"]; set => this["qMathPrecision"] = value; }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.2")]
        public double qOffsetSegment { get => (double)this["qOffsetSegment"]; set => this["qOffsetSegment"] = value; }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string qMaterialList { get => (string)this["qMaterialList"]; set => this["qMaterialList"] = value; }
    }
}
