/// <summary>
/// World events: what the balls and world objects do in play.
/// </summary>
public enum GameWorldEventType
{
    CueBallFired,
    CueBallStopped,
    AllBallsStopped,
    CueBallHitByBall,
    PoolBallHitByBall,
    PoolBallHitByCueBall,
    BreakableObjectHitFractured,
    BreakableObjectHitSolid,
    PocketEnterBall,
    PocketEnterObject,
    PickupCollected,
    AllStarsCollected,
    WorldObjectTeleportBegin,
    WorldObjectTeleportSpawn,
    PenatlyBarTriggerd,
    PenatlyCueballPocketTriggerd,
    PenatlyCueballEscapedTriggerd
}
