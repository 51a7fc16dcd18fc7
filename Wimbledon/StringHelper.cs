using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Wimbledon
{
    /// <summary>
    /// Content folders and the reading of tuning files.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// The content root beside the program, with a trailing separator.
        /// </summary>
        public static string Home
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Content") + "/"; }
        }

        /// <summary>
        /// The folder of textures loaded by name.
        /// </summary>
        public static string Textures2D
        {
            get { return Home + "Textures/"; }
        }

        public static string Backslash
        {
            get { return "\\"; }
        }

        /// <summary>
        /// The values of a tuning file: its lines, trimmed, without blank lines and lines that
        /// start with "//".
        /// </summary>
        public static List<string> GetVariables(string path)
        {
            return File.ReadAllLines(WimbledonGlobal.NormalisePath(path))
                .Select(l => l.Trim())
                .Where(l => l.Length > 0 && !l.StartsWith("//"))
                .ToList();
        }
    }
}
