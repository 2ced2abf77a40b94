using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace LanreTra
{
    /// <summary>
    /// The key/value store of a settings file. Components put their values in with StoreSetting
    /// and take them out with LoadSetting; the keys are English setting titles, the values plain
    /// text (numbers in invariant culture).
    /// <para>
    /// Text form (Write/Read): one property per line, <c>key=value</c>, in insertion order. In
    /// both key and value a backslash is written as <c>\\</c>, '=' as <c>\=</c>, CR as <c>\r</c>
    /// and LF as <c>\n</c>; no other character is changed. The first '=' not preceded by a
    /// backslash ends the key. For example the key "A=B" with the value "1,2 (*)" followed by a
    /// new line is written as <c>A\=B=1,2 (*)\n</c>.
    /// </para>
    /// </summary>
    public class Props
    {
        /// <summary>
        /// Values by key
        /// </summary>
        private readonly Dictionary<string, string> _values;

        /// <summary>
        /// Keys in the order they were first set
        /// </summary>
        private readonly List<string> _names;

        /// <summary>
        /// An empty store
        /// </summary>
        public Props()
        {
            _values = new Dictionary<string, string>();
            _names = new List<string>();
        }

        /// <summary>
        /// Set a property. A key already present keeps its place in the order and gets the new value.
        /// </summary>
        /// <param name="name">key</param>
        /// <param name="value">value</param>
        public void SetProperty(string name, string value)
        {
            if (!_values.ContainsKey(name))
                _names.Add(name);
            _values[name] = value;
        }

        /// <summary>
        /// Set a whole number property, written in invariant culture (e.g. "-12").
        /// </summary>
        /// <param name="name">key</param>
        /// <param name="value">value</param>
        public void SetProperty(string name, int value)
        {
            SetProperty(name, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Set a number property, written in invariant culture with the shortest text that reads back
        /// to the same double: a whole number has no decimal part ("12", not "12.0"), so
        /// Int32.Parse and GetInt read it; 1.5 is written "1.5".
        /// </summary>
        /// <param name="name">key</param>
        /// <param name="value">value</param>
        public void SetProperty(string name, double value)
        {
            SetProperty(name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The value of a property
        /// </summary>
        /// <param name="name">key</param>
        /// <returns>the value, or null when the key is missing</returns>
        public string GetProperty(string name)
        {
            string value;
            if (_values.TryGetValue(name, out value))
                return value;
            return null;
        }

        /// <summary>
        /// The value of a number property as an int: reads what SetProperty(int) and
        /// SetProperty(double) wrote; a value with a fraction is rounded to the nearest int (halves to even).
        /// </summary>
        /// <param name="name">key</param>
        /// <returns>the value</returns>
        /// <exception cref="KeyNotFoundException">the key is missing</exception>
        /// <exception cref="FormatException">the value is not a number</exception>
        public int GetInt(string name)
        {
            string value = GetProperty(name);
            if (value == null)
                throw new KeyNotFoundException("No property '" + name + "'");
            return Convert.ToInt32(double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Remove a property; a missing key is ignored.
        /// </summary>
        /// <param name="name">key</param>
        public void RemoveProperty(string name)
        {
            if (_values.Remove(name))
                _names.Remove(name);
        }

        /// <summary>
        /// The keys in the order they were first set
        /// </summary>
        /// <returns>the keys</returns>
        public IEnumerable<string> GetPropertyNames()
        {
            return _names.AsReadOnly();
        }

        /// <summary>
        /// Write every property as one <c>key=value</c> line (see the class comment for the escaping).
        /// </summary>
        /// <param name="w">where to write</param>
        public void Write(TextWriter w)
        {
            foreach (string name in _names)
            {
                w.Write(Escape(name));
                w.Write('=');
                w.WriteLine(Escape(_values[name]));
            }
        }

        /// <summary>
        /// Read the properties that Write wrote, in the same order.
        /// </summary>
        /// <param name="r">where to read</param>
        /// <returns>the properties</returns>
        /// <exception cref="FormatException">a line has no unescaped '=' or a bad escape</exception>
        public static Props Read(TextReader r)
        {
            Props props = new Props();
            string line;
            int lineNumber = 0;

            while ((line = r.ReadLine()) != null)
            {
                lineNumber++;
                int separator = FindSeparator(line);
                if (separator < 0)
                    throw new FormatException("Line " + lineNumber + " has no '='");
                props.SetProperty(Unescape(line.Substring(0, separator), lineNumber),
                                  Unescape(line.Substring(separator + 1), lineNumber));
            }
            return props;
        }

        /// <summary>
        /// Escape '\\', '=', CR and LF
        /// </summary>
        private static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '=': sb.Append("\\="); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The index of the first '=' that is not escaped, or -1
        /// </summary>
        private static int FindSeparator(string line)
        {
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '\\')
                    i++;        // skip the escaped character
                else if (line[i] == '=')
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Undo Escape
        /// </summary>
        private static string Unescape(string s, int lineNumber)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\')
                {
                    sb.Append(s[i]);
                    continue;
                }
                if (++i == s.Length)
                    throw new FormatException("Line " + lineNumber + " ends in a lone '\\'");
                switch (s[i])
                {
                    case '\\': sb.Append('\\'); break;
                    case '=': sb.Append('='); break;
                    case 'r': sb.Append('\r'); break;
                    case 'n': sb.Append('\n'); break;
                    default: throw new FormatException("Line " + lineNumber + " has the unknown escape '\\" + s[i] + "'");
                }
            }
            return sb.ToString();
        }
    }
}
