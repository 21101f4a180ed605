/*
 * Produces a dolly-zoom style effect while shot power is charged. The UI power value sets amount
 * directly, and UpdateFX moves the camera along its forward axis and changes the field of view in
 * proportion to the curved amount. Cancelling or firing tweens amount back to 0 with DOTween,
 * using this component as the tween target, so each new event kills the previous tween first.
 */
using DG.Tweening;
using UnityEngine;

public class CameraVertigoFX : BaseCameraFXHandler
{
    [SerializeField]
    AnimationCurve curve;

    [SerializeField]
    float maxZoomDistance = -0.75f;

    [SerializeField]
    float maxVOFDecrement = -25;

    [SerializeField]
    float animationDurationRelease = 0.25f;
    [SerializeField]
    float animationDurationCanceled = 0.75f;

    float amount = 0;

    public override void UpdateFX(Camera cam, ref Vector3 position, ref Quaternion rotation, ref float fov)
    {
        // Incoming power values are not range-checked, so they are clamped here.
        amount = Mathf.Clamp01(amount);
        float output = amount;
        if(curve != null)
        {
            output = curve.Evaluate(amount);
        }

        // With the defaults, full output moves the camera 0.75 forward and, because
        // maxVOFDecrement is negative, widens the fov by 25 degrees.
        position += cam.transform.forward * (-maxZoomDistance * output);
        fov -= maxVOFDecrement * output;
    }


    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        base.NotifyGameStateEvent(type, sender, args);
        if(type == GameStateEventType.OnUIPowerIncrement)
        {
            if(args is float)
            {
                // Stops a running cancel tween so that it does not overwrite the value set on the
                // next line.
                DOTween.Kill(this);
                this.amount = (float)args;
            }
        }
        else if(type == GameStateEventType.OnUIPowerButtonCanceled)
        {
            if(amount > 0)
            {
                DOTween.Kill(this);
                DOTween.To(() => amount, (value) => amount = value, 0, animationDurationCanceled).SetEase(Ease.InOutQuad).SetTarget(this);
            }
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        base.NotifyWorldEvent(type, sender, interactor, args);
        if(type == GameWorldEventType.CueBallFired)
        {
            DOTween.Kill(this);
            DOTween.To(() => amount, (value) => amount = value, 0, animationDurationRelease).SetEase(Ease.OutCubic).SetTarget(this);
        }
    }
}
