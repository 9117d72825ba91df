/*
 * Keeps one player's progress counters and settings as a JSON string in PlayerPrefs under the
 * object's own key, and publishes the active copy through the static Instance. Load either adopts
 * the stored object or writes defaults, taking the language from the optional init data. Reset
 * wipes the stored entry and rebuilds it while keeping sound, music and language. SetNewLanguage
 * signals listeners and then saves.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{ 
    public static PlayerData _instance;

    public string key;

    public int levelNum;
    public int collectedParts;
    public int collectedNotes;
    public int collectedLotuses;

    public static PlayerData Instance{
        get { return _instance; }
        set{
            _instance = value;
        }
    }

    public float Sound = 0.5f;
    public float Music = 0.35f;

    public LanguageID language = LanguageID.EN;

    public bool showMessage_Parts = true;
    public bool showMessage_Lotuses = true;

    public PlayerData(string _key)
    {
        key = _key;
    }

    public void Init(InitPlayerData initData = null)
    {
        if (initData != null)
        {
            language = initData.defaultLanguage;
        }
    }

    /// <summary>
    /// The parameter is passed by ref because a successful read replaces the caller's object with
    /// the deserialized one, and later saves then use the key stored inside that JSON.
    /// </summary>
    public static void Load(ref PlayerData data, InitPlayerData initData = null)
    {
        //Check whether all of the data is already saved as PlayerData.
        string str = PlayerPrefs.GetString(data.key, "");
        // A missing key yields the empty default, so a first run takes the else branch and saves
        // at once, letting the next Load find stored data.
        if (str != null && str.Length > 0)
        {
            PlayerData d = JsonUtility.FromJson<PlayerData>(str);
            if (d == null)
            {
                //Data Was Corrupt or wrongly Labelled, So Init
                data.Init(initData);
                data.SaveData();
                Instance = data;
            }
            else
            {
                data = d;
                Instance = data;
            }
        }
        else
        {
            //init the data
            data.Init(initData);
            data.SaveData();
            //Attach PlayerData to this Instance
            Instance = data;
        }
    }

    public void SaveData()
    {
        string dataValue = JsonUtility.ToJson(this);
        PlayerPrefs.SetString(key, dataValue);
        PlayerPrefs.Save();
    }

    public static void Reset(ref PlayerData data, InitPlayerData initData = null)
    {
        // These values are captured because the new object starts from field defaults (0.5, 0.35
        // and EN or the init language), and Load saves those before they are restored.
        float oldSound = data.Sound;
        float oldMusic = data.Music;

        LanguageID oldLan = data.language;

        PlayerPrefs.DeleteKey(data.key);
        PlayerPrefs.Save();//commit
        data = new PlayerData(data.key);
        Load(ref data, initData);
        data.Sound = oldSound;
        data.Music = oldMusic;

        data.language = oldLan;
        data.SaveData();
    }

    public void SetNewLanguage(LanguageID newLanguage)
    {
        language = newLanguage;
        // Listeners are signalled before the save, so they see the new language in memory before
        // it is persisted.
        EventsManager.Instance.Send_SIGNAL(EventSignal.ChangeLanguage);
        SaveData();
    }

    [System.Serializable]
    public class InitPlayerData
    {
        public LanguageID defaultLanguage;
    }
}
