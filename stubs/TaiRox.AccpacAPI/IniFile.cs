// Stand-in: a small working replacement for IniFile from the maker's API library, which is not
// published. It reads and writes a plain INI file; section and key names compare without case.
using System;
using System.Collections.Generic;
using System.IO;

namespace TaiRox.AccpacAPI
{
    /// <summary>
    /// One INI file. Every call reads the file again, and every change writes it back whole, so
    /// lines that are not touched are kept as they are.
    /// </summary>
    public class IniFile
    {
        public IniFile(string path)
        {
            _path = path;
        }

        #region Methods

        /// <summary>
        /// The value of the key, or an empty string when the file, section or key is missing.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            List<string> lines = ReadLines();
            int idx = FindKey(lines, section, key, out _);
            if (idx < 0)
            {
                return string.Empty;
            }
            return lines[idx].Substring(lines[idx].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Sets the key, creating the file, the section and the key as needed.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int idx = FindKey(lines, section, key, out int sectionEnd);
            string line = key + "=" + value;
            if (idx >= 0)
            {
                lines[idx] = line;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, line);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            File.WriteAllLines(_path, lines);
        }

        /// <summary>
        /// Removes the key alone; the rest of the section stays.
        /// </summary>
        public void DeleteKey(string section, string key)
        {
            List<string> lines = ReadLines();
            int idx = FindKey(lines, section, key, out _);
            if (idx >= 0)
            {
                lines.RemoveAt(idx);
                File.WriteAllLines(_path, lines);
            }
        }

        #endregion

        #region Helper Functions

        private List<string> ReadLines()
        {
            return File.Exists(_path) ? new List<string>(File.ReadAllLines(_path)) : new List<string>();
        }

        /// <summary>
        /// The line index of the key in the section, or -1. sectionEnd is the index just after the
        /// section's last non-blank line, or -1 when the section is missing.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = SameName(line.Substring(1, line.Length - 2), section);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                    continue;
                }
                if (!inSection || line.Length == 0)
                {
                    continue;
                }
                sectionEnd = i + 1;
                int eq = line.IndexOf('=');
                if (eq > 0 && SameName(line.Substring(0, eq), key))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool SameName(string a, string b)
        {
            return string.Equals(a.Trim(), b, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        private readonly string _path;
    }
}
