// Stand-in for the Ini class of System.Data.Ini: reads "[section]" and "key=value" lines (';' and '#' start comments).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Data.Ini
{
    public class Ini
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public Ini()
        {
        }

        public Ini(string path)
        {
            if (File.Exists(path))
                ReadLines(new List<string>(File.ReadAllLines(path)));
        }

        public void ReadLines(List<string> lines)
        {
            Dictionary<string, string> section = Section(string.Empty);
            foreach (string raw in lines)
            {
                string line = raw == null ? string.Empty : raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line.EndsWith("]", StringComparison.Ordinal))
                {
                    section = Section(line.Substring(1, line.Length - 2).Trim());
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0)
                    section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public int GetInt(string section, string key, int defaultValue)
        {
            Dictionary<string, string> values;
            string text;
            int value;
            if (m_sections.TryGetValue(section, out values) && values.TryGetValue(key, out text)
                && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            return defaultValue;
        }

        private Dictionary<string, string> Section(string name)
        {
            Dictionary<string, string> values;
            if (!m_sections.TryGetValue(name, out values))
            {
                values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                m_sections[name] = values;
            }
            return values;
        }
    }
}
