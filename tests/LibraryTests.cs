/*
 * Jobs 23 to 29: library calls with no level, each from a short host snippet that builds the few
 * objects needed in code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

public class LibraryTests : GameTest
{
    [Fact]
    public void ExtensionHelpersMeasureFormatAndCount()
    {
        // DistanceXZ leaves height out. From (0, 7, 0) to (3, -2, 4) the X and Z gaps are 3 and 4,
        // which gives 5, and the Y gap of 9 plays no part. The result is compared to three decimal
        // places.
        Assert.Equal(5f, new Vector3(0, 7, 0).DistanceXZ(new Vector3(3, -2, 4)), 3);
        // Digits are grouped in threes from the right with dots, so 1000005 becomes 1.000.005.
        Assert.Equal("1.000.005", 1000005.ToStringMoneyPoints());
        // An angle past 180 is brought into the signed range by taking off 360: 270 - 360 = -90.
        Assert.Equal(-90f, 270f.NormalizeAngleSigned180());
        // The rect keeps the stub's default 100 by 100 size and centred pivot. The expectations
        // fit a span of 50 to 150 on both axes around (100, 100): (140, 60) lies inside and (160,
        // 100) lies past the right edge.
        RectTransform rect = (RectTransform)new GameObject("rect", typeof(RectTransform)).transform;
        rect.position = new Vector3(100, 100, 0);
        Assert.True(new Vector2(140, 60).PointInRect(rect));
        Assert.False(new Vector2(160, 100).PointInRect(rect));
        // Mode returns the most frequent value. Here 4 occurs twice and 1.5 only once.
        Assert.Equal(4f, new List<float> { 1.5f, 4f, 4f }.Mode());
        // A direction checked against itself (0 degrees apart) passes, and against its opposite
        // (180 degrees) fails.
        Assert.True(Vector3.forward.IsForward_Angle45(Vector3.forward));
        Assert.False(Vector3.forward.IsForward_Angle45(Vector3.back));
        // A missing first item and the rest more than 10 units away.
        Transform far = new GameObject("far").transform;
        far.position = new Vector3(20, 0, 0);
        // Both the Transform and the GameObject version must skip the null and still return the
        // only real item, even though it lies 20 units off.
        Assert.Same(far, Vector3.zero.NearestTransformXZ(new List<Transform> { null, far }));
        Assert.Same(far.gameObject, Vector3.zero.NearestGameObjectXZ(new List<GameObject> { null, far.gameObject }));

        List<CoordsZX_Counter> cells = new List<CoordsZX_Counter>();
        // Both calls name cell (1, 2), one as a CoordsZX and one as loose numbers. They land in a
        // single counter that reads 5, and a cell never added reads 0 rather than failing.
        cells.AddCounter(new CoordsZX(1, 2), 3, 4, 5);
        cells.AddCounter(1, 2, 2, 4, 5);
        Assert.Single(cells);
        Assert.Equal(5, cells.GetValue(1, 2));
        Assert.True(cells.ContainsCoords(new CoordsZX(1, 2)));
        Assert.Equal(0, cells.GetValue(new CoordsZX(0, 0)));

        // AddDataUnique merges entries by ID, so two adds of notes leave one entry holding 2 + 3 =
        // 5. A missing ID reads 0 and is not reported by HasID.
        List<String_Int> data = new List<String_Int>();
        data.AddDataUnique("notes", 2);
        data.AddDataUnique("notes", 3);
        Assert.Single(data);
        Assert.Equal(5, data.GetInt("notes"));
        Assert.Equal(0, data.GetInt("parts"));
        Assert.False(data.HasID("parts"));
    }

    [Fact]
    public void TaskStepsRunInOrderAndFinishWhenAllAreDone()
    {
        // Only step 1 has a condition, the test's Flag. Its pass stays false throughout the test.
        Flag flag = new GameObject("flag").AddComponent<Flag>();
        List<TaskStep> steps = new List<TaskStep> { new TaskStep(), new TaskStep { conditions = new TaskStep_Condition[] { flag } }, new TaskStep() };
        int begun = 0, finished = 0;
        // begin_event on step 1 counts each start of that step, and Flag.begun counts the same
        // start from the condition's side.
        steps[1].begin_event.AddListener(() => begun++);
        // Forcing step 0 done lets Process move on to step 1. That step begins once, firing both
        // its event and its condition's Begin, and the 1 returned matches the single finished step
        // in front of it.
        steps[0].ForceComplete();
        Assert.Equal(1, steps.Process(() => finished++));
        Assert.Equal((1, 1), (begun, flag.begun));
        Assert.False(steps.AllReady());
        // ApplyAll finishes every step even though the Flag never passes, so all three become
        // ready.
        steps.ApplyAll();
        Assert.True(steps.AllReady());
        // With all three steps done, Process returns 3 and calls the finish callback, which the
        // test expects to run exactly once.
        Assert.Equal(3, steps.Process(() => finished++));
        Assert.Equal(1, finished);
        // After ResetAll no step counts as done, so Process returns 0 and the null finish callback
        // is expected never to be called.
        steps.ResetAll();
        Assert.Equal(0, steps.Process(null));
    }

    [Fact]
    public void PhoneAndDigitValidatorsBuildTheirText()
    {
        // Ten digits typed one at a time come out as (123) 456-7890. The validator inserts the
        // brackets, space and dash itself, while each call still returns the typed character.
        Assert.Equal("(123) 456-7890", Type(ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>(), "1234567890"));
        // The digit validator keeps leading zeros, so 0042 stays exactly as typed.
        Assert.Equal("0042", Type(ScriptableObject.CreateInstance<TMP_DigitValidator>(), "0042"));
    }

    [Fact]
    public void DropdownSampleWritesBothValuesOrAnError()
    {
        // The sample's fields are private, so Set fills them by reflection before the button is
        // clicked.
        GameObject go = new GameObject("sample");
        DropdownSample sample = go.AddComponent<DropdownSample>();
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown plain = new GameObject("plain").AddComponent<TMP_Dropdown>();
        TMP_Dropdown placeholder = new GameObject("placeholder").AddComponent<TMP_Dropdown>();
        Set(sample, "text", text);
        Set(sample, "dropdownWithoutPlaceholder", plain);
        Set(sample, "dropdownWithPlaceholder", placeholder);
        (plain.value, placeholder.value) = (2, 1);
        // Values 2 and 1 are written as the heading line followed by both values joined by " - ".
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 1", text.text);
        // A placeholder value of -1 must give the error text in place of the values.
        placeholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }

    [Fact]
    public void PoolerHandsOutObjectsTurnsEffectsOffAndReusesThem()
    {
        // Adding the component is enough for Pooler.Instance to be set, and the rest of the test
        // reaches the pool only through that static.
        new GameObject("pooler").AddComponent<Pooler>();
        GameObject prefab = new GameObject("spark");
        // The prefab itself stays inactive, yet the effect handed out must come back active and at
        // the given position.
        prefab.SetActive(false);
        GameObject effect = Pooler.Instance.CreateEffect(prefab, new Vector3(1, 2, 3), 0.3f);
        Assert.True(effect.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), effect.transform.position);
        // While the effect is still in use, asking for the same prefab must give a different
        // object.
        Assert.NotSame(effect, Pooler.Instance.GetObject(prefab).gameObject);
        // After 1.5 s the effect has switched itself off, and that idle object is the one handed
        // out next.
        Host.Run(1.5f);
        Assert.False(effect.activeSelf);
        Assert.Same(effect, Pooler.Instance.GetObject(prefab).gameObject);
    }

    [Fact]
    public void FadeScreenGoesDarkThenTransparentAndReportsEach()
    {
        GameObject go = new GameObject("fade");
        UI_FadeScreen fade = go.AddComponent<UI_FadeScreen>();
        // The stub Animator's clip lasts clipLength seconds. Each 0.6 s run is just past the 0.5 s
        // clip, which is enough for each fade to report.
        fade.animator = go.AddComponent<Animator>();
        fade.animator.clipLength = 0.5f;
        bool dark = false, clear = false;
        fade.onDarkAction = () => dark = true;
        fade.onTransparentAction = () => clear = true;
        // Starting inactive checks that ToDark switches the object on before it fades.
        go.SetActive(false);
        fade.ToDark();
        Assert.True(go.activeSelf);
        Host.Run(0.6f);
        Assert.True(dark);
        fade.ToTransporent();
        Host.Run(0.6f);
        Assert.True(clear);
        // After going transparent, the screen switches its own object off again.
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void BodyHelpersFollowTiltMeasureRagdollAndRestart()
    {
        GameObject target = new GameObject("target");
        PhysicsFollower follower = new GameObject("follower").AddComponent<PhysicsFollower>();
        follower.target = target.transform;
        InertiaRotator rotator = new GameObject("rotator").AddComponent<InertiaRotator>();
        rotator.axis = UnityEngine.Animations.Axis.Y;
        new GameObject("no axis").AddComponent<InertiaRotator>();
        // The stub's Debug.LogError and LogException write to Console.Error. Redirecting it across
        // the two frames therefore catches any error logged, including by the rotator that has no
        // axis set.
        TextWriter stderr = Console.Error;
        StringWriter errors = new StringWriter();
        Console.SetError(errors);
        Host.Frame(0.02f);
        target.transform.position = new Vector3(2, 0, 1);
        rotator.transform.position = Vector3.right;
        Host.Frame(0.02f);
        // The writer is put back before any assertion runs, so a failing check leaves the console
        // as it was.
        Console.SetError(stderr);
        Assert.Equal("", errors.ToString());
        // One 0.02 s frame is enough for the follower to land exactly on the target.
        Assert.Equal(target.transform.position, follower.transform.position);
        // Moving the rotator one unit along X must tilt it away from the identity rotation within
        // that frame.
        Assert.True(Quaternion.Angle(Quaternion.identity, rotator.transform.rotation) > 0f);

        LandPlane plane = new GameObject("plane").AddComponent<LandPlane>();
        plane.gameObject.AddComponent<MeshRenderer>();
        // The MeshRenderer keeps the stub's unit-cube bounds around the origin, spanning -0.5 to
        // 0.5 on X and Z. So (0.4, 5, -0.4) counts as inside despite its height of 5, which shows
        // that only X and Z decide, while (0.6, 0, 0) falls outside.
        Assert.True(plane.ContainsPoint(new Vector3(0.4f, 5, -0.4f)));
        Assert.False(plane.ContainsPoint(new Vector3(0.6f, 0, 0)));

        GameObject body = new GameObject("body");
        body.AddComponent<Rigidbody>();
        Collider main = body.AddComponent<BoxCollider>();
        GameObject bone = new GameObject("bone");
        bone.transform.SetParent(body.transform);
        bone.AddComponent<Rigidbody>();
        bone.AddComponent<BoxCollider>();
        bone.AddComponent<Joint>();
        // The root has its own Rigidbody and BoxCollider, and the child bone has a Rigidbody,
        // BoxCollider and Joint. AutoSetup must take the root's collider as the main one, list
        // only the child's body as a bone, and move that bone to layer 12.
        RagdollController ragdoll = body.AddComponent<RagdollController>();
        ragdoll.ragdollLayer = 12;
        ragdoll.AutoSetup();
        Assert.Same(main, ragdoll.mainCollider);
        Assert.Equal(12, Assert.Single(ragdoll.bonesRB).gameObject.layer);
        // RemoveRagdoll clears the bone list and strips the rigidbody, joint and collider from
        // each bone.
        ragdoll.RemoveRagdoll();
        Assert.Null(ragdoll.bonesRB);
        Assert.False(bone.TryGetComponent(out Rigidbody _) || bone.TryGetComponent(out Joint _) || bone.TryGetComponent(out Collider _));
        // With no rigidbody on the root, every one found is a bone.
        GameObject loose = new GameObject("loose");
        GameObject looseBone = new GameObject("loose bone");
        looseBone.transform.SetParent(loose.transform);
        looseBone.AddComponent<Rigidbody>();
        RagdollController looseRagdoll = loose.AddComponent<RagdollController>();
        looseRagdoll.AutoSetup();
        Assert.Single(looseRagdoll.bonesRB);

        // "apply" starts a game, and after "up" the reflection carries a key. OffKey then hides
        // that key and empties the list of originals.
        Start("apply", "up", "right");
        Player reflection = Reflection;
        reflection.OffKey("key");
        Assert.False(reflection.keys[0].gameObject.activeSelf);
        Assert.Empty(reflection.collectedKeysOriginals);
        // Killing the reflection as a ragdoll and restarting it must put it back on its start cell
        // (11, 3), with the animator and main collider enabled again.
        reflection.ragdoll.ActivateRagdoll();
        reflection.Death(false);
        reflection.Restart();
        Assert.Equal((11, 3), Cell(reflection));
        Assert.True(reflection.animator.enabled && reflection.ragdoll.mainCollider.enabled);
        // The reflection mirrors moves along X, so "right" takes it from x = 11 to x = 10.
        Play("right");
        Assert.Equal((10, 3), Cell(reflection));
    }

    /// <summary>
    /// Types each character as a player would and checks that the validator returns it unchanged.
    /// At the end it also checks that the caret sits after the last character of the built text.
    /// </summary>
    private static string Type(TMP_InputValidator validator, string typed)
    {
        string text = "";
        int pos = 0;
        foreach (char ch in typed)
        {
            Assert.Equal(ch, validator.Validate(ref text, ref pos, ch));
        }
        Assert.Equal(text.Length, pos);
        return text;
    }

    /// <summary>
    /// Reflection on the runtime type finds private fields that type declares, but not private
    /// fields of a base class. A wrong name makes GetField return null, and SetValue then throws
    /// NullReferenceException.
    /// </summary>
    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
}

/// <summary>A step condition whose pass the test sets, counting its calls.</summary>
public class Flag : TaskStep_Condition
{
    /// <summary>
    /// pass decides CheckPass, while begun and resets count calls so a test can check how often a
    /// step began or was reset.
    /// </summary>
    public bool pass;
    public int begun, resets;
    public override void Begin() => begun++;
    public override bool CheckPass() => pass;
    public override void Reset() => resets++;
}
