using UnityEngine;
using Xunit;

public class SmokeTests : WorldTest
{
    [Fact]
    public void BatterySwitchLed()
    {
        Led led = null; Switch sw = null;
        Kit.Scene("Board", () =>
        {
            var board = Kit.Go("Board").Add<Circuit>();
            led = Kit.Part<Led>("Led", board.transform, "_OnMesh", Kit.Go("On"), "_OffMesh", Kit.Go("Off"));
            sw = Kit.Part<Switch>("Switch", board.transform, "_OnMesh", Kit.Go("SOn"), "_OffMesh", Kit.Go("SOff"), "_Outgoing", new OutConnection(led, 0));
            Kit.Part<Battery>("Battery", board.transform, "_Outgoing", new OutConnection(sw, 0));
        });
        Host.Wait(1f);
        Assert.False(led.OutputState);
        Host.Click(sw.gameObject);
        Host.Wait(1f);
        Assert.True(led.OutputState);
    }
}
