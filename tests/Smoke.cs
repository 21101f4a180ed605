using UnityEngine;
using Xunit;
public class SmokeTests : TestScene
{
    [Fact]
    public void GameSceneStarts()
    {
        GameScene.RegisterTeleporterPrefabs();
        var s = GameScene.Build();
        EngineHost.RunSeconds(1f);
        Assert.Contains(GameStateEventType.EnterGameState_Aim, Events.States);
        var b = Ball("PoolBall", Vector3.one);
        Assert.NotNull(b);
    }
}
