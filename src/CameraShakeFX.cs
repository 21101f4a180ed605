/*
 * Shakes the camera and drives a vignette and chromatic aberration effect from one decaying
 * intensity value. Game and world events raise that value through Shake, which keeps the larger of
 * the current and new amount, capped at 1. Each UpdateFX call offsets the position with Perlin
 * noise scaled by that value, then lowers it by decrementSpeed per second. While OverrideDisabled
 * is set, the post effect is turned off and the method returns early, so the amount does not
 * decay.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraShakeFX : BaseCameraFXHandler {     

    [HideInInspector]
    public bool OverrideDisabled;

    [SerializeField]
    float decrementSpeed = 1.25f;

    [SerializeField]
    float perlinTimeScale = 150;

    [SerializeField]
    float shakeMagnitude = 0.1f;

    [SerializeField]
    AnimationCurve powerIncrementCurve;

    [SerializeField]
    float eventBallCollisionPower = 0.4f;

    [SerializeField]
    float eventBreakableObjectHit = 0.1f;

    [SerializeField]
    float eventBreakableObjectFractured = 0.2f;

    [SerializeField]
    float powerIncrementMaxShake = 0.35f;

    [SerializeField]
    float postFXMaxAberration = 0.1f;

    [SerializeField]
    float postFXMaxVignet = 0.35f;

	[SerializeField]
    VignetteAndChromaticAberration postFX;


    /// <summary>
    /// Current shake intensity, held between 0 and 1 by Shake and by the decay in UpdateFX; at 0
    /// the post effect is switched off.
    /// </summary>
    private float amount;




    public override void UpdateFX(Camera cam, ref Vector3 position, ref Quaternion rotation, ref float fov)
    {
        if(OverrideDisabled)
        {
            if(postFX != null)
            {
                postFX.enabled = false;
            }
            return;
        }

        float noise = 0;
        if (amount > 0)
        {
            // Sampling at (t, -t) and (-t, t) gives two different values for the horizontal and
            // vertical offsets, and perlinTimeScale sets how fast they change.
            float t = Time.realtimeSinceStartup * perlinTimeScale;
            noise = Mathf.PerlinNoise(t, -t);

            // PerlinNoise returns roughly 0..1, so noise * 2 - 1 maps it to about -1..1 before
            // scaling; for example, noise 0.75 with amount 0.5 gives 0.25.
            float xshake = (noise * 2 - 1) * amount;
            float yshake = (Mathf.PerlinNoise(-t, t) * 2 - 1) * amount;
            position += cam.transform.right * xshake * shakeMagnitude;
            position += cam.transform.up * yshake * shakeMagnitude;
        }

        if(postFX != null)
        {
            if(amount == 0)
            {
                postFX.enabled = false;
            }
            else
            {
                postFX.enabled = true;
                // Aberration grows as the noise sample falls and scales with screen width; for
                // example, noise 0.4 and amount 0.5 give diff 0.3, which becomes 0.3 × width ×
                // postFXMaxAberration.
                var diff = (1 - Mathf.Abs(noise)) * amount;
                postFX.chromaticAberration = diff * (Screen.width * postFXMaxAberration);
                postFX.intensity = amount * postFXMaxVignet;
            }

        }
        // Linear decay: at decrementSpeed 1.25, a full shake of 1 fades out in 0.8 seconds, and
        // Max keeps the value from going below 0.
        amount = Mathf.Max(0, amount - Time.deltaTime * decrementSpeed);
    }


    /// <summary>
    /// A running shake is never lowered here, so a weaker request made while a stronger shake
    /// decays has no effect.
    /// </summary>
    public void Shake(float amount)
    {
        this.amount = Mathf.Min(1, Mathf.Max(this.amount, amount));
    }



    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        base.NotifyGameStateEvent(type, sender, args);
        if (type == GameStateEventType.OnUIPowerIncrement)
        {
            if (args is float)
            {
                float power = (float)args;
                // The UI power value is mapped through powerIncrementCurve and scaled, so a curve
                // output of 1 requests exactly powerIncrementMaxShake.
                Shake(powerIncrementCurve.Evaluate(power) * powerIncrementMaxShake);
            }
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        base.NotifyWorldEvent(type, sender, interactor, args);
        if (type == GameWorldEventType.CueBallFired)
        {
        }
        else if (type == GameWorldEventType.PoolBallHitByBall || type == GameWorldEventType.PoolBallHitByCueBall)
        {
            if (args is Collision)
            {
                // The sender ball's own speed is used in place of the collision's relative
                // velocity; for example, speed 2 with eventBallCollisionPower 0.4 requests 0.8.
                var rigidBody = sender.GetComponent<Rigidbody>();
                if(rigidBody != null)
                {
                    Shake(rigidBody.velocity.magnitude * eventBallCollisionPower);
                }
                else
                {                    
                    Shake((args as Collision).relativeVelocity.magnitude * eventBallCollisionPower);
                }               
            }
        }
        else if(type == GameWorldEventType.BreakableObjectHitFractured)
        {
            if(args is Collision)
            {
                // By default, fractured hits use a larger factor than solid hits (0.2 against
                // 0.1).
                Shake((args as Collision).relativeVelocity.magnitude * eventBreakableObjectFractured);
            }

        }
        else if (type == GameWorldEventType.BreakableObjectHitSolid)
        {
            if (args is Collision)
            {
                Shake((args as Collision).relativeVelocity.magnitude * eventBreakableObjectHit);
            }
        }
    }







}
