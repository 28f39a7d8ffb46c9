/*
 * Marks a property, field or parameter whose values come from a named provider, so analysis tools
 * can suggest them or check references against it. The constructor keeps the provider's name in
 * Name, and the Conditional attribute keeps the mark out of compiled metadata unless its symbol is
 * defined.
 */
using System;
using System.Diagnostics;

namespace CydeVio.Annotations
{
    /// <summary>
    /// Indicates that the marked symbol could gets its value from a source specified with a name.
    /// </summary>
    /// <example><code>
    /// const string titleId = "titleId";
    /// const string authorId = "authorId";
    ///   
    /// [ValueProvider(titleId)]
    /// public string Title { get; set; }
    /// 
    /// [ValueProvider(authorId)]
    /// public string Author { get; set; }
    /// 
    /// public string GetInfo() {
    ///   return Author + ": " + Title;
    /// }
    /// 
    /// void UseTypeMember() {
    ///   var t = new Test();
    ///   var title = t.Title; // Warning: The value of 'Title' can be referenced with 'titleId'
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field 
        | AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    public sealed class ValueProviderAttribute : Attribute
    {
        /// <summary>
        /// Gets name of the provider
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Initializes new instance of ValueProviderAttribute
        /// </summary>
        /// <param name="name">Specifies a name of the value provider</param>
        public ValueProviderAttribute([NotNull] string name)
        {
            // [NotNull] only informs analysis tools; this constructor stores the name with no
            // run-time null check, and the private setter keeps it fixed afterwards.
            Name = name;
        }
    }
}
