/*
 * A mutable JSON tree in which each node has a name, a string value, child nodes and a link to its
 * parent. ReadStringToJsonValue builds the tree from text using Newtonsoft's token reader. The
 * sub-value methods look up, update and remove children by name. WriteToFile and OutputToString
 * write the tree back out as JSON text, indented or compact. Writing runs entirely on the node it
 * was called on, so that node's whitespace setting governs the whole output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace LanreTra
{
    public class JsonValue
    {
        public enum DataTypes
	{
        NUM,
        BOOL,
        STR
    }
        /// <summary>
        /// Marks a node that is written with brackets instead of braces; ReadStringToJsonValue sets
        /// it for arrays.
        /// </summary>
        public bool Array;
        public bool _showWhitespace;
        public string Name;
        public string Value;
        /// <summary>
        /// Chooses how a leaf value is written. Parsed nodes are always STR, so NUM and BOOL take
        /// effect only when code sets them.
        /// </summary>
        public DataTypes DataType;
        private List<JsonValue> _subValues;
        public JsonValue Parent;
        /// <summary>
        /// Counts appends during one write; GetLine resets it to zero.
        /// </summary>
        int NumAppends;

        public List<JsonValue> SubValues
        {
            get { return _subValues; }
        }

        public override string ToString()
        {
            return Name;
        }

        public void AddSubValue(JsonValue val)
        {
            // A node cannot be added to itself. Otherwise the child's Parent is set, which the
            // parser relies on to climb back up when a container closes.
            if (val != this)
            {
                val.Parent = this;
                _subValues.Add(val);
            }
        }

        public void RemoveSubvalue(string name)
        {
            JsonValue rem = null;
            // Only the first child with the name is removed; later ones with the same name stay.
            foreach (JsonValue jv in _subValues)
            {
                if (jv.Name == name)
                {
                    rem = jv;
                    break;
                }
            }
            if (rem != null)
            {
                _subValues.Remove(rem);
            }
        }

        public void UpdateSubvalue(string name, string value)
        {
            JsonValue cur = null;
            // There is no break, so with repeated names the last match is the one updated.
            foreach (JsonValue jv in _subValues)
            {
                if (jv.Name == name)
                {
                    cur = jv;
                }
            }
            if (cur != null)
            {
                cur.Value = value;
            }
            else
            {
                // A new child is added to the list directly, so its Parent stays null.
                _subValues.Add(new JsonValue { Name = name, Value = value });
            }
        }

        public bool HasSubValue(string name)
        {
            foreach (JsonValue jv in _subValues)
            {
                if (jv.Name.Equals(name))
                {
                    return true;
                }
            }

            return false;
        }

        public JsonValue GetSubValue(string name)
        {
            foreach (JsonValue jv in _subValues)
            {
                if (jv.Name.Equals(name))
                {
                    return jv;
                }
            }

            return null;
        }

        public JsonValue()
        {
            Name = "";
            Value = "";
            DataType = DataTypes.STR;
            _subValues = new List<JsonValue>();
        }

        public void WriteToFile(string fileName, bool whitespace)
        {
            _showWhitespace = whitespace;
            string output = GetLine(this, 0, true);
            File.WriteAllText(fileName + ".json", output);
        }

        public string OutputToString(bool whitespace)
        {
            _showWhitespace = whitespace;
            return GetLine(this, 0, true);
        }

        /// <summary>
        /// Writes one node, and its children recursively, into the builder. A node with children is
        /// written as an optional name, then its bracket or brace on its own line, then its
        /// children one indent deeper, then the closing mark. A node without children is always
        /// written as a name-value pair, even when Array is set. lastItem suppresses the trailing
        /// comma on the last sibling.
        /// </summary>
        private void getLineSB(JsonValue value, int indentLevel, bool lastItem, StringBuilder line)
        {
            if (value.SubValues.Count > 0)
            {
                // The unnamed root is written as a bare brace. Names made only of digits are
                // written without quotes, so a child named 42 becomes 42: rather than "42":.
                if (value.Name.Length > 0)
                {
                    line.Append(Indent(indentLevel));
                    NumAppends++;
                    if (value.Name.All(char.IsDigit))
                    {
                        line.Append(value.Name + ":");
                    }
                    else
                    {
                        line.Append(JsonConvert.ToString(value.Name) + ":");
                    }
                    NumAppends++;
                    // The opening brace goes on the line after the name, at the same indent.
                    line.Append(newLine());
                    NumAppends++;
                }
                if (value.Array)
                {
                    line.Append(Indent(indentLevel) + "[" + newLine());
                }
                else
                {
                    line.Append(Indent(indentLevel) + "{" + newLine());
                }
                NumAppends++;
                for (int i = 0; i < value.SubValues.Count; i++)
                {
                    if (value.Array)
                    {
                        // Scalar items inside an array are written as their trimmed Value in quotes
                        // only. Their names and DataType are left out.
                        if (value.SubValues[i].SubValues.Count > 0)
                        {
                            getLineSB(value.SubValues[i], indentLevel + 1, (i == value.SubValues.Count - 1), line);
                        }
                        else
                        {
                            line.Append(Indent(indentLevel + 1));
                            NumAppends++;
                            line.Append(JsonConvert.ToString(value.SubValues[i].Value.Trim()));
                            NumAppends++;
                            if (i < value.SubValues.Count - 1)
                            {
                                line.Append(",");
                                NumAppends++;
                            }
                            line.Append(newLine());
                            NumAppends++;
                        }
                    }
                    else
                    {
                        getLineSB(value.SubValues[i], indentLevel + 1, (i == value.SubValues.Count - 1), line);
                    }
                }
                if (value.Array)
                {
                    line.Append(Indent(indentLevel) + "]");
                }
                else
                {
                    line.Append(Indent(indentLevel) + "}");
                }
                NumAppends++;
                if (!lastItem)
                {
                    line.Append(",");
                    NumAppends++;
                }
                line.Append(newLine());
                NumAppends++;
            }
            else
            {
                line.Append(Indent(indentLevel));
                NumAppends++;
                line.Append(JsonConvert.ToString(value.Name) + ":");
                NumAppends++;
                try
                {

                    // NUM values are re-formatted through a double with the invariant culture, so
                    // "1.50" is written as 1.5.
                    if (value.DataType == DataTypes.NUM)
                    {
                        line.Append(Convert.ToDouble(value.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                        NumAppends++;
                    }
                    else if (value.DataType == DataTypes.BOOL)
                    {
                        // BOOL values must already hold a number: "1" is written as 1, while
                        // "true" fails and falls to the catch.
                        line.Append(Convert.ToInt32(value.Value).ToString());
                        NumAppends++;
                    }
                    else
                    {
                        line.Append(JsonConvert.ToString(value.Value));
                        NumAppends++;
                    }
                }
                catch (Exception e)
                {
                    // Any value that will not convert is written as a quoted string instead.
                    line.Append(JsonConvert.ToString(value.Value));
                    NumAppends++;
                }
                if (!lastItem)
                {
                    line.Append(",");
                    NumAppends++;
                }
                NumAppends++;
                line.Append(newLine());
            }
        }

        private string GetLine(JsonValue value, int indentLevel, bool lastItem)
        {
            // Each write starts the counter afresh and builds the whole text in one StringBuilder.
            NumAppends = 0;
            StringBuilder line = new StringBuilder();
            getLineSB(value, indentLevel, lastItem, line);
            return line.ToString();
        }

        private string Indent(int num)
        {
            // With whitespace off, indents and line breaks are empty, which gives compact
            // single-line output.
            if (_showWhitespace)
            {
                return new string('\t', num);
            }
            else
            {
                return "";
            }
        }

        private string newLine()
        {
            if (_showWhitespace)
            {
                return "\r\n";
            }
            else
            {
                return "";
            }
        }

        public static JsonValue ReadFileToJsonValue(string file)
        {
            // An empty path, or a file that does not exist, gives null without any attempt to
            // read.
            if (file.Equals("") || !File.Exists(file))
            {
                return null;
            }

            return ReadStringToJsonValue(File.ReadAllText(file));
        }

        /// <summary>
        /// Builds the tree from Newtonsoft tokens. Every scalar is stored as a string Value with
        /// DataType STR, and Array is set on nodes read from arrays. Errors are written to the
        /// console and give null, as does text that ends before the root is closed.
        /// </summary>
        public static JsonValue ReadStringToJsonValue(string json)
        {
            JsonTextReader jr = new JsonTextReader(new StringReader(json));
            JsonValue output = null;
            JsonValue cur = null;
            // Holds the last property name until the next value or container uses it, then resets,
            // so array items get an empty name.
            string name = "";
            try
            {
                while (jr.Read())
                {
                    // Property names and scalars carry a Value, but container starts and ends do
                    // not. JSON nulls have no Value and no matching case, so they are skipped.
                    if (jr.Value != null)
                    {
                        if (jr.TokenType == JsonToken.PropertyName)
                        {
                            name = jr.Value.ToString();
                        }
                        else
                        {
                            if (cur == null)
                            {
                                // A scalar before any opening container, such as the text 5, is
                                // refused.
                                throw new Exception("Invalid Json File");
                            }
                            else
                            {
                                cur.AddSubValue(new JsonValue { Name = name, Value = jr.Value.ToString() });
                                name = "";
                            }
                        }
                    }
                    else
                    {

                        try
                        {
                            switch (jr.TokenType)
                            {
                                case JsonToken.StartObject:
                                case JsonToken.StartArray:
                                    {
                                        JsonValue newObj = new JsonValue();
                                        newObj.Name = name;
                                        newObj.Array = jr.TokenType == JsonToken.StartArray;
                                        name = "";
                                        // The first container becomes the root that is returned;
                                        // later ones hang under the current node.
                                        if (cur == null)
                                        {
                                            output = newObj;
                                        }
                                        else
                                        {
                                            cur.AddSubValue(newObj);
                                        }
                                        cur = newObj;
                                    }
                                    break;
                                case JsonToken.EndObject:
                                case JsonToken.EndArray:
                                    // Closing a container moves back to its parent, which reaches
                                    // null when the root closes.
                                    cur = cur.Parent;
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }
            return cur == null ? output : null;
        }
    }
}
