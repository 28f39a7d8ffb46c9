/*
 * Marks a method, constructor or delegate whose named parameter is a format string, so analysis
 * tools can check it against the remaining arguments; the Conditional attribute keeps the mark out
 * of metadata unless its symbol is defined.
 */
using System;
using System.Diagnostics;

namespace CydeVio.Annotations
{
    /// <summary>
    /// Indicates that the marked method takes a format string and the arguments to format with it.
    /// </summary>
    /// <example><code>
    /// foo("",
    ///   String.Format("") // Warning: Empty string used for string formatting 
    /// );
    /// </code></example>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Delegate)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// Initializes new instance of StringFormatMethodAttribute
        /// </summary>
        /// <param name="formatParameterName">Specifies which parameter of an annotated method should be treated as the format-string</param>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            // The name is stored exactly as passed; nothing checks that such a parameter exists.
            FormatParameterName = formatParameterName;
        }
        public string FormatParameterName { get; private set; }
    }
}
