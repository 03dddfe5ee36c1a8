global using Brarevel.Translations;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Brarevel.Translations
{
    // The game's text, looked up by term ("Panels/Common/Term/Add"). The texts are a JSON object
    // of term to text in Resources/Translations; a term with no text reads as the term itself.
    // Most files use the class without a using, hence the global using above.
    public static class Translation
    {
        [Serializable]
        public struct KeyWordReplacement
        {
            public string key;
            public string value;
        }

        static Dictionary<string, string> texts;

        static Dictionary<string, string> Texts
        {
            get
            {
                if (texts == null)
                {
                    TextAsset asset = Resources.Load<TextAsset>("Translations");
                    texts = (asset != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text) : null) ?? new Dictionary<string, string>();
                }

                return texts;
            }
        }

        public static bool Has(string term)
        {
            return term != null && Texts.ContainsKey(term);
        }

        // With arguments the term is a format first: Get("Lures/{0}/Name", "Trout").
        public static string Get(string term, params object[] args)
        {
            if (args != null && args.Length > 0)
            {
                term = string.Format(term, args);
            }

            string text;
            return term != null && Texts.TryGetValue(term, out text) ? text : term;
        }

        // A list is one text with a line for each item.
        public static string[] GetTranslationList(string term)
        {
            return Get(term).Split('\n');
        }
    }
}
