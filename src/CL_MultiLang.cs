/*
 * Stores the app's translated strings and its list of languages. The constructor indexes every
 * entry by its number and, when it has one, by its text id. Lookups then pick the text for
 * AppData.Instance.CurrentLanguage through MultiLangEntry, falling back to English. LoadLanguages
 * must run before the language lookups, since they scan the list it fills. Lookups for strings and
 * entries return a fallback rather than null when they miss.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LanreTra
{
    public class MultiLang
    {
        private Dictionary<int, MultiLangEntry> _entries;

        private Dictionary<string, MultiLangEntry> _entriesWithId;

        private List<CL_Language> _languages;

        private CL_Language _defaultLanguage;

        public List<CL_Language> Languages
        {
            get { return _languages; }
        }

        public CL_Language DefaultLanguage
        {
            get { return _defaultLanguage; }
        }

        public MultiLang(JsonValue json)
        {
            _entries = new Dictionary<int, MultiLangEntry>();
            _entriesWithId = new Dictionary<string, MultiLangEntry>();

            // Entries sit two levels down: each child of the root is a group, and the children of
            // each group are the entries.
            foreach (JsonValue jv in json.SubValues)
            {
                foreach (JsonValue jValue in jv.SubValues)
                {
                    MultiLangEntry entry = new MultiLangEntry(jValue);
                    // The first entry with a given id keeps it; later entries with the same id are
                    // reachable only by key.
                    if (entry.Id != null && entry.Id.Length > 0 && !_entriesWithId.ContainsKey(entry.Id))
                    {
                        _entriesWithId.Add(entry.Id, entry);
                    }
                    // Dictionary.Add throws on a repeated key, and entries without a "K" field all
                    // share key 0, so two such entries stop the load.
                    _entries.Add(entry.Key, entry);
                }
            }
        }

        public void LoadLanguages(JsonValue languages)
        {
            _languages = CL_Language.LoadAll(languages);
            // An empty list leaves the default language as it was, which is null on the first
            // load.
            if (_languages.Count > 0)
            {
                _defaultLanguage = _languages[0];
            }
        }

        public MultiLangEntry GetEntryForKey(int key)
        {
            if (_entries.ContainsKey(key))
            {
                return _entries[key];
            }
            else
            {
                // The placeholder is created on each call and not stored; its English text is
                // "UNKNOWN".
                return new MultiLangEntry(key, "", "UNKNOWN");
            }
        }

        public string GetStringForKey(int key)
        {
            if (_entries.ContainsKey(key))
            {
                return _entries[key].GetText();
            }
            else
            {
                return "";
            }
        }

        public MultiLangEntry GetEntryByID(string id)
        {
            if (_entriesWithId.ContainsKey(id))
            {
                return _entriesWithId[id];
            }
            else
            {
                // An unknown id yields an entry with key 0 whose English text is the id itself,
                // which matches the fallback in GetStringByID.
                return new MultiLangEntry(0, id, id);
            }
        }

        public string GetStringByID(string id)
        {
            if (_entriesWithId.ContainsKey(id))
            {
                return _entriesWithId[id].GetText();
            }
            else
            {
                return id;
            }
        }

        public string GetEnStringByID(string id)
        {
            if (_entriesWithId.ContainsKey(id))
            {
                // Throws KeyNotFoundException if the entry has no "en" text.
                return _entriesWithId[id].GetEnText();
            }
            else
            {
                return id;
            }
        }

        public CL_Language GetLanguageFromCode(string code)
        {
            foreach (CL_Language lang in _languages)
            {
                if (lang != null && lang.Code == code)
                {
                    return lang;
                }
            }

            // With no match this returns the default language, which is null if LoadLanguages
            // found none.
            return _defaultLanguage;
        }

        public CL_Language GetLanguageFromName(string name)
        {
            foreach (CL_Language lang in _languages)
            {
                if (lang.Name == name)
                {
                    return lang;
                }
            }

            return _defaultLanguage;
        }
    }

    public class MultiLangEntry
    {
        private int _key;
        private string _id;
        private Dictionary<string, string> _textMap;

        public MultiLangEntry(int key, string id, string enText)
        {
            _key = key;
            _id = id;
            _textMap = new Dictionary<string, string>();
            _textMap.Add("en", enText);
        }

        public MultiLangEntry(int key, string id, Dictionary<string, string> map)
        {
            _key = key;
            _id = id;
            _textMap = map;
        }

        /// <summary>
        /// Sub-values named "K" or "ID", in any letter case, set the key and the id. Every other
        /// name is taken as a language code mapped to its text, and a repeated code throws.
        /// </summary>
        public MultiLangEntry(JsonValue headValue)
        {
            _textMap = new Dictionary<string, string>();
            foreach (JsonValue jv in headValue.SubValues)
            {
                if (jv.Name.ToUpper().Equals("K"))
                {
                    _key = Convert.ToInt32(jv.Value);
                }
                else if (jv.Name.ToUpper().Equals("ID"))
                {
                    _id = jv.Value;
                }
                else
                {
                    _textMap.Add(jv.Name, jv.Value);
                }
            }
        }

        public int Key
        {
            get { return _key; }
        }

        public string Id
        {
            get { return _id; }
        }

        public string GetText()
        {
            return GetText(AppData.Instance.CurrentLanguage);
        }

        public string GetEnText()
        {
            return removePlaceholders(_textMap["en"]);
        }

        public string GetText(CL_Language lang)
        {
            // Falls back from the given language's code to "en", then to an empty string; a null
            // language goes straight to "en".
            if (lang != null && _textMap.ContainsKey(lang.Code))
            {
                return removePlaceholders(_textMap[lang.Code]);
            }
            else if (_textMap.ContainsKey("en"))
            {
                return removePlaceholders(_textMap["en"]);
            }
            else
            {
                return "";
            }
        }

        private string removePlaceholders(string str)
        {
            // Stored text encodes line breaks as "---n" and tabs as "---t", so "a---nb" becomes
            // "a", CRLF, "b".
            return str.Replace("---n", "\r\n").Replace("---t", "\t");
        }
    }
}
