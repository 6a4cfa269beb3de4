/*
 * Drives the scene that Example builds through Step's word lines, then checks the timers, fader,
 * players and VR rig it leaves behind. xUnit makes a new GameTests for each test, so the field
 * initializer's new Example clears the Host and each test starts at frame 0 with no players. Each
 * frame is a fixed 0.02 s, so wait=1 is 50 frames, and the expected numbers below are counted in
 * those frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Every test drives the scene that example/ builds; they share the stand-in's static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    readonly Example game = new Example();

    Vector3 Position(int player) => game.Players[player].transform.position;
    float Facing(int player) => game.Players[player].transform.eulerAngles.y;
    Transform Camera(int player) => game.Players[player].transform.Find("Camera");
    Rect ViewRect(int player) => Camera(player).GetComponent<UnityEngine.Camera>().rect;
    bool IsDead(int player) => game.Players[player].GetComponent<PlayerController>().isDead();

    /// <summary>
    /// Allows 0.01 of distance, since positions are sums of many float steps.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) {
        Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");
    }

    // The jobs

    [Fact]
    public void ReturnJoinsAndStartsTheClock() {
        game.Step("Return");
        game.Step("");
        Assert.Single(game.Players);
        Assert.True(game.timer.enabled);
        Assert.Equal("TIME LEFT: 01:44", game.timer.text);
    }

    [Fact]
    public void FourPlayersGetTheQuarters() {
        game.Step("Return Space joystick_1_button_7 joystick_2_button_7");
        Assert.Equal(new Rect(0, 0.5f, 0.5f, 0.5f), ViewRect(0));
        Assert.Equal(new Rect(0.5f, 0.5f, 0.5f, 0.5f), ViewRect(1));
        Assert.Equal(new Rect(0, 0, 0.5f, 0.5f), ViewRect(2));
        Assert.Equal(new Rect(0.5f, 0, 0.5f, 0.5f), ViewRect(3));
    }

    [Fact]
    public void PlayersWinWhenTheClockRunsOutAndStopMoving() {
        game.Step("Return Space");
        // The clock is read at frame 7496, or 149.92 s of Time.time, and again 10 frames later at
        // 150.12 s, just either side of 150 s.
        game.Step("wait=149.9");
        Assert.StartsWith("TIME LEFT", game.timer.text);
        game.Step("VerticalArrows=1 wait=0.2");
        Assert.Equal("PLAYERS WIN", game.timer.text);
        Vector3 end = Position(0);
        game.Step("wait=0.2");
        // VerticalArrows is still 1 here, since axes keep their value between steps.
        Near(end, Position(0));
    }

    [Theory]
    [InlineData("Return", "VerticalArrows", "Mouse_X", "Space")]
    [InlineData("Space", "VerticalWASD", "LookWASD", "LeftShift")]
    public void KeyboardPlayersWalkAlongTheirFacingAndJump(string join, string forward, string turn, string jump) {
        game.Step(join);
        game.Step($"{turn}=30");
        game.Step($"{turn}=0 wait=2");
        Assert.Equal(90, Facing(0), 2);
        Vector3 start = Position(0);
        // The axis set in a frame's Update moves the player from the next FixedUpdate on.
        game.Step($"{forward}=1 wait=0.2");
        // wait=0.2 is 10 frames, of which 9 move under the rule above. The expected 4.5 is
        // therefore 9 steps of 0.5 along +x, the forward direction for a facing of 90 degrees.
        Near(start + new Vector3(4.5f, 0, 0), Position(0));
        game.Step($"{forward}=0 {jump} wait=0.1");
        Assert.True(Position(0).y > 0);
    }

    [Fact]
    public void AllDeadMeansTheVRPlayerWins() {
        game.Step("Return Space");
        // Both deaths are sent before the line's single frame runs.
        game.Step("fall=0 fall=1");
        Assert.True(IsDead(0) && IsDead(1));
        Assert.Equal("VR PLAYER WINS", game.timer.text);
    }

    [Fact]
    public void AHeldPlayerIgnoresInputAndLandsUpright() {
        game.Step("Return");
        game.Step("Mouse_X=10");
        game.Step("Mouse_X=0 wait=2");
        game.Step("grab=0 VerticalArrows=1 Mouse_X=10");
        Vector3 held = Position(0);
        game.Step("wait=0.2");
        Near(held, Position(0));
        // The facing is still the 30 degrees set before the grab, though Mouse_X stayed 10 for the
        // grab frame and 10 more.
        Assert.Equal(30, Facing(0), 2);
        game.Step("Mouse_X=0");
        game.Step("drop=0");
        Assert.Equal(0, Facing(0), 2);
        Vector3 landed = Position(0);
        game.Step("wait=0.2");
        // VerticalArrows is still 1 from the grab step, so all 10 frames move: 10 × 0.5 gives 5
        // along +z at facing 0, unlike the 9 moving frames when the axis is set in the same line.
        Near(landed + new Vector3(0, 0, 5), Position(0));
    }

    [Fact]
    public void HoldingUseFliesTowardTheHand() {
        game.Step("head=0,1.7,0 hand=0,1.4,1 use=1 wait=0.2");
        Near(new Vector3(0, 0, 1), game.vrPlayer.transform.position);
    }

    [Fact]
    public void LeavingTheBoundsFadesWithDistance() {
        game.Step("wait=1.1");
        game.Step("head=0,1.7,0 hand=0,1.4,1 use=1 wait=0.1");
        game.Step("out wait=0.1");
        Assert.Equal(0.25f, game.fader.color.a, 3);
    }

    [Fact]
    public void TheSceneFadesInAndAgainOnLoad() {
        game.Step("");
        // The expected 0.98 matches one 0.02 s frame into a one-second fade from the opaque start;
        // wait=1 then adds the 50 frames that reach 0.
        Assert.Equal(0.98f, game.fader.color.a, 3);
        game.Step("wait=1");
        Assert.Equal(0, game.fader.color.a, 3);
        game.Step("load");
        Assert.Equal(0.98f, game.fader.color.a, 3);
    }

    // The rules that the jobs rest on

    [Fact]
    public void TheClockShowsTimeColourAndPlayersLeft() {
        game.Step("Return");
        game.Step("Space");
        game.Step("fall=1");
        Assert.Equal("TIME LEFT: 02:29", game.timer.text);
        Assert.Equal(Color.white, game.timer.color);
        Assert.Equal("Players 1/2 left\nTIME LEFT: 02:29", game.vrTimer.text);
        game.Step("wait=100");
        // wait=100 is 5000 frames; the pattern accepts any last digit of the time left.
        Assert.Matches(@"^TIME LEFT: 49\.9\d$", game.timer.text);
        Assert.Equal(Color.red, game.timer.color);
        Assert.Equal(Color.red, game.vrTimer.color);
    }

    [Fact]
    public void RejoiningAddsNobodyAndRestartsAnEndedRound() {
        game.Step("Return");
        game.Step("Return");
        Assert.Single(game.Players);
        game.Step("fall=0");
        Assert.Equal("VR PLAYER WINS", game.timer.text);
        game.Step("Return");
        game.Step("");
        Assert.Single(game.Players);
        Assert.False(IsDead(0));
        Assert.StartsWith("TIME LEFT", game.timer.text);
    }

    [Fact]
    public void OnePlayerIsFullScreenAndTwoAreStacked() {
        game.Step("Return");
        Assert.Equal(new Rect(0, 0, 1, 1), ViewRect(0));
        game.Step("Space");
        Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), ViewRect(0));
        Assert.Equal(new Rect(0, 0, 1, 0.5f), ViewRect(1));
    }

    [Fact]
    public void WalkingBackIsThreeQuartersSpeed() {
        game.Step("Return");
        game.Step("wait=2");
        Vector3 start = Position(0);
        game.Step("VerticalArrows=-1 wait=0.2");
        // The 9 moving frames of 0.5, scaled by 0.75, all go toward -z.
        Near(start + new Vector3(0, 0, -9 * 0.5f * 0.75f), Position(0));
    }

    [Fact]
    public void PitchStopsPastItsLimitsYetTurnsBack() {
        game.Step("Return");
        game.Step("Mouse_Y=7 wait=1");
        Assert.Equal(21, Camera(0).eulerAngles.x, 2);
        game.Step("Mouse_Y=-7 wait=1");
        // 339 is -21 written in the [0, 360) range of eulerAngles.
        Assert.Equal(339, Camera(0).eulerAngles.x, 2);
    }

    [Fact]
    public void AJumpPeaksAfter25StepsAndOnlyStartsOnTheGround() {
        game.Step("Return");
        game.Step("wait=2");
        game.Step("Space");
        game.Step("wait=0.2");
        game.Step("Space"); // in the air: no second jump
        game.Step("wait=0.28");
        // From the Space frame, 1 + 10 + 1 + 14 = 26 frames pass. Input is read in Update after
        // FixedUpdate, so the rise begins in the second frame and this is the height after 25
        // steps.
        Assert.Equal(2.6f, Position(0).y, 2);
        game.Step("wait=0.1");
        Assert.True(Position(0).y < 2.55f);
        game.Step("wait=1");
        // Exactly 0, because CharacterController.Move puts any landing at y = 0.
        Assert.Equal(0, Position(0).y);
    }

    [Fact]
    public void FadingStopsAtBlack() {
        game.Step("wait=1.1");
        ScreenFadeController fade = GameObject.Find("ScreenFadeController").GetComponent<ScreenFadeController>();
        // StartCoroutine runs the fade to its first yield at once, and Host.Frame resumes it each
        // frame after that.
        fade.StartCoroutine(fade.FadeInBlack(1));
        game.Step("wait=0.5");
        Assert.Equal(0.5f, game.fader.color.a, 2);
        game.Step("wait=0.6");
        // Exactly 1 after 55 frames of a one-second fade, so alpha is held at black and does not
        // go past it.
        Assert.Equal(1, game.fader.color.a);
        game.Step("head=0,1.7,0 hand=0,1.4,1 use=1 out wait=0.6");
        // Leaving the bounds while the screen is fully black keeps alpha at 1.
        Assert.Equal(1, game.fader.color.a);
    }

    [Fact]
    public void TheVRPlayerStaysInTheDeadZoneOrWithTheButtonUp() {
        game.Step("head=0,1.7,0 hand=0,1.5,0 use=1 wait=0.2");
        Near(Vector3.zero, game.vrPlayer.transform.position);
        game.Step("hand=0,1.4,1 use=0 wait=0.2");
        Near(Vector3.zero, game.vrPlayer.transform.position);
    }
}
