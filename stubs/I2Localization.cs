// Stand-in for I2 Localization (I2.Loc): reads the terms from the game's terms file, Resources/I2Terms.csv
// (a key column, then one column a language).
using System;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        // English is the default language; nothing switches it.
        const string CurrentLanguage = "English";

        public static string GetTermTranslation(string term) {
            var rows = Resources.Load<TextAsset>("I2Terms").text.Split('\n').Select(line => line.TrimEnd('\r').Split(',')).ToList();
            int column = Array.IndexOf(rows[0], CurrentLanguage);
            return rows.FirstOrDefault(row => row[0] == term)?[column];
        }
    }
}
