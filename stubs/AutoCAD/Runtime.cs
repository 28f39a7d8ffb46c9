// Stand-in for the CAD host's runtime namespace: command attributes, classes and errors.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPaperSpace = 8, Session = 0x200000, NoHistory = 0x40, DocExclusiveLock = 0x4000 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : System.Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(globalName) { Flags = flags; }
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : this(globalName) { GroupName = groupName; Flags = flags; }
        /// <summary>
        /// The localized name id is dropped here, so this stub's attribute has no LocalizedNameId
        /// property, unlike the host's attribute, which keeps it.
        /// </summary>
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags) : this(groupName, globalName, flags) { }
        public string GlobalName { get; }
        public string GroupName { get; }
        public CommandFlags Flags { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class CommandClassAttribute : System.Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public abstract class DisposableWrapper : MarshalByRefObject, IDisposable
    {
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// This stub only marks the wrapper as disposed; the host's wrapper also releases the
        /// native object behind it.
        /// </summary>
        public virtual void Dispose() { IsDisposed = true; }
    }

    public class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type type) => RXClass.Of(type);
    }

    public class RXClass
    {
        private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        private RXClass(Type type) { Type = type; }
        internal Type Type { get; }
        public string Name => "AcDb" + Type.Name;
        /// <summary>
        /// Both names come straight from the .NET type name, so DBText gives "DBTEXT" and
        /// BlockReference "BLOCKREFERENCE" here, where the host gives "TEXT" and "INSERT".
        /// </summary>
        public string DxfName => Type.Name.ToUpperInvariant();
        public static RXClass GetClass(Type type) => Of(type);
        internal static RXClass Of(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out var c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }
        public bool IsDerivedFrom(RXClass other) => other.Type.IsAssignableFrom(Type);
        public override string ToString() => Name;
    }

    public enum ErrorStatus
    {
        OK = 0, NotApplicable, InvalidInput, KeyNotFound, DuplicateRecordName, WasErased, UnknownHandle, FileNotFound,
        InvalidExtents, InvalidSymbolTableName, NullObjectId, NotInDatabase, WrongObjectType, InvalidIndex, OutOfRange,
        UserBreak, LockViolation, FileAccessErr, DuplicateKey, NotImplementedYet, OnLockedLayer,
    }

    /// <summary>The host's progress bar: display only.</summary>
    public class ProgressMeter : DisposableWrapper
    {
        public void Start(string displayString) { }
        public void SetLimit(int max) { }
        public void MeterProgress() { }
        public void Stop() { }
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : this(errorStatus, "e" + errorStatus) { }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 0xC0, ByBlock = 0xC1, ByColor = 0xC2, ByAci = 0xC3, Foreground = 0xC5, None = 0xC8 }

    public class Color
    {
        public ColorMethod ColorMethod { get; private set; }
        public short ColorIndex { get; private set; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public static Color FromColorIndex(ColorMethod method, short index) =>
            new Color { ColorMethod = method, ColorIndex = method == ColorMethod.ByLayer ? (short)256 : method == ColorMethod.ByBlock ? (short)0 : index };
        public static Color FromRgb(byte red, byte green, byte blue) => new Color { ColorMethod = ColorMethod.ByColor, Red = red, Green = green, Blue = blue, ColorIndex = 256 };
        public static Color FromColor(System.Drawing.Color color) => FromRgb(color.R, color.G, color.B);
        /// <summary>
        /// Only FromRgb sets the channels, so an index, ByLayer or ByBlock colour gives black here,
        /// whereas the host maps an index colour to its palette colour.
        /// </summary>
        public System.Drawing.Color ColorValue => System.Drawing.Color.FromArgb(Red, Green, Blue);
        public override string ToString() => ColorMethod == ColorMethod.ByColor ? $"{Red},{Green},{Blue}" : ColorIndex.ToString();
        public override bool Equals(object obj) => obj is Color c && c.ColorMethod == ColorMethod && c.ColorIndex == ColorIndex && c.Red == Red && c.Green == Green && c.Blue == Blue;
        public override int GetHashCode() => ColorIndex;
    }
}
