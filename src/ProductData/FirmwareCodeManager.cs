/*
 * Holds firmware code records read from a JSON tree and indexes each record twice, by its fwk
 * string and by its dslv version string, so callers can look one up either way. The constructor
 * and AddValues read every child of the head's "FWC" node into a FirmwareCode, and GetJson writes
 * the key-indexed records back under a new "FWC" node in the same shape, so its output can be
 * passed to AddValues again. FirmwareCode also checks a supplied MD5 hex string against its own
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace LanreTra.ProductData
{
    public class FirmwareCodeManager
    {
        /// <summary>
        /// Records by fwk value; the version map below holds the same record objects, indexed by
        /// dslv, and the delete methods remove a record from both.
        /// </summary>
        Dictionary<string, FirmwareCode> _codesByKey;
        Dictionary<string, FirmwareCode> _codesByVersion;

        public FirmwareCodeManager(JsonValue head)
        {
            _codesByKey = new Dictionary<string, FirmwareCode>();
            _codesByVersion = new Dictionary<string, FirmwareCode>();
            // A null head is accepted: the null-conditional call in AddValues leaves both maps
            // empty.
            AddValues(head);
        }
        /// <summary>
        /// Can be called again to merge more records: an incoming record replaces any earlier one
        /// with the same fwk and, separately, any earlier one with the same dslv. Example: reading
        /// A (fwk "a", dslv "1") then B (fwk "b", dslv "1") keeps both in the key map but only B
        /// under version "1". A record missing fwk or dslv has a null key, and the dictionary calls
        /// throw ArgumentNullException on it.
        /// </summary>
        public void AddValues(JsonValue head)
        {
            JsonValue codes = head?.GetSubValue("FWC");
            if (codes != null)
            {
                foreach (JsonValue codeValue in codes.SubValues)
                {
                    FirmwareCode code = new FirmwareCode(codeValue);
                    // Removing first lets the Add below succeed, since Dictionary.Add throws on a
                    // key that is already present.
                    if (_codesByKey.ContainsKey(code.FwKey))
                    {
                        _codesByKey.Remove(code.FwKey);
                    }
                    _codesByKey.Add(code.FwKey, code);

                    if (_codesByVersion.ContainsKey(code.DslVersion))
                    {
                        _codesByVersion.Remove(code.DslVersion);
                    }
                    _codesByVersion.Add(code.DslVersion, code);
                }
            }
        }
        /// <summary>
        /// Returns null, not an exception, when no record has this fwk value.
        /// </summary>
        public FirmwareCode GetCodeForFwKey(string fwKey)
        {
            if (_codesByKey.ContainsKey(fwKey))
            {
                return _codesByKey[fwKey];
            }
            return null;
        }
        /// <summary>
        /// Removes the record from both maps; returns false and changes nothing when fwKey is
        /// unknown.
        /// </summary>
        public bool DeleteCodeForFwKey(string fwKey)
        {
            if (_codesByKey.ContainsKey(fwKey))
            {
                string version = _codesByKey[fwKey].DslVersion;
                if (_codesByVersion.ContainsKey(version))
                {
                    _codesByVersion.Remove(version);
                }

                _codesByKey.Remove(fwKey);

                return true;
            }
            return false;
        }
        public FirmwareCode GetCodeForVersion(string version)
        {
            if (_codesByVersion.ContainsKey(version))
            {
                return _codesByVersion[version];
            }
            return null;
        }
        public bool ContainsVerion(string version)
        {
            return _codesByVersion.ContainsKey(version);
        }
        /// <summary>
        /// Same effect as DeleteCodeForFwKey: the record leaves both maps and true is returned, or
        /// false with no change for an unknown key.
        /// </summary>
        public bool RemoveCodeForKey(string key)
        {
            if (_codesByKey.ContainsKey(key))
            {
                string version = _codesByKey[key].DslVersion.ToString();
                if (_codesByVersion.ContainsKey(version))
                {
                    _codesByVersion.Remove(version);
                }
                _codesByKey.Remove(key);
                return true;
            }
            return false;
        }
        public JsonValue GetJson()
        {
            JsonValue head = new JsonValue();
            JsonValue codes = new JsonValue
            {
                Name = "FWC"
            };
            // Only records still in the key map are written, each once, in the dictionary's
            // enumeration order.
            foreach (FirmwareCode code in _codesByKey.Values)
            {
                codes.AddSubValue(code.GetJson());
            }
            head.AddSubValue(codes);
            return head;
        }
    }
    /// <summary>
    /// Read-only record of one firmware code; each field is set once in the constructor and stays 0
    /// or null when its JSON entry is absent.
    /// </summary>
    public class FirmwareCode
    {
        readonly int _key;
        readonly string _fwKey;
        readonly int _format;
        readonly string _blVersion;
        readonly string _blCode;
        readonly string _bllCode;
        readonly string _dslVersion;
        readonly string _dslCode;

        public FirmwareCode(JsonValue value)
        {
            JsonValue item = value.GetSubValue("k");
            if (item != null)
            {
                // Convert.ToInt32 on a string throws FormatException for non-numeric text and
                // gives 0 for a null string.
                _key = Convert.ToInt32(item.Value);
            }
            item = value.GetSubValue("fwk");
            if (item != null)
            {
                _fwKey = item.Value;
            }
            item = value.GetSubValue("fmt");
            if (item != null)
            {
                _format = Convert.ToInt32(item.Value);
            }
            item = value.GetSubValue("blv");
            if (item != null)
            {
                _blVersion = item.Value;
            }
            item = value.GetSubValue("blc");
            if (item != null)
            {
                _blCode = item.Value;
            }
            item = value.GetSubValue("bllc");
            if (item != null)
            {
                _bllCode = item.Value;
            }
            item = value.GetSubValue("dslv");
            if (item != null)
            {
                _dslVersion = item.Value;
            }
            item = value.GetSubValue("dslc");
            if (item != null)
            {
                _dslCode = item.Value;
            }
        }

        #region Getters/Setters
        public int Key
        {
            get { return _key; }
        }

        public string FwKey
        {
            get { return _fwKey; }
        }

        public int Format
        {
            get { return _format; }
        }
        public string BlVersion
        {
            get { return _blVersion; }
        }
        public string BlCode
        {
            get { return _blCode; }
        }
        public string BllCode
        {
            get { return _bllCode; }
        }
        public string DslVersion
        {
            get { return _dslVersion; }
        }
        public string DslCode
        {
            get { return _dslCode; }
        }
        #endregion

        /// <summary>
        /// Builds blCode, A, blVersion, A, bllCode, A, dslVersion, B, dslCode in that order (A and
        /// B being the two separator strings below), hashes its ASCII bytes with MD5 and compares
        /// the 32-character lowercase hex result to hash. Null fields add nothing to the string,
        /// and non-ASCII characters become '?' before hashing, so both change the result.
        /// </summary>
        public bool CheckHash(string hash)
        {
            using (MD5 md5 = MD5.Create())
            {
                string conjuctionA = "<HASH_CONJUNCTION_A>", conjuctionB = "<HASH_CONJUNCTION_B>";
                byte[] data = md5.ComputeHash(
                                Encoding.ASCII.GetBytes(_blCode + conjuctionA
                                + _blVersion + conjuctionA + _bllCode + conjuctionA
                                + _dslVersion + conjuctionB + _dslCode));

                StringBuilder sBuilder = new StringBuilder();

                for (int i = 0; i < data.Length; i++)
                {
                    // The x2 format gives two lowercase hex digits per byte, e.g. 10 becomes "0a"
                    // and 255 becomes "ff".
                    sBuilder.Append(data[i].ToString("x2"));
                }
                // Equals is ordinal and case-sensitive, so an uppercase hex string never matches.
                return sBuilder.ToString().Equals(hash);
            }
        }

        /// <summary>
        /// Writes each field under the short name the constructor reads, so a record survives a
        /// round trip; the node's own name, e.g. "FW7" for key 7, is not read back.
        /// </summary>
        public JsonValue GetJson()
        {
            JsonValue code = new JsonValue
            {
                Name = "FW" + _key.ToString()
            };
            code.AddSubValue(new JsonValue { Name = "k", Value = _key.ToString() });
            code.AddSubValue(new JsonValue { Name = "fwk", Value = _fwKey });
            code.AddSubValue(new JsonValue { Name = "fmt", Value = _format.ToString() });
            code.AddSubValue(new JsonValue { Name = "blv", Value = _blVersion });
            code.AddSubValue(new JsonValue { Name = "blc", Value = _blCode });
            code.AddSubValue(new JsonValue { Name = "bllc", Value = _bllCode });
            code.AddSubValue(new JsonValue { Name = "dslv", Value = _dslVersion });
            code.AddSubValue(new JsonValue { Name = "dslc", Value = _dslCode });
            return code;
        }
    }
}
