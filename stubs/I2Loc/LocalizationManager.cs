// Stand-in for I2 Localization's I2.Loc.LocalizationManager, reading a tab-separated terms file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string termsFile = Path.Combine(AppContext.BaseDirectory, "Terms.tsv");
        static List<string> languages, codes;
        static Dictionary<string, string[]> terms;
        static string current;

        public static string TermsFile
        {
            get => termsFile;
            set { termsFile = value; terms = null; }
        }

        static void Load()
        {
            if (terms != null) return;
            languages = new List<string>();
            codes = new List<string>();
            terms = new Dictionary<string, string[]>();
            if (!File.Exists(termsFile)) return;
            string[] lines = File.ReadAllLines(termsFile);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split('\t');
                if (i == 0)
                {
                    for (int c = 1; c < cells.Length; c++)
                    {
                        int b = cells[c].IndexOf('[');
                        languages.Add((b < 0 ? cells[c] : cells[c].Substring(0, b)).Trim());
                        codes.Add(b < 0 ? "" : cells[c].Substring(b + 1).TrimEnd(']', ' '));
                    }
                }
                else if (cells[0].Length > 0) terms[cells[0]] = cells;
            }
            if (current == null || !languages.Contains(current)) current = languages.Count > 0 ? languages[0] : null;
        }

        public static string CurrentLanguage
        {
            get { Load(); return current; }
            set { if (HasLanguage(value)) current = value; }
        }

        public static string CurrentLanguageCode
        {
            get { Load(); return current == null ? "" : codes[languages.IndexOf(current)]; }
        }

        public static bool HasLanguage(string language)
        {
            Load();
            return languages.Contains(language);
        }

        public static string GetTranslation(string term)
        {
            Load();
            int col = current == null ? -1 : languages.IndexOf(current) + 1;
            if (term == null || !terms.TryGetValue(term, out string[] cells)) return null;
            if (col >= cells.Length || cells[col].Length == 0) col = 1; // a missing translation falls back to the first language, as I2 does
            if (col >= cells.Length || cells[col].Length == 0) return null;
            return cells[col].Replace("\\n", "\n").Replace("\\t", "\t");
        }

        public static string GetCurrentDeviceLanguage()
        {
            CultureInfo c = CultureInfo.CurrentUICulture;
            while (!c.IsNeutralCulture && !Equals(c.Parent, CultureInfo.InvariantCulture) && !Equals(c, CultureInfo.InvariantCulture)) c = c.Parent;
            return Equals(c, CultureInfo.InvariantCulture) ? "English" : c.EnglishName;
        }
    }
}
