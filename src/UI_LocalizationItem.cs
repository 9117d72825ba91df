/*
 * Sets the TextMeshProUGUI beside it to the text of key in the player's language (EN without
 * PlayerData), or to the key itself where the table has no such key, so plain text passes through.
 * It refreshes when enabled and on the ChangeLanguage signal. The table is Localization.tsv: a key,
 * then one column a language in LanguageID order.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public class UI_LocalizationItem : MonoBehaviour
{
    public string key = "";

    private static Dictionary<string, string[]> table;

    private void OnEnable()
    {
        EventsManager.Instance.OnSignal += OnSignal;
        UpdateLocalizationData();
    }

    private void OnDisable()
    {
        EventsManager.Instance.OnSignal -= OnSignal;
    }

    private void OnSignal(EventSignal signal)
    {
        if (signal == EventSignal.ChangeLanguage)
        {
            UpdateLocalizationData();
        }
    }

    public void UpdateLocalizationData()
    {
        LanguageID language = PlayerData.Instance != null ? PlayerData.Instance.language : LanguageID.EN;
        GetComponent<TextMeshProUGUI>().text = Table.TryGetValue(key, out string[] texts) ? texts[(int)language] : key;
    }

    private static Dictionary<string, string[]> Table
    {
        get
        {
            if (table == null)
            {
                table = new Dictionary<string, string[]>();
                using var reader = new StreamReader(typeof(UI_LocalizationItem).Assembly.GetManifestResourceStream("Localization.tsv"));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] columns = line.Split('\t');
                    table[columns[0]] = columns[1..];
                }
            }
            return table;
        }
    }
}
