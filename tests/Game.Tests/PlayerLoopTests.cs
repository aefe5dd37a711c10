/*
 * Checks that TimeDelete destroys its GameObject once its set time has passed.
 */
using UnityEngine;
using Xunit;

// The game's MonoBehaviours driven by the stand-in engine's player loop.
[Collection("PlayerLoop")]
public class PlayerLoopTests
{
    public PlayerLoopTests()
    {
        PlayerLoop.Reset();
        Time.captureFramerate = 60;
    }

    [Fact]
    public void TimeDeleteDestroysItsObjectAfterItsTime()
    {
        var go = new GameObject("effect");
        var timer = go.AddComponent<TimeDelete>();
        timer.time = 0.5f;

        PlayerLoop.Wait(0.25f);
        Assert.True(go != null);
        // By now 0.75 s have passed in all, past the 0.5 s set; a destroyed object then compares
        // equal to null through Unity's == operator.
        PlayerLoop.Wait(0.5f);

        Assert.True(go == null);
        Assert.True(timer == null);
    }
}
