/*
 * The rules, branches and error paths the jobs rest on: grid, collapse, poufs, keys and spikes in
 * level 1; screens, messages and localization; data, level flow and the library's edge cases.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game through the GameTest base: Start and Play feed named inputs such as "apply",
/// "left" or "wait 0.2", Host.Run and Host.Frame are given a time to advance, and Find, Obj, Place
/// and Cell locate objects and map them to integer grid cells. Most tests start a scene, act, then
/// assert on cells, flags, on-screen text or saved data. Saved data is checked by parsing the JSON
/// under the "player_data" PlayerPrefs key, so it checks what was written as well as the live
/// object. The validator, TaskStep, UI_Message, scaler and Localized tests build their components
/// by hand and never call Start.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Each row gives a start cell and a finish cell as (x, z).
    /// </summary>
    [Theory]
    [InlineData(5, 1, 9, 1)]
    [InlineData(8, 0, 13, 5)]
    [InlineData(2, 6, 5, 0)]
    [InlineData(10, 2, 13, 2)]
    [InlineData(0, 5, 8, 2)]
    public void PathLeadsCellByCellRoundWallsToTheFinish(int sx, int sz, int fx, int fz)
    {
        Start("apply");
        // Both points are cell centres (x + 0.5, z + 0.5), so flooring them on the next line maps
        // every path point back to its integer cell.
        List<Vector3> path = Find<Matrix>().SearchPath(new Vector3(sx + 0.5f, 0, sz + 0.5f), new Vector3(fx + 0.5f, 0, fz + 0.5f), true);
        List<(int x, int z)> cells = path.Select(p => (Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.z))).ToList();
        Assert.Equal((sx, sz), cells[0]);
        Assert.Equal((fx, fz), cells[^1]);
        // Each cell must be exactly one step from the previous one by Manhattan distance, so the
        // path never jumps or moves diagonally; for example, (5,1) to (6,1) gives 1 + 0 = 1.
        for (int i = 1; i < cells.Count; i++)
        {
            Assert.Equal(1, System.Math.Abs(cells[i].x - cells[i - 1].x) + System.Math.Abs(cells[i].z - cells[i - 1].z));
            // Column x = 7 is blocked except at z = 3, and (3,4) and (12,2) are blocked too. A
            // path from (5,1) to (9,1) must therefore cross x = 7 through (7,3).
            Assert.False(cells[i].x == 7 && cells[i].z != 3 || cells[i] == (3, 4) || cells[i] == (12, 2), "wall or gap at " + cells[i]);
        }
    }

    /// <summary>
    /// The marker counts as shown only when its local scale is exactly Vector3.one; any other scale
    /// counts as hidden. Only (5,3) shows it, while (4,3) and (6,3), one cell to either side, do
    /// not.
    /// </summary>
    [Theory]
    [InlineData(5, 3, true)]
    [InlineData(4, 3, false)]
    [InlineData(6, 3, false)]
    [InlineData(3, 5, false)]
    public void CollapseMarkerShowsOnlyTwoOpenCellsApart(int x, int z, bool shown)
    {
        Start("apply");
        Place(Reflection, x, z);
        // Lets the game update once the reflection has moved, before the marker's scale is read.
        Host.Run(0.1f);
        Assert.Equal(shown, Original.collapseMarker.transform.localScale == Vector3.one);
    }

    /// <summary>
    /// "wall" builds a bare collider on the wall layer; "pouf" clones the scene's pouf as the
    /// obstacle.
    /// </summary>
    [Theory]
    [InlineData("wall")]
    [InlineData("pouf")]
    public void BlockedPoufStaysAndThePlayerDoesNotPass(string blocker)
    {
        Start("apply", "down");
        Pouf pouf = Find<Pouf>();
        if (blocker == "wall")
        {
            GameObject wall = new GameObject("wall") { layer = Scenes.WallLayer };
            // A default unit box centred at y = 0.5 spans y 0 to 1, so it sits on the floor at the
            // placed cell.
            wall.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            Place(wall.transform, 1, 2);
        }
        else
        {
            Place(Object.Instantiate(pouf.gameObject).transform, 1, 2);
        }
        Host.Run(0.2f);
        Play("left");
        // The player stays at (3,2) and the pouf at (2,2) because the cell beyond the pouf, (1,2),
        // is occupied.
        Assert.Equal((3, 2), Cell(Original));
        Assert.Equal((2, 2), Cell(pouf));
    }

    [Fact]
    public void PoufBlockedByAPlayerStaysFreeAndIsPushedOnceTheWayIsClear()
    {
        Start("apply", "down");
        Pouf pouf = Find<Pouf>();
        GameObject other = new GameObject("other player") { layer = Scenes.PlayerLayer };
        other.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        Place(other.transform, 1, 2);
        Host.Run(0.2f);
        Play("left");
        // A player blocking the push leaves the pouf in place and without an Owner, so it is not
        // stuck to the pusher.
        Assert.Equal((2, 2), Cell(pouf));
        Assert.Null(pouf.Owner);
        Object.Destroy(other);
        // Once the blocker is destroyed, stepping away and back pushes the pouf on into (1,2).
        Play("right", "left");
        Assert.Equal((1, 2), Cell(pouf));
    }

    [Fact]
    public void MenuUpWrapsToLastAndOnlyAMovedMouseOverAnElementTakesFocus()
    {
        // Three ups from the start focus "language", and a fourth wraps round to "next_track".
        Start("up", "up", "up");
        Assert.Equal("language", Focus);
        Play("up");
        Assert.Equal("next_track", Focus);
        Play("mouse 400 440", "down", "wait 0.2");
        Assert.Equal("music", Focus);
        // Moving the mouse to a spot with no element leaves the focus on "music".
        Play("mouse 10 10");
        Assert.Equal("music", Focus);
    }

    /// <summary>
    /// Screens behave like a stack: hiding the newest one makes the previous one current again.
    /// Input stays on "ui" while any screen is current and goes back to "player" only when none is.
    /// </summary>
    [Fact]
    public void LastShownScreenIsCurrentAndInputReturnsToPlayerOnlyWhenNoneIsActive()
    {
        Start("apply");
        UI_NoteView note = LevelManager.main.noteView;
        UI_BookView book = LevelManager.main.bookView;
        note.ShowMessage("a", false);
        book.Show(new[] { new BookPage { text = "b" } });
        Assert.Same(book, UI_Screen_Base.currentScreen);
        book.Hide();
        Assert.Same(note, UI_Screen_Base.currentScreen);
        Assert.Equal("ui", LevelManager.currentInput);
        note.Hide();
        Assert.Null(UI_Screen_Base.currentScreen);
        Assert.Equal("player", LevelManager.currentInput);
    }

    [Fact]
    public void ForceCompleteFiresWhileUnfinishedAndCheckPassSkipsNullConditions()
    {
        Flag flag = new GameObject("flag").AddComponent<Flag>();
        // Null entries in conditions are skipped, so a step whose only condition is null passes.
        TaskStep step = new TaskStep { conditions = new TaskStep_Condition[] { null, flag } };
        Assert.False(step.CheckPass());
        flag.pass = true;
        Assert.True(step.CheckPass());
        Assert.True(new TaskStep { conditions = new TaskStep_Condition[] { null } }.CheckPass());
        bool seenComplete = true;
        // The listener records complete at the moment process_event fires, so false shows the
        // event fires before complete is set.
        step.process_event.AddListener(() => seenComplete = step.complete);
        step.ForceComplete();
        Assert.False(seenComplete);
        Assert.True(step.complete);
        Assert.Equal(1, flag.resets);
        // A second ForceComplete on a finished step does not reset the conditions again: resets
        // stays at 1.
        step.ForceComplete();
        Assert.Equal(1, flag.resets);
    }

    /// <summary>
    /// Typing three digits already yields "(123) "; digits past the tenth are dropped, as the last
    /// row shows.
    /// </summary>
    [Theory]
    [InlineData("123", "(123) ")]
    [InlineData("123456", "(123) 456-")]
    [InlineData("1234567890", "(123) 456-7890")]
    [InlineData("12345678901234", "(123) 456-7890")]
    public void PhoneMaskAddsBracketsSpaceAndHyphenAndStopsAtTenDigits(string typed, string expected)
    {
        TMPro.TMP_InputValidator validator = ScriptableObject.CreateInstance<TMPro.TMP_PhoneNumberValidator>();
        string text = "";
        int pos = 0;
        foreach (char ch in typed)
        {
            // Text and caret position are passed by ref, so the validator edits them in place as
            // an input field would.
            validator.Validate(ref text, ref pos, ch);
        }
        Assert.Equal(expected, text);
    }

    [Fact]
    public void ValidatorsRejectNonDigitsWithTheNullCharacter()
    {
        string text = "(1";
        int pos = 2;
        Assert.Equal('\0', ScriptableObject.CreateInstance<TMPro.TMP_PhoneNumberValidator>().Validate(ref text, ref pos, 'a'));
        Assert.Equal('\0', ScriptableObject.CreateInstance<TMPro.TMP_DigitValidator>().Validate(ref text, ref pos, '-'));
        // A rejected character returns '\0' and leaves the text and caret untouched.
        Assert.Equal(("(1", 2), (text, pos));
    }

    /// <summary>
    /// Rows cover no stored value, a valid record whose language 0 reads back as EN, and the
    /// literal "null". The first and last both fall back to level 0 and the default language RU.
    /// </summary>
    [Theory]
    [InlineData(null, 0, LanguageID.RU)]
    [InlineData("{\"key\":\"player_data\",\"levelNum\":2,\"language\":0}", 2, LanguageID.EN)]
    [InlineData("null", 0, LanguageID.RU)]
    public void LoadInitsNewOrCorruptDataAndKeepsStoredData(string stored, int level, LanguageID language)
    {
        if (stored != null)
        {
            PlayerPrefs.SetString("player_data", stored);
        }
        PlayerData data = new PlayerData("player_data");
        PlayerData.Load(ref data, new PlayerData.InitPlayerData { defaultLanguage = LanguageID.RU });
        Assert.Same(data, PlayerData.Instance);
        Assert.Equal((level, language), (data.levelNum, data.language));
        // In every case Load leaves parseable data under the key, so it writes back what it
        // initialised.
        Assert.NotNull(JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("player_data")));
    }

    [Fact]
    public void ResetClearsProgressButKeepsVolumesAndLanguage()
    {
        PlayerData data = new PlayerData("player_data") { levelNum = 2, collectedParts = 3, Sound = 0.1f, Music = 0.9f, language = LanguageID.RU };
        data.SaveData();
        PlayerData.Reset(ref data);
        // Reset zeroes levelNum and collectedParts but keeps Sound, Music and language, and saves
        // the result, as the next line reads level 0 back from PlayerPrefs.
        Assert.Equal((0, 0, 0.1f, 0.9f, LanguageID.RU), (data.levelNum, data.collectedParts, data.Sound, data.Music, data.language));
        Assert.Equal(0, JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("player_data")).levelNum);
    }

    /// <summary>
    /// The three trailing arguments are the value and the bounds. Rows show z must lie in 0..3 and
    /// x in 0..4: (4,0), (0,5) and (-1,0) are refused. An existing entry is updated even when it
    /// lies outside the bounds, as (9,9) shows.
    /// </summary>
    [Theory]
    [InlineData(3, 4, true, 2)]
    [InlineData(4, 0, false, 1)]
    [InlineData(0, 5, false, 1)]
    [InlineData(-1, 0, false, 1)]
    [InlineData(9, 9, true, 1)]
    public void AddCounterAppendsOnlyInsideBoundsButUpdatesAnExistingEntryAnywhere(int z, int x, bool added, int count)
    {
        List<CoordsZX_Counter> list = new List<CoordsZX_Counter> { new CoordsZX_Counter(new CoordsZX(9, 9), 1) };
        Assert.Equal(added, list.AddCounter(new CoordsZX(z, x), 2, 4, 5));
        Assert.Equal(added, list.AddCounter(z, x, 2, 4, 5));
        Assert.Equal(count, list.Count);
        // Both overloads add 2, so a new cell reads 2 + 2 = 4 and the (9,9) entry reads 1 + 2 + 2
        // = 5. A cell that was never added reads 0.
        Assert.Equal(added ? (z == 9 ? 5 : 4) : 0, list.GetValue(z, x));
    }

    /// <summary>
    /// The larger absolute component becomes ±1 and the other becomes 0. A tie such as (-2,2) goes
    /// to z, giving (-1,0).
    /// </summary>
    [Theory]
    [InlineData(3, -1, 1, 0)]
    [InlineData(-1, 3, 0, 1)]
    [InlineData(0, -1, 0, -1)]
    [InlineData(-2, 2, -1, 0)]
    public void ToCrossVectorGivesTheUnitStepAlongTheLargerPart(int z, int x, int cz, int cx)
    {
        CoordsZX cross = new CoordsZX(z, x).ToCrossVector();
        Assert.Equal((cz, cx), (cross.z, cross.x));
    }

    [Fact]
    public void SecondMessageWaitsForTheFirstAnimationToEnd()
    {
        GameObject go = new GameObject("message");
        UI_Message message = go.AddComponent<UI_Message>();
        message.messageTMP = go.AddComponent<TMPro.TextMeshProUGUI>();
        message.localizationMessage = go.AddComponent<UI_LocalizationItem>();
        message.animator = go.AddComponent<Animator>();
        message.ShowMessage("first");
        // The second message waits while the first one's animation plays; Animation_End then shows
        // it. Its key is replaced by its localized text.
        message.ShowMessage("key_lost");
        Assert.Equal("first", message.messageTMP.text);
        message.Animation_End();
        Assert.Equal("The key is lost with its carrier", message.messageTMP.text);
    }

    [Fact]
    public void LocalizedTextFollowsTheLanguageAndUnknownKeysPassThrough()
    {
        PlayerData data = PlayerData.Instance = new PlayerData("player_data");
        // Localized sets the key before activating the object. An unknown key is shown as given
        // and stays unchanged after a language switch.
        TMPro.TextMeshProUGUI known = Localized("continue"), plain = Localized("Hello there");
        Assert.Equal(("Continue", "Hello there"), (known.text, plain.text));
        data.SetNewLanguage(LanguageID.RU);
        Assert.Equal(("Продолжить", "Hello there"), (known.text, plain.text));
    }

    /// <summary>
    /// Level 1 leads to scene 2. Level 2 is the last, so it returns to scene 0, the start menu.
    /// </summary>
    [Theory]
    [InlineData(1, 2)]
    [InlineData(2, 0)]
    public void FinishSavesProgressOnceAndGoesToTheNextSceneOrStartMenuAfterTheLast(int level, int next)
    {
        Start();
        PlayerData.Instance.collectedParts = 1;
        Load(level);
        LevelManager.main.FragmentsOfMindTemp = 2;
        LevelManager.main.Finish();
        // A second Finish must not save again: the stored parts are 1 + 2 = 3, not 5.
        LevelManager.main.Finish();
        Host.Frame(0.02f);
        Assert.Equal(next, Scene);
        PlayerData stored = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("player_data"));
        Assert.Equal((level, 3), (stored.levelNum, stored.collectedParts));
    }

    [Fact]
    public void NewGameResetsProgressKeepsSettingsAndStartsLevelOne()
    {
        new PlayerData("player_data") { levelNum = 2, Sound = 0.2f, language = LanguageID.RU }.SaveData();
        LevelManager.NotesTemp.Add("note");
        Start();
        // NewGame resets levelNum to 0, keeps Sound and language, empties NotesTemp and loads
        // scene 1.
        GameManager.Instance.NewGame();
        Host.Frame(0.02f);
        Assert.Equal(1, Scene);
        Assert.Equal((0, 0.2f, LanguageID.RU), (PlayerData.Instance.levelNum, PlayerData.Instance.Sound, PlayerData.Instance.language));
        Assert.Empty(LevelManager.NotesTemp);
    }

    /// <summary>
    /// Continue loads the scene after the last finished level, but never past scene 2: both
    /// levelNum 1 and levelNum 2 land in scene 2.
    /// </summary>
    [Theory]
    [InlineData(1, 2)]
    [InlineData(2, 2)]
    public void ContinuePlaysTheLevelAfterTheLastFinishedOneAndNoFurther(int finished, int scene)
    {
        new PlayerData("player_data") { levelNum = finished }.SaveData();
        Start("apply");
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void GameAndAudioManagersStayOneAcrossScenes()
    {
        Start("apply");
        // Returning to the menu must not create a second GameManager or AudioManager2.
        Load(0);
        Assert.Single(Host.Objects, go => go.GetComponent<GameManager>() != null);
        Assert.Single(Host.Objects, go => go.GetComponent<AudioManager2>() != null);
        Assert.NotNull(PlayerData.Instance);
    }

    [Fact]
    public void KeysAreTakenOnlyByALivingPlayer()
    {
        Start("apply");
        // The key tested is the one at cell (11,2).
        Key key = Host.Objects.Select(go => go.GetComponent<Key>()).First(k => k != null && Cell(k) == (11, 2));
        Reflection.Death(false);
        // A dead player's trigger leaves the key active; only the living Original collects it and
        // shows its first key icon.
        key.OnTriggerEnter_Effect(Reflection);
        Assert.True(key.gameObject.activeSelf);
        key.OnTriggerEnter_Effect(Original);
        Assert.False(key.gameObject.activeSelf);
        Assert.Equal(new[] { "key" }, Original.collectedKeys);
        Assert.True(Original.keys[0].gameObject.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AFallenReflectionRestartsTheLevelOnlyWhenItCarriesKeys(bool carrying)
    {
        Start("apply");
        Player reflection = Reflection, original = Original;
        if (!carrying)
        {
            // Without carrying, the key at (11,2) is disabled beforehand, so the reflection has
            // nothing to lose.
            Host.Objects.Select(go => go.GetComponent<Key>()).First(k => k != null && Cell(k) == (11, 2)).gameObject.SetActive(false);
        }
        Play("up", "left");
        Assert.True(reflection.IsDeath);
        Assert.Equal(carrying ? "The key is lost with its carrier" : "", LevelManager.main.messageView.messageTMP.text);
        Play("wait 3");
        // Original is compared by reference, so a new instance after the wait shows the level was
        // reloaded.
        Assert.Equal(carrying, original != Original);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SpikesKillOnlyWhileRaised(bool raised)
    {
        Start("apply");
        if (!raised)
        {
            Obj("spikes 1").GetComponent<Peaks>().Deactivation();
        }
        // The player's z goes from 3 to 2 and then 1. Raised spikes at z = 2 kill the player
        // there, so the second step never happens.
        Play("down", "down");
        Assert.Equal(raised, Original.IsDeath);
        Assert.Equal(raised ? 2 : 1, Cell(Original).Item2);
    }

    [Fact]
    public void ReadNoteStaysOpenAfterRestartAndDoesNotPopUpAgain()
    {
        Start("apply", "right", "down", "apply");
        LevelManager.main.Restart();
        // Walking back to the note after the restart finds it already open, does not show the note
        // view, and leaves one note recorded, not two.
        Play("wait 0.2", "right", "down");
        Assert.True(Find<Note>().IsOpen);
        Assert.False(LevelManager.main.noteView.gameObject.activeSelf);
        Assert.Single(LevelManager.NotesTemp);
    }

    [Fact]
    public void MirrorWithoutAnotherMirrorNeitherLightsNorSends()
    {
        Start("apply", "right", "right", "right", "up", "up");
        Assert.Equal((6, 5), Cell(Original));
        Play("down");
        Obj("mirror 2").SetActive(false);
        // With its partner disabled, mirror 1 neither moves the player on from (6,4) nor turns its
        // light on.
        Play("wait 0.6", "right");
        Assert.Equal((6, 4), Cell(Original));
        Assert.False(Obj("mirror 1").GetComponent<Mirror>().lightGO.activeSelf);
    }

    [Fact]
    public void ButtonReleasesWhenThePlayerOnItDies()
    {
        Start("apply", "right", "right", "down");
        TriggerButton button = Obj("button 2").GetComponent<TriggerButton>();
        Assert.True(button.Active);
        Original.Death(false);
        // One frame after the death, the button is released and the spikes' collider is turned
        // off.
        Host.Frame(0.02f);
        Assert.False(button.Active);
        Assert.False(Obj("spikes 3").GetComponent<Peaks>().peaksCollider.enabled);
    }

    [Fact]
    public void ExitOverANoteOpensThePauseMenuWhoseButtonsRestart()
    {
        Start("apply", "right", "down", "exit");
        Assert.Same(LevelManager.main.menuScreen, UI_Screen_Base.currentScreen);
        Player before = Original;
        // "apply" on the pause menu reloads scene 1, so Original is a new player.
        Play("apply");
        Assert.Equal(1, Scene);
        Assert.NotSame(before, Original);
    }

    [Fact]
    public void ScalerGrowsAWidgetFromZeroAndHidesItWhenShrunk()
    {
        GameObject owner = new GameObject("owner");
        GameObject root = new GameObject("root");
        root.SetActive(false);
        ScaleUpAnimationControl scaler = new ScaleUpAnimationControl { target = root.transform };
        // ScaleUp activates the inactive root at zero scale, and it reaches full scale within 0.3
        // seconds. ScaleDown shrinks it back and deactivates it.
        scaler.ScaleUp(owner.AddComponent<UI_HelpWidget>());
        Assert.True(root.activeSelf);
        Assert.Equal(Vector3.zero, root.transform.localScale);
        Host.Run(0.3f);
        Assert.Equal(Vector3.one, root.transform.localScale);
        scaler.ScaleDown(owner.GetComponent<UI_HelpWidget>());
        Host.Run(0.3f);
        Assert.False(root.activeSelf);
    }

    [Fact]
    public void LanguageSelectorLeftPicksTheLastAndAFlagClickSelectsIt()
    {
        // Pressing left from the first language entry picks RU; clicking the EN flag selects EN.
        Start("up", "up", "up", "left");
        Assert.Equal(LanguageID.RU, PlayerData.Instance.language);
        Obj("EN").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal(LanguageID.EN, PlayerData.Instance.language);
        // After the click, EN's flag is expected first among its siblings.
        Assert.Equal(0, Obj("EN").transform.GetSiblingIndex());
    }

    /// <summary>
    /// Adds the localization item while the object is inactive and sets its key before activating
    /// it, so the item already has its key when the object turns on.
    /// </summary>
    private static TMPro.TextMeshProUGUI Localized(string key)
    {
        GameObject go = new GameObject(key);
        go.SetActive(false);
        TMPro.TextMeshProUGUI text = go.AddComponent<TMPro.TextMeshProUGUI>();
        go.AddComponent<UI_LocalizationItem>().key = key;
        go.SetActive(true);
        return text;
    }
}
