using UnityEngine;

/// <summary>
/// Does the engine's part for one game scene: builds it, starts it with the shipped puzzle, and plays a round as a
/// player would through the handlers the UI event triggers call. The game's logic all runs in src/.
/// </summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.LoadScene(1);
        GameScene.RegisterTeleporterPrefabs();
        TranscriptListener transcript = new GameObject("Transcript").AddComponent<TranscriptListener>();
        GameScene scene = GameScene.Build();
        EngineHost.RunSeconds(2f);
        foreach (BaseSavableWorldObject loaded in Object.FindObjectsOfType<BaseSavableWorldObject>())
        {
            TranscriptListener.Print("loaded " + loaded.name + " id " + loaded.UniqueID + " " + loaded.resourceType + " at " + loaded.transform.position);
        }

        // Drag around the cue ball on screen, turning the cue toward the pool ball, until the shot preview hits it.
        Vector3 ball = scene.Camera.WorldToScreenPoint(scene.CueBall.position);
        Vector3 toPoolBall = scene.PoolBall.position - scene.CueBall.position;
        float target = Mathf.Atan2(toPoolBall.x, toPoolBall.z) * Mathf.Rad2Deg;
        float mouseAngle = 0f;
        float step = 3f;
        Mouse(ball, mouseAngle);
        scene.Aim.BeginDrag();
        for (int i = 0; i < 240 && scene.Indicator.HasFirstBallContact == -1f; i++)
        {
            float before = Mathf.Abs(Mathf.DeltaAngle(scene.Aim.Angle, target));
            mouseAngle += step;
            Mouse(ball, mouseAngle);
            scene.Aim.Drag();
            step = Mathf.Abs(Mathf.DeltaAngle(scene.Aim.Angle, target)) > before ? -step : step;
        }
        scene.Aim.EndDrag();
        EngineHost.RunFrames(1);
        TranscriptListener.Print("angle set by the drag: " + scene.Cue.Angle.ToString("0.00") + ", preview hits the pool ball: " + (scene.Indicator.HasFirstBallContact != -1f));

        // Hold the power button, then release it.
        scene.PowerButton.OnTouchDown();
        for (int i = 0; i < 4; i++)
        {
            EngineHost.RunSeconds(0.3f);
            TranscriptListener.Print("power held: " + scene.Cue.Power.ToString("0.00"));
        }
        scene.PowerButton.OnTouchUp();
        for (int i = 0; i < 900 && !transcript.AllBallsStopped; i++)
        {
            EngineHost.RunFrames(1);
        }
        TranscriptListener.Print("cue ball at " + scene.CueBall.position + ", pool ball at " + scene.PoolBall.position);

        // Wait for the next button, then press it.
        EngineHost.RunSeconds(1f);
        scene.Overlay.OnBtnNext();
        EngineHost.RunSeconds(1.5f);
        TranscriptListener.Print("round " + scene.StateManager.CurrentRound + ", cue angle " + scene.Cue.Angle.ToString("0.00"));
    }

    private static void Mouse(Vector3 center, float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        EngineHost.SetMousePosition(center + new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0f) * 200f);
        EngineHost.RunFrames(1);
    }
}
