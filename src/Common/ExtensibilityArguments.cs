/*
 * Parses a semicolon-separated list of key=value terms with Parse and rebuilds it with Format,
 * keeping the terms in their original order. The typed properties read and write fixed lowercase
 * keys in that list. Parse must run first, because it creates the list that every property uses.
 * Format on its own returns an empty string when nothing was parsed. For example
 * "Type=Dll;FileName=a.dll;flag" parses to type, filename and a bare flag, and formats back as
 * "type=Dll;filename=a.dll;flag".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Elmetor.Ops.Common
{
    class ExtensibilityArguments
    {
        /// <summary>
        /// Ordered list of pairs that allows duplicate keys. The order matters because Format
        /// writes the terms back exactly as stored.
        /// </summary>
        class ParsedAttributes : List<KeyValuePair<string, string>>
        {
            internal void Add(string name, string val)
            {
                base.Add(new KeyValuePair<string, string>(name, val));
            }

            internal void Set(string name, string val)
            {
                // A null or empty value is ignored, so a property setter can change a key but can
                // never remove or blank it.
                if (String.IsNullOrEmpty(val))
                {
                    return;
                }

                bool replaced = false;
                // Every entry with a matching key is replaced, not just the first, so duplicates
                // created by Parse all take the new value.
                for (int i=0; i < Count; i++)
                {
                    if (this[i].Key == name)
                    {
                        this[i] = new KeyValuePair<string, string>(name, val);
                        replaced = true;
                    }
                }
                if (!replaced)
                {
                    Add(name, val);
                }
            }

            internal string Find(string name)
            {
                string val = null;
                // The loop never breaks, so with duplicate keys the last match wins. A missing key
                // gives null.
                foreach (var p in this)
                {
                    if (p.Key == name)
                    {
                        val = p.Value;
                    }
                }
                return val;
            }
        }
        private ParsedAttributes _ParsedAttributes;

        internal string AppType
        {
            get { return _ParsedAttributes.Find("type"); }
            set { _ParsedAttributes.Set("type", value); }
        }

        internal string FileName
        {
            get { return _ParsedAttributes.Find("filename"); }
            set { _ParsedAttributes.Set("filename", value); }
        }

        internal string AppName
        {
            get { return _ParsedAttributes.Find("appname"); }
            set { _ParsedAttributes.Set("appname", value); }
        }

        internal string Script
        {
            get { return _ParsedAttributes.Find("script"); }
            set { _ParsedAttributes.Set("script", value); }
        }

        internal string Arg1
        {
            get { return _ParsedAttributes.Find("arg"); }
            set { _ParsedAttributes.Set("arg", value); }
        }

        internal string Function
        {
            get { return _ParsedAttributes.Find("function"); }
            set { _ParsedAttributes.Set("function", value); }
        }

        internal void Parse(string arguments)
        {
            _ParsedAttributes = new ParsedAttributes();

            foreach (string term in arguments.Split(';'))
            {
                // A term is split only when its '=' comes after the first character. A term that
                // starts with '=' or has none, including the empty term left by a trailing ';', is
                // stored whole with a null value.
                int    eqidx = term.IndexOf("=");
                if (eqidx > 0)
                {
                    // Keys are lowercased so that "FileName" matches the lowercase keys the
                    // properties use. The value keeps its case and any further '=', so "arg=a=b"
                    // gives the value "a=b".
                    string key = term.Substring(0, eqidx).ToLower();
                    string val = term.Substring(eqidx + 1);
                    _ParsedAttributes.Add(new KeyValuePair<string, string>(key, val));
                }
                else
                {
                    _ParsedAttributes.Add(new KeyValuePair<string, string>(term, null));
                }
            }
        }

        internal string Format()
        {
            if (_ParsedAttributes == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            bool semi = false;
            foreach (KeyValuePair<string, string> p in _ParsedAttributes)
            {
                if (semi)
                {
                    sb.Append(';');
                }
                semi = true;
                // A null value marks a bare term, which is written without '='. An empty value
                // from "arg=" is written back as "arg=".
                if (p.Value == null)
                {
                    sb.Append(p.Key);
                }
                else
                {
                    sb.AppendFormat("{0}={1}", p.Key, p.Value);
                }
            }
            return sb.ToString();
        }
    }
}
