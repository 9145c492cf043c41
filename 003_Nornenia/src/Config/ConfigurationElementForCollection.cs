using System.Configuration;

namespace Nornenia.Config
{
    /// <summary>
    /// Base class to encapsulate any arbitrary element for which configuration is desired.
    /// </summary>
    /// <remarks>
    /// <para>
    /// To define your own configuration element, derive from this class and
    /// implement the abstract method. (See the example below).
    /// </para>
    /// <para>
    /// You must also define the ConfigurationElementClass in the configSection which
    /// represents this element (only required once for each is sufficient).
    /// </para>
    ///
    /// <example>
    /// The following example shows how to create some sample elements.
    /// <code lang="c#">
    /// public class MyElementCollection : System.Collections.Generic.IEnumerable&lt;MyElement&gt;
    /// {
    ///     private readonly Dictionary&lt;long, MyElement&gt; elementCollection = new Dictionary&lt;long, MyElement&gt;();
    /// }
    /// public class MyElement : ConfigurationElementForCollection
    /// {
    ///     private long number = -1;
    /// 
    ///     /// <summary>
    ///     /// Implements base method to provide a unique key for our element.
    ///     /// </summary>
    ///     /// <returns>the <see cref="long" /></returns>
    ///     public override object GetElementKey()
    ///     {
    ///         return this.Number;
    ///     }
    /// 
    ///     private long Number
    ///     {
    ///         get
    ///         {
    ///             return this.number;
    ///         }
    ///     }
    /// }
    /// </code>
    ///
    ///
    /// </example>
    /// </remarks>
    public abstract class ConfigurationElementForCollection : ConfigurationElement
    {
        /// <summary>
        /// Must be implemented in any derived type of this class.
        /// </summary>
        /// <returns>A unique key for the element<see cref="object" /></returns>
        public abstract object GetElementKey();
    }
}
