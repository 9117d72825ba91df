/*
 * The scenes, built in code from the game's own classes as a scene file would wire them: each
 * object is made inactive, its fields are set, and it is activated at the scene's end. Cell (x, z)
 * is the floor tile whose centre is (x + 0.5, 0, z + 0.5). Watches name what Driver prints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer, so walls give 256 and pouf walls 2048. Players treat
    /// both as walls, while pouf rays only use WallLayer.
    /// </summary>
    public const int WallLayer = 8, FloorLayer = 9, PlayerLayer = 10, PoufWallLayer = 11;

    /// <summary>
    /// Each watch pairs a printed name with a function read on every Describe. A null result hides
    /// the line, which is how inactive objects drop out.
    /// </summary>
    public static readonly List<(string name, Func<string> state)> watches = new List<(string, Func<string>)>();
    /// <summary>
    /// Maps each menu element made by Element to its inactive "focus" child. Driver uses it to tell
    /// menu items from plain text.
    /// </summary>
    public static readonly Dictionary<GameObject, GameObject> focusMarks = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Objects that Build activates at the scene's end. Objects made with active false are never
    /// added and stay inactive until game code or a listener turns them on.
    /// </summary>
    private static readonly List<GameObject> built = new List<GameObject>();
    /// <summary>
    /// manager, canvas and tiles are set by StartMenu or LevelCommon and read by later helpers
    /// within the same Build. For that reason Door and the dialog wiring must run after
    /// LevelCommon.
    /// </summary>
    private static LevelManager manager;
    private static Transform canvas;
    private static List<GameObject> tiles;

    public static void Register()
    {
        Host.AddScene("start menu", () => Build(StartMenu));
        Host.AddScene("level 1", () => Build(Level1));
        Host.AddScene("level 2", () => Build(Level2));
    }

    private static void Build(Action scene)
    {
        // All three lists are cleared so that watches, focus marks and pending objects from the
        // previous scene do not survive a reload.
        watches.Clear();
        focusMarks.Clear();
        built.Clear();
        scene();
        // Children first, so that a whole root wakes at once with every field and state set, as a
        // scene file loads.
        foreach (GameObject go in built.OrderBy(go => go.transform.parent == null))
        {
            go.SetActive(true);
        }
    }

    private static void StartMenu()
    {
        Obj("camera").AddComponent<Camera>();
        Obj("game manager").AddComponent<GameManager>();
        AudioManager2 audio = Obj("audio manager").AddComponent<AudioManager2>();
        audio.musicSource = audio.gameObject.AddComponent<AudioSource>();
        audio.clips = Clips("click", "step-1", "falling", "collapse", "magic_stars", "key", "book", "envelope", "bridge_activate",
            "bridge_deactivate", "button_down", "button_up", "cage", "chain", "glass_broken", "mirror", "pain", "peaks", "peaks_down", "pouf");
        audio.loopedClips = Clips("fairy");
        audio.musicTracks = Clips("music-1", "music-2");
        watches.Add(("music", () => AudioManager2.main.musicSource.clip.name + ", volume " + AudioManager2.main.musicSource.volume.ToString("0.0#")));

        canvas = Ui("canvas").transform;
        UI_Start start = Ui("start menu", canvas).AddComponent<UI_Start>();
        UI_SettingsScreen settings = start.gameObject.AddComponent<UI_SettingsScreen>();

        // Element creates the focus mark before the component is added, so the lookup right after
        // it always finds one.
        UI_InputElement_LanguageSelector selector = Element<UI_InputElement_LanguageSelector>(start.transform, "language", 0);
        selector.selectedMark = focusMarks[selector.gameObject];
        selector.contentRoot = (RectTransform)Ui("flags", selector.transform).transform;
        foreach (LanguageID id in new[] { LanguageID.EN, LanguageID.RU })
        {
            UI_Language item = Ui(id.ToString(), selector.contentRoot).AddComponent<UI_Language>();
            item.languageID = id;
            item.flagImage = item.gameObject.AddComponent<Image>();
            item.button = item.gameObject.AddComponent<Button>();
            item.button.onClick.AddListener(item.Click);
            selector.items.Add(item);
        }
        // Flags are listed by sibling index, so moving RU to the front prints "RU EN".
        watches.Add(("language", () => string.Join(" ", selector.items.OrderBy(i => i.transform.GetSiblingIndex()).Select(i => i.name))));

        settings.soundSlider = Slider(start.transform, "sound", 1);
        settings.musicSlider = Slider(start.transform, "music", 2);
        // SetField fills private instance fields by exact name. GetField returns null for a wrong
        // name, and SetValue on that null would throw.
        SetField(start, "startButton", Button(start.transform, "new_game", 3, start.Start_Click));
        SetField(start, "continueButton", Button(start.transform, "continue", 4, start.Continue_Click));
        SetField(start, "exitButton", Button(start.transform, "exit", 5, start.Exit_Click));
        // These two buttons are only wired to their listeners; no field holds them.
        Button(start.transform, "reset_settings", 6, settings.ResetToDefault);
        Button(start.transform, "next_track", 7, settings.NextMusicTrack);
    }

    private static void Level1()
    {
        LevelCommon();
        // The level is a 15 by 7 grid of cells, x from 0 to 14 and z from 0 to 6.
        for (int x = 0; x <= 14; x++)
        {
            for (int z = 0; z <= 6; z++)
            {
                // && binds tighter than ||. Column 7 is wall except its gap at (7,3), and (3,4) is
                // an extra wall.
                if (x == 7 && z != 3 || x == 3 && z == 4)
                {
                    Block("wall", x, z, WallLayer, 1f);
                }
                else if (!(x == 1 && z == 3) && !(x == 12 && z == 2))
                {
                    // A y of -0.1 makes Block a 0.1-high slab centred at -0.05, so each floor top
                    // is at y = 0.
                    tiles.Add(Block("floor", x, z, FloorLayer, -0.1f));
                }
            }
        }
        Matrix matrix = Obj("matrix").AddComponent<Matrix>();
        // The first loop pass is (0,0), which is neither wall nor hole, so tiles[0] is the corner
        // cell.
        SetField(matrix, "cornerTile", tiles[0]);
        SetField(matrix, "wallLayers", (LayerMask)(1 << WallLayer));
        SetField(matrix, "walkableLayers", (LayerMask)(1 << FloorLayer));
        SetField(matrix, "tiles", tiles);

        // Their centres, 3.5 and 11.5, lie symmetrically about the wall column's centre at 7.5.
        Player original = MakePlayer("original", 3, 3, true);
        Player reflection = MakePlayer("reflection", 11, 3, false);

        Key key = MakeKey(0, 2);
        MakeKey(11, 2);
        Bridge bridge = Trigger<Bridge>("bridge", 1, 3);
        // The bridge is on the floor layer and in the tile list like a floor cell. Its collider
        // has the same 0.1 slab shape but starts disabled, so the watch reads "down" until
        // something enables it.
        bridge.gameObject.layer = FloorLayer;
        bridge.animator = Anim(bridge.gameObject, 1f);
        bridge.groundCollider = Box(bridge.gameObject, 1f, 0.1f, -0.05f, false);
        bridge.groundCollider.enabled = false;
        tiles.Add(bridge.gameObject);
        watches.Add(("bridge", () => bridge.groundCollider.enabled ? "up" : "down"));
        MakeButton("button 1", 1, 2, bridge);
        MakePeaks("spikes 1", 3, 1, true);
        MakePeaks("spikes 2", 11, 1, true);
        Cage cage = Trigger<Cage>("cage", 6, 1);
        cage.animator = Anim(cage.gameObject, 1f);
        // The cage is closed at time 0, moving while time is under its one-second clip, and open
        // once time reaches it.
        watches.Add(("cage", () => cage.animator.time >= cage.animator.clipLength ? "open" : cage.animator.time > 0 ? "moving" : "closed"));
        // Button 2 drives both the cage and spikes 3, which start lowered; button 1 drives only
        // the bridge.
        TriggerButton button2 = MakeButton("button 2", 5, 2, cage, MakePeaks("spikes 3", 5, 1, false));
        MakePouf("pouf", 2, 2);
        // Only the original may push it: the reflection bounces off.
        MakePouf("pouf for original", 13, 4).forOriginal = true;

        Note note = Trigger<Note>("note", 4, 2);
        note.message = "Do not trust the one in the mirror.";
        note.closedModelGO = Obj("closed", note.transform);
        note.openModelGO = Obj("open", note.transform);
        watches.Add(("note", () => note.IsOpen ? "read" : "new"));
        Book book = Trigger<Book>("book", 4, 4);
        book.pages = new[] { new BookPage { text = "Page one: the palace." }, new BookPage { text = "Page two: the mirrors." } };
        book.closedBookGO = Obj("closed", book.transform);
        book.openBookGO = Obj("open", book.transform);

        Mirror mirror1 = MakeMirror("mirror 1", 6, 4, -90f, 6, 4);
        MakeMirror("mirror 2", 0, 0, 90f, 1, 0);
        GameObject portrait = At("research target", 5, 4);
        portrait.AddComponent<ResearchTarget>().message = "An old portrait of the king.";
        Box(portrait, 1f, 1f, 0.5f, true);

        TriggerAndAction rose = At("rose", 5, 5).AddComponent<TriggerAndAction>();
        Box(rose.gameObject, 1f, 1f, 0.5f, true);
        rose.help1 = "Press Interact to take the rose";
        rose.clone = reflection;
        rose.targetRotate = At("rose view", 5, 6).transform;
        // Each assignment inside the initializer sets a field on the rose and also stores the
        // object in the array. All five start inactive and outside built.
        GameObject[] story = { rose.breakGO1 = Obj("broken rose", active: false), rose.breakGO2 = Obj("broken lamp", active: false),
            rose.fireGO = Obj("fire", active: false), rose.brokenRosePS = Obj("rose glass", active: false), rose.brokenLampPS = Obj("lamp glass", active: false) };
        rose.keyGO = MakeKey(4, 6).gameObject;
        // Removing the key from built keeps it inactive at the scene's end. Its watch uses
        // activeInHierarchy, so it prints nothing until the key is activated.
        built.Remove(rose.keyGO);
        rose.eventOnGetRose.AddListener(rose.BrokenFinish);
        // The rose watch shows nothing until a story object turns on, then names every active one,
        // for example "broken rose, fire".
        watches.Add(("rose", () => story.Any(go => go.activeSelf) ? string.Join(", ", story.Where(go => go.activeSelf).Select(go => go.name)) : null));

        Transform door = Door(6, 6);

        // The hint widgets are children of the original player, so they follow that player.
        UI_TutorWidget moveHint = TutorWidget(original.transform, "move hint");
        Text(moveHint.root, "tutor", "Move with the arrows");
        Tutor_Move move = Obj("tutor move").AddComponent<Tutor_Move>();
        move.player = original;
        move.widget = moveHint;
        TutorCollider arrow = At("tutor arrow", 4, 3).AddComponent<TutorCollider>();
        Box(arrow.gameObject, 1f, 1f, 0.5f, true);
        arrow.tutorWidget = TutorWidget(original.transform, "arrow");
        arrow.tutor = "up";
        arrow.deactivateAfterControlTrigger = true;

        Tutor_Way way = Obj("way").AddComponent<Tutor_Way>();
        way.matrix = matrix;
        way.wayPointPrefab = Obj("way point", active: false);
        way.lineRenderer = way.gameObject.AddComponent<LineRenderer>();
        watches.Add(("way", () => way.lineRenderer.positionCount > 0 ? "to " + Cell(way.finish) + ", " + way.lineRenderer.positionCount + " points" : null));
        MonoBehaviour[] tutors =
        {
            Tutor<Tutor_GetKey>(t => (t.player, t.key, t.wayView) = (original, key, way)),
            Tutor<Tutor_GetNote>(t => (t.player, t.note, t.wayView) = (original, note, way)),
            Tutor<Tutor_Button>(t => (t.player, t.button, t.point, t.wayView) = (original, button2, button2.transform, way)),
            Tutor<Tutor_Bridge>(t => (t.player, t.bridge, t.point, t.wayView) = (original, bridge, bridge.transform, way)),
            Tutor<Tutor_Mirror>(t => (t.player, t.point, t.wayView) = (original, mirror1.transform, way)),
            Tutor<Tutor_Collapse>(t => (t.player, t.point, t.wayView) = (original, At("meeting point", 7, 3).transform, way)),
            Tutor<Tutor_GoToDoor>(t => (t.player, t.door, t.wayView) = (original, door, way)),
        };
        // Only the first tutor stays in built and wakes at the scene's end. Each later tutor is
        // removed from built and is woken by the previous tutor's onFinishEvent, so finishing
        // Tutor_GetKey activates Tutor_GetNote.
        for (int i = 1; i < tutors.Length; i++)
        {
            // next is declared inside the loop, so each listener captures its own object rather
            // than the last one.
            GameObject next = tutors[i].gameObject;
            built.Remove(next);
            ((UnityEvent)tutors[i - 1].GetType().GetField("onFinishEvent").GetValue(tutors[i - 1])).AddListener(() => next.SetActive(true));
        }
    }

    private static void Level2()
    {
        LevelCommon();
        // The second level is a 5 by 4 floor with no walls or holes.
        for (int x = 0; x <= 4; x++)
        {
            for (int z = 0; z <= 3; z++)
            {
                tiles.Add(Block("floor", x, z, FloorLayer, -0.1f));
            }
        }
        Player king = MakePlayer("original", 1, 1, true);
        // Character ids must match the ids in each Line call, "king" and "servant", for a line to
        // find its icon and name.
        Characters characters = ScriptableObject.CreateInstance<Characters>();
        characters.list = new[]
        {
            new CharacterData { id = "king", icon = Sprite("king icon"), uiName = "King" },
            new CharacterData { id = "servant", icon = Sprite("servant icon"), uiName = "Servant" },
        };
        manager.dialogView.characters = characters;

        TriggerGO_Base servant = Trigger<TriggerGO_Base>("servant 1", 1, 2);
        Dialog[] servantDialog = { Line("servant", "Welcome back, my king.", false), Line("king", "Where is everyone?", true) };
        servant.reaction_event.AddListener(() => manager.dialogView.Show(servantDialog));
        // The ending text is created inactive, so Build does not show it.
        Obj("servant ending").AddComponent<TriggerAndAction3>().finalScreen = Text(canvas, "ending", "The servant kept the palace.", false).gameObject;

        TriggerAndAction2 throne = At("throne", 2, 1).AddComponent<TriggerAndAction2>();
        Box(throne.gameObject, 1f, 1f, 0.5f, true);
        throne.help = "Press Interact to sit on the throne";
        throne.targetAlignPoint = throne.transform;
        throne.playerOrig = king.gameObject;
        // The seated king starts inactive, so the throne watch prints nothing until it appears.
        throne.playerOnThrone = Obj("king on throne", throne.transform, false);
        throne.playerOnThroneAnimator = Anim(throne.playerOnThrone, 1f);
        throne.playerFace = Anim(Obj("king face", throne.playerOnThrone.transform), 1f);
        throne.dialog = new[] { Line("king", "At last, I am whole.", true), Line("servant", "Rest now, my king.", false) };
        throne.finalScreen = Text(canvas, "final", "The end", false).gameObject;
        throne.servant1 = servant.gameObject;
        throne.servant2 = At("servant 2", 4, 3);
        throne.servantTarget1 = At("servant place 1", 1, 0).transform;
        throne.servantTarget2 = At("servant place 2", 3, 0).transform;
        watches.Add(("throne", () => throne.playerOnThrone.activeSelf ? "the king sits" : null));

        Door(0, 1);
    }

    /// <summary>
    /// What every level has: camera, pooler, the LevelManager with its views and pause menu.
    /// </summary>
    private static void LevelCommon()
    {
        // A fresh list per level keeps tiles from the previous level out of the new Matrix.
        tiles = new List<GameObject>();
        Obj("camera").AddComponent<Camera>();
        Obj("pooler").AddComponent<Pooler>();
        manager = Obj("level manager").AddComponent<LevelManager>();
        manager.collapseVFX = Obj("collapse effect", active: false);
        manager.collapseVFX.AddComponent<ParticleSystem>();
        canvas = Ui("canvas").transform;

        manager.messageView = Ui("message", canvas).AddComponent<UI_Message>();
        manager.messageView.messageTMP = manager.messageView.gameObject.AddComponent<TextMeshProUGUI>();
        manager.messageView.localizationMessage = manager.messageView.gameObject.AddComponent<UI_LocalizationItem>();
        // A two-second clip is how long Driver keeps printing a level message.
        manager.messageView.animator = Anim(manager.messageView.gameObject, 2f);

        // The note, book, dialog and pause views all start inactive, since built skips them.
        UI_NoteView note = manager.noteView = Ui("note view", canvas, false).AddComponent<UI_NoteView>();
        note.messageTMP = Text(note.transform, "note");
        note.localizationMessage = note.messageTMP.GetComponent<UI_LocalizationItem>();
        note.messageRoot = note.messageTMP.gameObject;
        note.messageTMPLarge = Text(note.transform, "note (large)");
        note.localizationMessageLarge = note.messageTMPLarge.GetComponent<UI_LocalizationItem>();
        note.messageRootLarge = note.messageTMPLarge.gameObject;
        note.photoRoot = Ui("photo", note.transform);
        note.photo = note.photoRoot.AddComponent<Image>();

        UI_BookView book = manager.bookView = Ui("book view", canvas, false).AddComponent<UI_BookView>();
        book.messageTMP = Text(book.transform, "page");
        book.localizationMessage = book.messageTMP.GetComponent<UI_LocalizationItem>();
        book.picture = Ui("picture", book.transform).AddComponent<Image>();
        Text(book.transform, "tip", "Apply: next page").gameObject.AddComponent<TutorUIAction>();

        UI_Dialog dialog = manager.dialogView = Ui("dialog view", canvas, false).AddComponent<UI_Dialog>();
        dialog.leftView = DialogSide(dialog.transform, "left");
        dialog.rightView = DialogSide(dialog.transform, "right");

        UI_LevelMenu menu = manager.menuScreen = Ui("pause menu", canvas, false).AddComponent<UI_LevelMenu>();
        // The pause menu uses its own begin and end event names instead of the defaults.
        menu.animator = Anim(menu.gameObject, 0.3f, "ShowingAnimationBegin", "ShowingAnimationEnd");
        Button(menu.transform, "restart", 0, menu.Click_Restart);
        Button(menu.transform, "to_main_menu", 1, menu.Click_ToMainMenu);
        Button(menu.transform, "exit", 2, menu.Click_GameExit);
    }

    private static Player MakePlayer(string name, int x, int z, bool original)
    {
        GameObject go = At(name, x, z);
        go.layer = PlayerLayer;
        Player player = go.AddComponent<Player>();
        player.original = original;
        player.animator = go.AddComponent<Animator>();
        // << binds tighter than |, so the mask is 256 | 2048 = 2304, which takes in pouf walls.
        player.wallsLayerMask = 1 << WallLayer | 1 << PoufWallLayer;
        player.walkableLayerMask = 1 << FloorLayer;
        RagdollController ragdoll = player.ragdoll = go.AddComponent<RagdollController>();
        ragdoll.animator = player.animator;
        // This 0.3-wide, 1-high box centred at 0.5 spans y from 0 to 1.
        ragdoll.mainCollider = Box(go, 0.3f, 1f, 0.5f, false);
        ragdoll.mainRB = go.AddComponent<Rigidbody>();
        // Empty bone arrays give the ragdoll nothing to toggle beyond its main collider and body.
        ragdoll.bonesRB = new Rigidbody[0];
        ragdoll.bonesColliders = new Collider[0];
        player.crownGO = Obj("crown", go.transform, false);
        player.keysRoot = Obj("keys", go.transform);
        // Each player starts with one key object, marked "key", under keysRoot. The watch lists
        // the marks of the active ones after "carries".
        player.keys.Add(Obj("key", player.keysRoot.transform).AddComponent<Key>());
        player.keys[0].mark = "key";

        UI_HelpWidget help = player.helpWidget = Ui("help widget", go.transform).AddComponent<UI_HelpWidget>();
        // The hint root starts inactive; the widget's scaler and layout are given this root.
        GameObject root = Ui("help", help.transform, false);
        help.root = root.transform;
        help.scaler = new ScaleUpAnimationControl { target = root.transform };
        help.layout = root.AddComponent<VerticalLayoutGroup>();
        help.messageTMP = Text(root.transform, "hint");
        help.localization = help.messageTMP.GetComponent<UI_LocalizationItem>();
        go.AddComponent<ResearchDetector>().widget = help;

        if (original)
        {
            player.collapseMarker = Obj("collapse marker", go.transform).AddComponent<ParticleSystem>();
            // A zero scale marks the marker as hidden; the watch prints the marker's cell only
            // while the scale is non-zero.
            player.collapseMarker.transform.localScale = Vector3.zero;
            watches.Add(("merge marker", () => player.collapseMarker.transform.localScale != Vector3.zero ? Cell(player.collapseMarker.transform) : null));
        }
        // A line reads like "(3,3)", with " dead" and ", carries key" added as they apply, or
        // nothing while the player is inactive.
        watches.Add((name, () => go.activeSelf ? Cell(go.transform) + (player.IsDeath ? " dead" : "")
            + (player.keysRoot.activeSelf ? ", carries " + string.Join(" ", player.keys.Where(k => k.gameObject.activeSelf).Select(k => k.mark)) : "") : null));
        return player;
    }

    private static Key MakeKey(int x, int z)
    {
        Key key = Trigger<Key>("key", x, z);
        key.mark = "key";
        // A key raised above y = 0.1 is shown as lifted.
        watches.Add(("key", () => key.gameObject.activeInHierarchy ? Cell(key.transform) + (key.transform.position.y > 0.1f ? " lifted" : "") : null));
        return key;
    }

    private static TriggerButton MakeButton(string name, int x, int z, params TriggerGO_Base[] linked)
    {
        TriggerButton button = Trigger<TriggerButton>(name, x, z);
        button.linkedTriggers = linked;
        button.animator = Anim(button.gameObject, 0.2f);
        button.freeButton = Obj("free", button.transform);
        button.pressedButton = Obj("pressed", button.transform, false);
        watches.Add((name, () => button.Active ? "pressed" : "free"));
        return button;
    }

    private static Peaks MakePeaks(string name, int x, int z, bool raised)
    {
        Peaks peaks = At(name, x, z).AddComponent<Peaks>();
        // The spikes watch reads the collider's enabled state, not this start flag.
        peaks.activeOnStart = raised;
        peaks.animator = Anim(peaks.gameObject, 0.5f);
        peaks.peaksCollider = Box(peaks.gameObject, 1f, 1f, 0.5f, true);
        watches.Add((name, () => peaks.peaksCollider.enabled ? "raised" : "lowered"));
        return peaks;
    }

    private static Pouf MakePouf(string name, int x, int z)
    {
        Pouf pouf = Trigger<Pouf>(name, x, z);
        // A smaller trigger is entered once the pushing player has turned to its step.
        pouf.GetComponent<BoxCollider>().size = new Vector3(0.8f, 1f, 0.8f);
        // Pouf rays see only real walls, so its own PoufWallLayer sides never block it.
        pouf.wallsLayerMask = 1 << WallLayer;
        pouf.playerLayerMask = 1 << PlayerLayer;
        pouf.walkableLayerMask = 1 << FloorLayer;
        pouf.rigidbody = pouf.gameObject.AddComponent<Rigidbody>();
        pouf.rigidbody.isKinematic = true;
        // Box uses the width for x and z alike, so this is a 0.8 cube centred at 0.4.
        pouf.physicsCollider = Box(pouf.gameObject, 0.8f, 0.8f, 0.4f, false);
        pouf.wallsRoot = Obj("walls", pouf.transform);
        // Each wall collider blocks the player on the side opposite a wall, so the pouf is never
        // pushed into it. Their layer is a wall to the player only, not to the pouf's own rays.
        Collider Side(string side, Vector3 offset)
        {
            GameObject go = Obj("wall " + side, pouf.wallsRoot.transform);
            go.layer = PoufWallLayer;
            go.transform.localPosition = offset;
            go.AddComponent<PoufCollider>().parent = pouf;
            // Each side is a 0.2 square prism at offset 0.6, spanning 0.5 to 0.7 from the pouf's
            // centre, just past the pouf's own cell.
            return Box(go, 0.2f, 1f, 0.5f, false);
        }
        pouf.wallColliderN = Side("N", new Vector3(0, 0, 0.6f));
        pouf.wallColliderS = Side("S", new Vector3(0, 0, -0.6f));
        pouf.wallColliderE = Side("E", new Vector3(0.6f, 0, 0));
        pouf.wallColliderW = Side("W", new Vector3(-0.6f, 0, 0));
        // A disabled Pouf component is reported as falling.
        watches.Add((name, () => pouf.gameObject.activeSelf ? Cell(pouf.transform) + (pouf.enabled ? "" : " falling") : null));
        return pouf;
    }

    private static Mirror MakeMirror(string name, int x, int z, float yaw, int exitX, int exitZ)
    {
        Mirror mirror = Trigger<Mirror>(name, x, z);
        // Mirror 1 at (6,4) faces -90 degrees and exits on its own cell; mirror 2 at (0,0) faces
        // 90 degrees and exits at (1,0).
        mirror.transform.rotation = Quaternion.Euler(0, yaw, 0);
        mirror.teleportPoint = At(name + " exit", exitX, exitZ).transform;
        mirror.lightGO = Obj("light", mirror.transform, false);
        watches.Add((name, () => "light " + (mirror.lightGO.activeSelf ? "on" : "off")));
        return mirror;
    }

    private static Transform Door(int x, int z)
    {
        TriggerGO_Base door = Trigger<TriggerGO_Base>("door", x, z);
        // AddListener takes the current manager's Finish, so LevelCommon must have run first.
        door.reaction_event.AddListener(manager.Finish);
        return door.transform;
    }

    private static T Tutor<T>(Action<T> wire) where T : MonoBehaviour
    {
        // Each tutor object is named after its component type, such as "Tutor_GetKey".
        T tutor = Obj(typeof(T).Name).AddComponent<T>();
        wire(tutor);
        return tutor;
    }

    private static UI_TutorWidget TutorWidget(Transform parent, string name)
    {
        UI_TutorWidget widget = Ui(name, parent).AddComponent<UI_TutorWidget>();
        GameObject root = Ui(name + " root", widget.transform, false);
        widget.root = root.transform;
        widget.scaler = new ScaleUpAnimationControl { target = root.transform };
        widget.layout = root.AddComponent<VerticalLayoutGroup>();
        widget.arrowImage = Ui("arrow", root.transform).AddComponent<Image>();
        widget.copyImage = Ui("arrow copy", root.transform).AddComponent<Image>();
        (widget.arrowUp, widget.arrowDown, widget.arrowLeft, widget.arrowRight) = (Sprite("up"), Sprite("down"), Sprite("left"), Sprite("right"));
        watches.Add((name, () => root.activeSelf && widget.arrowImage.sprite != null ? "arrow " + widget.arrowImage.sprite.name : null));
        return widget;
    }

    private static DialogView DialogSide(Transform parent, string side)
    {
        DialogView view = new DialogView { root = Ui(side, parent, false) };
        view.photo = Ui(side + " icon", view.root.transform).AddComponent<Image>();
        view.tmp = Text(view.root.transform, side + " line");
        view.localization = view.tmp.GetComponent<UI_LocalizationItem>();
        watches.Add((side + " icon", () => view.root.activeInHierarchy && view.photo.sprite != null ? view.photo.sprite.name : null));
        return view;
    }

    private static Dialog Line(string character, string message, bool left)
    {
        return new Dialog { idCharacter = character, message = message, sideLeft = left };
    }

    private static T Element<T>(Transform screen, string name, int index) where T : UI_InputElement
    {
        GameObject go = Ui(name, screen);
        RectTransform rect = (RectTransform)go.transform;
        // Elements stack 60 units apart from y = 500 (index 0) down to 320 (index 3), leaving a
        // 10-unit gap between 50-high rects.
        rect.position = new Vector3(400, 500 - 60 * index, 0);
        rect.sizeDelta = new Vector2(300, 50);
        rect.pivot = new Vector2(0.5f, 0.5f);
        // The focus mark starts inactive and is registered for Driver's menu lines.
        focusMarks[go] = Ui("focus", go.transform, false);
        // The label's localization key is the element name, for example "new_game".
        Text(go.transform, "label", name);
        return go.AddComponent<T>();
    }

    private static Button Button(Transform screen, string key, int index, UnityAction click)
    {
        UI_InputElement_Button element = Element<UI_InputElement_Button>(screen, key, index);
        element.selectedMark = focusMarks[element.gameObject];
        element.button = element.gameObject.AddComponent<Button>();
        element.button.onClick.AddListener(click);
        return element.button;
    }

    private static Slider Slider(Transform screen, string key, int index)
    {
        UI_InputElement_Slider element = Element<UI_InputElement_Slider>(screen, key, index);
        element.selectedMark = focusMarks[element.gameObject];
        element.slider = element.gameObject.AddComponent<Slider>();
        element.slider.minValue = 0f;
        element.slider.maxValue = 1f;
        return element.slider;
    }

    private static TextMeshProUGUI Text(Transform parent, string name, string key = "", bool active = true)
    {
        GameObject go = Ui(name, parent, active);
        TextMeshProUGUI tmp = go.AddComponent<TextMeshProUGUI>();
        // The key defaults to an empty string when no text is given.
        go.AddComponent<UI_LocalizationItem>().key = key;
        return tmp;
    }

    private static T Trigger<T>(string name, int x, int z) where T : TriggerGO_Base
    {
        T trigger = At(name, x, z).AddComponent<T>();
        // A 1 by 1 by 1 trigger centred at y = 0.5 fills its whole cell above the floor.
        Box(trigger.gameObject, 1f, 1f, 0.5f, true);
        return trigger;
    }

    private static GameObject Block(string name, int x, int z, int layer, float y)
    {
        GameObject go = At(name, x, z);
        go.layer = layer;
        // A negative y puts the box below the floor line and a positive one above it; the height
        // is always |y|.
        Box(go, 1f, Mathf.Abs(y), y * 0.5f, false);
        return go;
    }

    private static BoxCollider Box(GameObject go, float width, float height, float centerY, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(width, height, width);
        box.center = new Vector3(0, centerY, 0);
        box.isTrigger = trigger;
        return box;
    }

    private static Animator Anim(GameObject go, float length, string beginEvent = "Animation_Begin", string endEvent = "Animation_End")
    {
        Animator animator = go.AddComponent<Animator>();
        // Later code reads clip length and event names from this Animator, so they are set here.
        animator.clipLength = length;
        animator.beginEvent = beginEvent;
        animator.endEvent = endEvent;
        return animator;
    }

    private static GameObject At(string name, int x, int z)
    {
        GameObject go = Obj(name);
        // Cell (x, z) gets its centre, so At("key", 0, 2) sits at (0.5, 0, 2.5).
        go.transform.position = new Vector3(x + 0.5f, 0, z + 0.5f);
        return go;
    }

    private static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        return Obj(name, parent, active, true);
    }

    private static GameObject Obj(string name, Transform parent = null, bool active = true, bool ui = false)
    {
        // UI objects get a RectTransform at creation, which Element later casts to.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Every object starts inactive; the active flag only decides whether Build wakes it.
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        if (active)
        {
            built.Add(go);
        }
        return go;
    }

    private static List<AudioClip> Clips(params string[] names)
    {
        // Each clip holds 44100 samples on one channel at 44100 Hz, one second long, unstreamed
        // and named after its entry.
        return names.Select(n => AudioClip.Create(n, 44100, 1, 44100, false)).ToList();
    }

    private static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    private static void SetField(object target, string name, object value)
    {
        // Only non-public instance fields are searched, so a public field of the same name is not
        // found.
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    public static string Cell(Transform transform)
    {
        // Flooring inverts At: a centre of 3.5 gives 3, and -0.5 gives -1 rather than 0.
        return "(" + Mathf.FloorToInt(transform.position.x) + "," + Mathf.FloorToInt(transform.position.z) + ")";
    }
}
