using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Wimbledon
{
    /// <summary>
    /// XML loading shared by the engine and the game.
    /// </summary>
    public static class WimbledonGlobal
    {
        /// <summary>
        /// Turns a path written with backslashes (single, doubled or leading) into one for this
        /// machine: every run of separators becomes one.
        /// </summary>
        public static string NormalisePath(string path)
        {
            string[] parts = path.Split('\\', '/');
            string joined = string.Join("/", parts.Where(p => p.Length > 0));
            return path.StartsWith("/") ? "/" + joined : joined;
        }

        /// <summary>
        /// Loads an XML file and returns its root element.
        /// </summary>
        public static XElement GetRootNode(string path)
        {
            return XDocument.Load(NormalisePath(path)).Root;
        }

        /// <summary>
        /// The first of the elements, or null when there are none.
        /// </summary>
        public static XElement FirstElement(IEnumerable<XElement> elements)
        {
            return elements.FirstOrDefault();
        }
    }
}
