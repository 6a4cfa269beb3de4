using UnityEngine;
using Xunit;

// Every test drives the scene that example/ builds; they share the stand-in's static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {
    readonly Example game = new Example();

    [Fact]
    public void ReturnJoinsAndStartsTheClock() {
        game.Step("Return");
        game.Step("");
        Assert.Single(game.Players);
        Assert.True(game.timer.enabled);
        Assert.Equal("TIME LEFT: 01:44", game.timer.text);
    }
}
