/*
 * Drives the game's scenes frame by frame and checks how they behave end to end: customers
 * arriving and leaving, pieces fusing, the speech text, player movement, grabbing, pushing and the
 * pause menu. Each test loads a scene with Load, sets named input controls through
 * InputSystem.Set, and advances time with Engine.Frame. It then reads results from scene objects,
 * from private fields through reflection, and from console output, which the constructor sends
 * into a buffer. The tests share static state (scenes, time scale, input, console), so the
 * constructor resets it before each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Every console write lands here, and sounds show up as lines such as "[sound] In", so tests
    /// search this text for them.
    /// </summary>
    readonly StringWriter _Output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test. Time scale is reset because the pause test leaves
    /// it at 0, and the four controls that tests hold are released here; Grab releases the mouse
    /// button itself.
    /// </summary>
    public GameTests()
    {
        Scenes.Register();
        Time.timeScale = 1;
        foreach (string control in new[] { "<Gamepad>/leftStick", "<Mouse>/position", "<Gamepad>/rightStick", "<Keyboard>/escape" })
        {
            InputSystem.Set(control, null);
        }
        Console.SetOut(_Output);
    }

    /// <summary>
    /// The zero-length frame starts the new scene's objects. Clearing the output afterwards means
    /// assertions see only what happens after the load.
    /// </summary>
    void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame(0);
        _Output.GetStringBuilder().Clear();
    }

    static T Find<T>() => UnityEngine.Object.FindObjectOfType<T>();

    static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// GetField returns null for an unknown or public name, so a misspelt field fails here with a
    /// NullReferenceException.
    /// </summary>
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// A tolerance of 0.01 units absorbs float rounding from physics and transforms.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.InRange(Vector3.Distance(expected, actual), 0, 0.01f);

    // Runs frames of 0.1 s until done, and says how many it took.
    static int RunUntil(Func<bool> done)
    {
        // The 1000-frame cap (100 s) makes a condition that never comes true fail the assert
        // instead of hanging. The count is 0 if it is already true.
        int frames = 0;
        for (; !done() && frames < 1000; frames++)
        {
            Engine.Frame(0.1f);
        }
        Assert.True(done());
        return frames;
    }

    /// <summary>
    /// One 0.1 s frame after loading lets the controller spawn the first customer's pieces. ToArray
    /// copies the private list, so later changes to the list leave the array alone.
    /// </summary>
    BrokenPiece[] SpawnFirstCustomer()
    {
        Load("Shop");
        Engine.Frame(0.1f);
        return Field<List<BrokenPiece>>(Find<GameController>(), "_BrokenObjects").ToArray();
    }

    [Fact]
    public void StartMenuPlayLoadsShopAndQuitRaisesQuitting()
    {
        Load("StartMenu");
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Find<MenuManager>().QuitGame();
        Application.quitting -= onQuit;
        Assert.True(quit);
        Find<MenuManager>().PlayGame();
        Engine.Frame(0.1f);
        Assert.Equal("Shop", ActiveScene);
    }

    [Fact]
    public void CustomersVisitOneAfterAnotherThenGameFinishLoads()
    {
        BrokenPiece[] pieces = SpawnFirstCustomer();
        GameController controller = Find<GameController>();
        GameObject customer = Field<GameObject>(controller, "CharacterSprite");
        AssertNear(controller.CharacterSpawn.position + new Vector3(25, 0, 0), customer.transform.position);
        Assert.Equal("[sound] In", _Output.ToString().Trim());
        Assert.All(pieces, p => AssertNear(controller.transform.position, p.transform.position));

        // Each range counts only the frames since the previous wait, so the three checks time
        // separate phases: walking in, the pieces fusing, then the exit sound.
        Assert.InRange(RunUntil(() => customer.transform.position.x == controller.CharacterSpawn.position.x), 12, 13);
        Assert.InRange(RunUntil(() => pieces.All(p => p._IsAttached)), 30, 32);
        Assert.InRange(RunUntil(() => _Output.ToString().Contains("[sound] Out")), 30, 32);
        Assert.Equal("T", controller._SpeachBubble.text);
        Engine.Frame(0.1f);
        // The fused object is reached through the parent Rigidbody, because fusing removes the
        // Rigidbody from child pieces, as the fuse test shows.
        Rigidbody fixedObject = pieces[0].GetComponentInParent<Rigidbody>();
        Assert.False(fixedObject.detectCollisions);
        Assert.True(fixedObject.velocity.y > 0);

        // Unity's bool conversion on a destroyed object is false, so these checks wait for
        // destruction.
        RunUntil(() => !customer);
        Assert.All(pieces, p => Assert.False(p));
        Engine.Frame(0.1f);
        Assert.EndsWith("[sound] Doorbell", _Output.ToString().Trim());
        RunUntil(() => _Output.ToString().Contains("GAME OVER"));
        // About 5 s (50–51 frames of 0.1 s) pass between "GAME OVER" and the finish scene.
        Assert.InRange(RunUntil(() => ActiveScene == "GameFinish"), 50, 51);

        // A customer with no pieces is fixed at once.
        Load("Shop");
        // The first customer's list is emptied before its spawn frame, so this checks only that an
        // empty customer throws nothing.
        Find<GameController>().Customers[0].GetBrokenPieces.Clear();
        RunUntil(() => ActiveScene == "GameFinish");
        Assert.DoesNotContain("Exception", _Output.ToString());
    }

    [Fact]
    public void TouchingPiecesArePushedApartWhileSpawningAndFuseAfter()
    {
        BrokenPiece[] pieces = SpawnFirstCustomer();
        BrokenPiece a = pieces[0], b = pieces[1];
        // At 0.5 units apart the two pieces touch.
        b.transform.position = a.transform.position + new Vector3(0.5f, 0, 0);
        Engine.Frame(0.1f);
        // While spawning, contact pushes the pieces apart along x, one each way, and nothing
        // fuses.
        Assert.True(a.rb.velocity.x < 0 && b.rb.velocity.x > 0);
        Assert.False(a._IsAttached || b._IsAttached || a.transform.parent);

        // Once spawning ends, contact fuses the pieces instead: a becomes a child of b and loses
        // its Rigidbody.
        Find<GameController>()._IsSpawning = false;
        Engine.Frame(0.1f);
        Assert.Equal(b.transform, a.transform.parent);
        Assert.Null(a.GetComponent<Rigidbody>());
        Assert.True(a._IsAttached && b._IsAttached);
        Assert.Contains("[sound] Connect", _Output.ToString());

        // A second pair apart from the first is not yet together.
        Field<List<BrokenPiece>>(Find<GameController>(), "_BrokenObjects").AddRange(
            UnityEngine.Object.Instantiate(b.gameObject, Vector3.up * 9, b.transform.rotation).GetComponentsInChildren<BrokenPiece>());
        Assert.False(Find<GameController>().ObjectsAllTogether());
    }

    [Fact]
    public void SpeechBubbleShowsOneMoreCharacterEach007SecondsSkippingSpaces()
    {
        Load("Shop");
        List<string> shown = new List<string>();
        // Frames of 0.05 s fall between the 0.07 s steps, so some frames add no character. The
        // space after "Hi" appears together with the next letter.
        for (int i = 0; i < 5; i++)
        {
            Engine.Frame(0.05f);
            shown.Add(Find<TMP_Text>().text);
        }
        Assert.Equal(new[] { "H", "H", "Hi", "Hi", "Hi t" }, shown);
    }

    [Fact]
    public void AutoCompleteMarksItsPieceAttachedAfterDelaySeconds()
    {
        Load("StartMenu");
        GameObject piece = new GameObject("Piece");
        BrokenPiece brokenPiece = piece.AddComponent<BrokenPiece>();
        piece.AddComponent<AutoComplete>().DelaySeconds = 0.95f;
        // After 9 frames only 0.9 s has passed, short of the 0.95 s delay; the 10th frame reaches
        // 1.0 s.
        Assert.Equal(10, RunUntil(() => brokenPiece._IsAttached));
    }

    [Fact]
    public void BackToMenuLoadsStartMenuOnlyWhenThePlayerEnters()
    {
        Load("Shop");
        // The sphere entering first shows that an object other than the player does not trigger
        // the load.
        Transform box = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
        box.position = Find<BackToMenu>().transform.position;
        Engine.Frame(0.1f);
        Assert.Equal("Shop", ActiveScene);
        Find<PlayerController>().transform.position = box.position;
        Engine.Frame(0.1f);
        Assert.Equal("StartMenu", ActiveScene);
    }

    [Fact]
    public void MoveStickMovesThePlayerBySpeedUnitsASecond()
    {
        Load("Shop");
        Transform player = Find<PlayerController>().transform;
        Vector3 start = player.position;
        // A stick of (1, 0.5) for 0.1 s moves the player (2, 0, 1), which is 20 units a second,
        // with stick x mapped to world x and stick y to world z.
        InputSystem.Set("<Gamepad>/leftStick", new Vector2(1, 0.5f));
        Engine.Frame(0.1f);
        AssertNear(start + new Vector3(2, 0, 1), player.position);
    }

    [Fact]
    public void PlayerTurnsItsRightSideToThePointerOrByTheStickAngle()
    {
        Load("Shop");
        Transform player = Find<PlayerController>().transform;
        // The offset (-3, 0, 4) has length 5, so the expected facing is (-0.6, 0, 0.8).
        Vector3 pointer = Camera.main.WorldToScreenPoint(player.position + new Vector3(-3, 0, 4));
        InputSystem.Set("<Mouse>/position", new Vector2(pointer.x, pointer.y));
        Engine.Frame(0.1f);
        AssertNear(new Vector3(-0.6f, 0, 0.8f), player.right);
        InputSystem.Set("<Mouse>/position", null);
        // Once the mouse is released, the right stick (0, -1) turns the player's right side to
        // world -z.
        InputSystem.Set("<Gamepad>/rightStick", new Vector2(0, -1));
        Engine.Frame(0.1f);
        AssertNear(new Vector3(0, 0, -1), player.right);
    }

    // Presses and releases Fire near the piece; says where the joint held it.
    static Vector3? Grab(BrokenPiece piece, Vector3 offset)
    {
        PlayerController player = Find<PlayerController>();
        player.transform.position = piece.transform.position + offset;
        InputSystem.Set("<Mouse>/leftButton", 1f);
        Engine.Frame(0.1f);
        Joint joint = player._GrabJoint;
        // The hold point is the joint's anchor in world space, and null when the press connected
        // nothing.
        Vector3? held = joint.connectedBody ? joint.transform.TransformPoint(joint.anchor) : null;
        InputSystem.Set("<Mouse>/leftButton", null);
        Engine.Frame(0.1f);
        Assert.Null(joint.connectedBody);
        return held;
    }

    [Fact]
    public void FireGrabsAGrabbablePieceAheadOrBelowAndReleaseDropsIt()
    {
        BrokenPiece[] pieces = SpawnFirstCustomer();
        Vector3 centre = pieces[0].transform.position;
        // From the side, the piece is held at its near face, 0.5 units toward the player. From
        // higher up, the second grab holds it 0.5 units above its centre.
        AssertNear(centre + new Vector3(-0.5f, 0, 0), Grab(pieces[0], new Vector3(-2, 0.5f, 0)).Value);
        Assert.EndsWith("[sound] PickUp\n[sound] Drop", _Output.ToString().Trim());
        AssertNear(centre + new Vector3(0, 0.5f, 0), Grab(pieces[0], new Vector3(-1.5f, 1.5f, 0)).Value);
        // Layer 0 makes the pieces ungrabbable, so the press connects nothing.
        Array.ForEach(pieces, p => p.gameObject.layer = 0);
        Assert.Null(Grab(pieces[0], new Vector3(-2, 0.5f, 0)));
    }

    // Walks the player into the body; says how fast it then moves.
    static Vector3 Push(Rigidbody body)
    {
        // The player starts 1.5 units to the left and walks right for one frame.
        Find<PlayerController>().transform.position = body.transform.position + new Vector3(-1.5f, 0, 0);
        InputSystem.Set("<Gamepad>/leftStick", new Vector2(1, 0));
        Engine.Frame(0.1f);
        return body.velocity;
    }

    [Fact]
    public void WalkingIntoAFreeBodyPushesItAtHalfSpeedButNotAKinematicOne()
    {
        Rigidbody[] bodies = SpawnFirstCustomer().Select(p => p.GetComponent<Rigidbody>()).ToArray();
        // Moving the second body 10 units away keeps the first push from touching it.
        bodies[1].transform.position += new Vector3(0, 0, 10);
        // 10 units a second is half the player's walking speed of 20.
        AssertNear(new Vector3(10, 0, 0), Push(bodies[0]));
        bodies[1].isKinematic = true;
        AssertNear(Vector3.zero, Push(bodies[1]));
    }

    // Sets the menu button, runs a frame, and checks whether the game is paused.
    static void PressMenu(float? value, bool paused)
    {
        // Null releases the key.
        InputSystem.Set("<Keyboard>/escape", value);
        Engine.Frame(0.1f);
        Assert.Equal(paused ? 0 : 1, Time.timeScale);
        Assert.Equal(paused, Find<GameController>().PauseMenu.activeSelf);
    }

    [Fact]
    public void GetMenuTogglesPauseOncePerFullPressAndTheMenuButtonsRestoreTime()
    {
        Load("Shop");
        // 0.99 does not count as a press. Holding 1 toggles only once, and the key must be
        // released before the next toggle.
        PressMenu(0.99f, false);
        PressMenu(1, true);
        PressMenu(1, true);
        PressMenu(null, true);
        PressMenu(1, false);
        PressMenu(null, false);
        PressMenu(1, true);
        // ResumePlay unpauses without any key, so the release that follows leaves the game
        // running.
        Find<GameController>().ResumePlay();
        PressMenu(null, false);
        PressMenu(1, true);
        // LoadMenu from the paused state must also restore the time scale to 1.
        Find<GameController>().LoadMenu();
        Engine.Frame(0.1f);
        Assert.Equal("StartMenu", ActiveScene);
        Assert.Equal(1, Time.timeScale);
    }
}
