/*
 * Reads and writes settings in a text file of "[section]" headers and "key=value" lines, reading
 * the whole file as UTF-8 on every call, so nothing is cached between calls. Section and key names
 * match ignoring case and surrounding spaces. Read returns the first match, and Write rewrites the
 * whole file after changing or inserting one line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace dorvatra
{
    /// <summary>
    /// The program's settings file (dorvatra.ini in the program folder): lines "key=value"
    /// under "[section]" headers.
    /// </summary>
    public class IniFile
    {
        private readonly string fileName;

        public IniFile(string pFileName)
        {
            fileName = pFileName;
        }

        /// <summary>
        /// The value of key in section, or def when the file, the section or the key is missing.
        /// </summary>
        public string Read(string section, string key, string def = "")
        {
            string current = "";
            // A missing file gives def instead of an exception; Write creates the file.
            if (!File.Exists(fileName))
            {
                return def;
            }
            foreach (string raw in File.ReadAllLines(fileName, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A header switches the current section. Because current starts as "", key
                    // lines before any header are found by Read with section "".
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                // eq > 0 skips lines without '=' and lines that start with '=', such as those with
                // an empty key; "a = b" gives key "a".
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // The value is everything after the first '=', trimmed, so "k=a=b" returns
                    // "a=b".
                    return line.Substring(eq + 1).Trim();
                }
            }
            return def;
        }

        /// <summary>
        /// Sets key in section, adding the section or the key where they are missing.
        /// </summary>
        public void Write(string section, string key, string value)
        {
            List<string> lines = File.Exists(fileName) ? new List<string>(File.ReadAllLines(fileName, Encoding.UTF8)) : new List<string>();
            string current = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        // sectionEnd points just past the section's last non-empty line, so a new
                        // key lands after its last entry and before any blank separator lines.
                        sectionEnd = i + 1;
                    }
                    continue;
                }
                if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        // The replaced line takes the key as passed, dropping the file's original
                        // spacing and letter case.
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(fileName, lines, Encoding.UTF8);
                        return;
                    }
                    if (line.Length > 0)
                    {
                        sectionEnd = i + 1;
                    }
                }
            }
            // No matching header was found, so the section is appended at the end and the key goes
            // right after it.
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            File.WriteAllLines(fileName, lines, Encoding.UTF8);
        }
    }
}
