/*
 * Jobs 7 to 22: play in the example's levels, driven with the commands a player types.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void MoveStepsOneCellWallTurnsOnlyReflectionMirrors()
    {
        // The original starts at (3, 3) and the reflection at (11, 3). "up" meets a wall, so the
        // original only turns to face +Z. The reflection mirrors the move and steps from z = 3 to
        // z = 2.
        Start("apply", "up");
        Assert.Equal((3, 3), Cell(Original));
        Assert.True(Vector3.Distance(Vector3.forward, Original.transform.forward) < 0.01f);
        Assert.Equal((11, 2), Cell(Reflection));
        // Sideways moves are mirrored too: the original goes from x = 3 to 4 and the reflection
        // from x = 11 to 10.
        Play("right");
        Assert.Equal((4, 3), Cell(Original));
        Assert.Equal((10, 2), Cell(Reflection));
    }

    [Fact]
    public void FallingIntoTheGapKillsAndRestartsTheLevel()
    {
        // Two steps left from (3, 3) walk into the gap, which kills the original.
        Start("apply", "left", "left");
        Player fallen = Original;
        Assert.True(fallen.IsDeath);
        // Three seconds are enough for the level to restart. The restart builds a new Player on
        // the start cell rather than reviving the fallen one.
        Play("wait 3");
        Assert.NotSame(fallen, Original);
        Assert.False(Original.IsDeath);
        Assert.Equal((3, 3), Cell(Original));
    }

    [Fact]
    public void PushingIntoAMirrorSendsThePlayerToTheOtherMirror()
    {
        // Three steps right and one up bring the original beside mirror 1 and light it.
        Start("apply", "right", "right", "right", "up");
        Assert.True(Obj("mirror 1").GetComponent<Mirror>().lightGO.activeSelf);
        // Pushing on into the mirror puts the original on the other mirror's cell, (1, 0).
        Play("right");
        Assert.Equal((1, 0), Cell(Original));
        // A mirror switched off and on again still follows the other mirror.
        GameObject mirror1 = Obj("mirror 1");
        mirror1.SetActive(false);
        mirror1.SetActive(true);
        Obj("mirror 2").SetActive(false);
        // 0.6 s gives mirror 1 time to see that its partner is gone and turn its light off.
        Play("wait 0.6");
        Assert.False(mirror1.GetComponent<Mirror>().lightGO.activeSelf);
    }

    [Fact]
    public void OriginalAndReflectionMergeWithMarkerFragmentAndMessage()
    {
        // After three steps right the original is at x = 6 and the mirrored reflection at x = 8.
        // The merge marker therefore sits halfway, at (7, 3), at full scale.
        Start("apply", "right", "right", "right");
        Transform marker = Original.collapseMarker.transform;
        Assert.Equal(Vector3.one, marker.localScale);
        Assert.Equal((7, 3), Cell(marker));
        // One more step brings both to x = 7, where they merge into one player. The level counts
        // one fragment, the message shows and the save flag for that message is cleared.
        Play("right");
        Assert.Single(Player.all);
        Assert.Equal(1, LevelManager.main.FragmentsOfMindTemp);
        Assert.Equal("You have found the first part of your mind", LevelManager.main.messageView.messageTMP.text);
        Assert.False(PlayerData.Instance.showMessage_Parts);
    }

    [Fact]
    public void PoufLiftsAKeyAndThePlayerPicksItUp()
    {
        // Down and two steps left leave the key on cell (0, 2) raised by the pouf, and the key is
        // found by that cell.
        Start("apply", "down", "left", "left");
        Key key = Host.Objects.Select(go => go.GetComponent<Key>()).First(k => k != null && Cell(k) == (0, 2));
        Assert.True(key.transform.position.y > 0.1f);
        // Stepping onto that cell takes the key: it is hidden, listed in collectedKeys, and
        // keysRoot is shown.
        Play("left");
        Assert.False(key.gameObject.activeSelf);
        Assert.Contains("key", Original.collectedKeys);
        Assert.True(Original.keysRoot.activeSelf);
    }

    [Fact]
    public void ReflectionDropsItsKeyWhereSpikesKillIt()
    {
        // After "up" the reflection stands at (11, 2), carrying one key that is shown on it.
        Start("apply", "up");
        Player reflection = Reflection;
        Key key = reflection.collectedKeysOriginals.Single();
        Assert.True(reflection.keys[0].gameObject.activeSelf);
        // The next "up" moves the reflection to (11, 1), onto spikes. It dies there, and its key
        // drops on that cell, active again.
        Play("up");
        Assert.True(reflection.IsDeath);
        Assert.True(key.gameObject.activeSelf);
        Assert.Equal((11, 1), Cell(key));
    }

    [Fact]
    public void PoufOnButtonRaisesBridgeAndPlayerOnButtonOpensCageAndRaisesSpikes()
    {
        // Down then left put the pouf on button 1, which raises the bridge by turning its ground
        // collider on.
        Start("apply", "down", "left");
        Assert.True(Obj("button 1").GetComponent<TriggerButton>().Active);
        Assert.True(Obj("bridge").GetComponent<Bridge>().groundCollider.enabled);

        // Load(1) rebuilds the first level afresh, so the same cell paths apply from its start.
        Load(1);
        // Right, right, down put the player on button 2 at (5, 2). This raises spikes 3 and starts
        // the cage animation at speed 1.
        Play("right", "right", "down");
        Peaks spikes = Obj("spikes 3").GetComponent<Peaks>();
        Assert.True(spikes.peaksCollider.enabled);
        Assert.Equal(1f, Obj("cage").GetComponent<Cage>().animator.GetFloat("speed_multiplier"));
        // Stepping off and waiting a second releases the button: the spikes drop and the cage
        // animation is wound back to time 0.
        Play("up", "wait 1");
        Assert.False(Obj("button 2").GetComponent<TriggerButton>().Active);
        Assert.False(spikes.peaksCollider.enabled);
        Assert.Equal(0f, Obj("cage").GetComponent<Animator>().time);
    }

    [Fact]
    public void RaisedSpikesKillTheOriginalAndRestartTheLevel()
    {
        // Two steps down from (3, 3) reach the raised spikes at (3, 1).
        Start("apply", "down", "down");
        Player dead = Original;
        Assert.True(dead.IsDeath);
        // After the restart, a new original stands on the start cell.
        Play("wait 3");
        Assert.NotSame(dead, Original);
        Assert.Equal((3, 3), Cell(Original));
    }

    [Fact]
    public void PoufIsPushedAndFallsOffTheEdgeAndTheReflectionBouncesOffTheOriginalsPouf()
    {
        // Down then left push the pouf to (1, 2). The reflection mirrors both moves and goes from
        // (11, 3) to (12, 4).
        Start("apply", "down", "left");
        Pouf pouf = Find<Pouf>();
        Assert.Equal((1, 2), Cell(pouf));
        Assert.Equal((12, 4), Cell(Reflection));
        Play("left");
        // The reflection walks into the pouf only the original may push and bounces back.
        Assert.Equal((12, 4), Cell(Reflection));
        Assert.Equal((13, 4), Cell(Find<Pouf>("pouf for original")));
        // The next push sends the pouf off the edge. It is disabled at once and switched off
        // within the next 2 s.
        Play("left");
        Assert.False(pouf.enabled);
        Play("wait 2");
        Assert.False(pouf.gameObject.activeSelf);
    }

    [Fact]
    public void NoteShowsOnFirstTouchClosesOnApplyAndShowsAgainOnInteract()
    {
        // Right then down first touch the note. This opens the note view, takes UI input and
        // counts one collected note.
        Start("apply", "right", "down");
        UI_NoteView view = LevelManager.main.noteView;
        Assert.Same(view, UI_Screen_Base.currentScreen);
        Assert.Equal("Do not trust the one in the mirror.", view.messageTMP.text);
        Assert.Equal(1, PlayerData.Instance.collectedNotes);
        Play("apply");
        Assert.False(view.gameObject.activeSelf);
        Assert.Equal("player", LevelManager.currentInput);
        // Once closed, the note can be opened again with interact.
        Play("interact");
        Assert.True(view.gameObject.activeSelf);
        // A photo opened while Apply is held, the level's first view, stays until Apply is pressed again.
        Load(1);
        Play("right", "down");
        view = LevelManager.main.noteView;
        Find<Note>().isPhoto = true;
        // Interact is sent while Apply is held, and that held press must not count as the Apply
        // that closes the view.
        PlayHoldingApply("interact");
        // 0.1 s of play after Apply is let go must leave the photo open.
        Play("wait 0.1");
        Assert.True(view.photoRoot.activeSelf && view.gameObject.activeSelf);
        Play("apply");
        Assert.False(view.gameObject.activeSelf);
    }

    [Fact]
    public void BookShowsAPagePerApplyThenCloses()
    {
        // Right then up reach the book. Each apply turns one page, and the apply after the last
        // page closes the book.
        Start("apply", "right", "up");
        UI_BookView view = LevelManager.main.bookView;
        Assert.Equal("Page one: the palace.", view.messageTMP.text);
        Play("apply");
        Assert.Equal("Page two: the mirrors.", view.messageTMP.text);
        Play("apply");
        Assert.False(view.gameObject.activeSelf);
        Assert.Equal("player", LevelManager.currentInput);
        // Opened while Apply is held, the level's first view still shows page one.
        Load(1);
        Play("right");
        PlayHoldingApply("up");
        Assert.Equal("Page one: the palace.", LevelManager.main.bookView.messageTMP.text);
    }

    [Fact]
    public void DialogShowsLinesWithSpeakerIconsOnTheirSidesAndApplyAdvances()
    {
        // Start with no commands stops on the start menu, and Load(2) then goes straight to the
        // throne level.
        Start();
        Load(2);
        // One step up and interact start the dialog. The servant's line comes first, on the right,
        // with the left view hidden.
        Play("up", "interact");
        UI_Dialog dialog = LevelManager.main.dialogView;
        Assert.True(dialog.rightView.root.activeSelf);
        Assert.False(dialog.leftView.root.activeSelf);
        Assert.Equal("servant icon", dialog.rightView.photo.sprite.name);
        Assert.Equal("Welcome back, my king.", dialog.rightView.tmp.text);
        Play("apply");
        Assert.Equal("king icon", dialog.leftView.photo.sprite.name);
        Assert.Equal("Where is everyone?", dialog.leftView.tmp.text);
        // The apply after the last line closes the dialog and shows the ending object.
        Play("apply");
        Assert.False(dialog.gameObject.activeSelf);
        Assert.True(Obj("ending").activeSelf);
        // Opened while Apply is held, the level's first view still shows the first line.
        Load(2);
        Play("up");
        PlayHoldingApply("interact");
        Assert.True(LevelManager.main.dialogView.rightView.root.activeSelf);
    }

    [Fact]
    public void RoseBreaksAndThroneDialogEndsOnTheFinalScreen()
    {
        // Two steps right, two up and interact reach the rose. Two seconds later it has broken, a
        // fire burns and an active key lies at (4, 6).
        Start("apply", "right", "right", "up", "up", "interact", "wait 2");
        Assert.True(Obj("broken rose").activeSelf);
        Assert.True(Obj("fire").activeSelf);
        Assert.Contains(Host.Objects, go => go.name == "key" && go.activeInHierarchy && Cell(go.transform) == (4, 6));

        Load(2);
        // In the throne level, right and interact put the king on the throne. The final screen
        // waits until both dialog lines are applied.
        Play("right", "interact", "wait 1");
        Assert.True(Obj("king on throne").activeSelf);
        Assert.False(Obj("final").activeSelf);
        Play("apply", "apply");
        Assert.True(Obj("final").activeSelf);
    }

    [Fact]
    public void DoorFinishesLevelSavesAndGoesToNextLevelThenStartMenu()
    {
        // These moves go through level 1's door, which saves levelNum 1 and loads build index 2.
        Start("apply", "right", "right", "right", "up", "up", "up", "interact");
        Assert.Equal(2, Scene);
        Assert.Equal(1, PlayerData.Instance.levelNum);
        // Level 2's door, one step left, saves levelNum 2 and returns to the start menu at index
        // 0.
        Play("left", "interact");
        Assert.Equal(0, Scene);
        Assert.Equal(2, PlayerData.Instance.levelNum);
    }

    [Fact]
    public void MergeMessageShowsForItsAnimation()
    {
        // Four steps right cause the merge, and its message shows while the animation is still
        // running.
        Start("apply", "right", "right", "right", "right");
        UI_Message message = LevelManager.main.messageView;
        Assert.True(message.gameObject.activeSelf);
        Assert.True(message.animator.time < message.animator.clipLength);
        // After 2 s the animation has reached its end and the message hides itself.
        Play("wait 2");
        Assert.Equal(message.animator.clipLength, message.animator.time);
        Assert.False(message.gameObject.activeSelf);
    }

    [Fact]
    public void HintsShowNearResearchTargetsAndStoryObjects()
    {
        // Right, right, up put the player beside the portrait, and its description shows in the
        // hint widget. One more step up switches to the rose's interact hint.
        Start("apply", "right", "right", "up");
        UI_HelpWidget help = Original.helpWidget;
        Assert.True(help.root.gameObject.activeSelf);
        Assert.Equal("An old portrait of the king.", help.messageTMP.text);
        Play("up");
        Assert.Equal("Press Interact to take the rose", help.messageTMP.text);
    }

    [Fact]
    public void TutorialsShowMoveHintArrowAndWayToTheKey()
    {
        // At the level's start the tutorial draws a path of several points to the key and shows
        // the move hint.
        Start("apply");
        Tutor_Way way = Find<Tutor_Way>();
        Assert.Equal("key", way.finish.name);
        Assert.True(way.lineRenderer.positionCount > 1);
        Assert.True(Obj("move hint root").activeSelf);
        // The first move hides the move hint and turns the arrow up. Stepping up then hides the
        // arrow.
        Play("right");
        Assert.False(Obj("move hint root").activeSelf);
        Assert.Equal("up", Find<UI_TutorWidget>("arrow").arrowImage.sprite.name);
        Play("up");
        Assert.False(Obj("tutor arrow").activeSelf);
    }
}
