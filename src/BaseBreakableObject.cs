/*
 * Turns a solid object into physics debris when something hits it hard enough, and can put it back
 * together later. SaveState records the intact layout: the solid container's local pose, the
 * fractured container's world pose and each piece's local pose and scale. HandleCollision filters
 * contacts by speed and timing, then either calls Fracture and starts the HandleRemoval coroutine,
 * or plays a bounce sound. Fracture swaps the solid container for the fractured one, pushes the
 * pieces apart and spawns a copy of the FX template. RestoreState first stops removal and its
 * tweens, then writes every stored value back.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BaseBreakableObject : RestorableGameObject {
    [SerializeField]
    private GameObject solidContainer;  // Solid rigidbody container object
    [SerializeField]
    private GameObject fracturedRigidBodyContainer; // Fractured rigidbody container object
    [SerializeField]
    private GameObject fracturedFXContainer;    // Fractured fx container object
    [SerializeField]
    private float relativeBreakImpactVelocity = 0.25f;
    [SerializeField]
    private float breakForceMultiplier = 20.0f;
    /// <summary>
    /// Clamped to 0..1 inside Fracture. It splits each piece's force between a radial explosion and
    /// a push along the impact velocity.
    /// </summary>
    [SerializeField]
    [Tooltip("Zero = flat, One = Radial explosion")]
    private float breakForceDirectionRatio = 0.5f;
    [SerializeField]
    private float removalDuration = 0.50f;
    [SerializeField]
    private bool autoTransferBodyMass = true;

    /// <summary>
    /// Target scale for the shrink tweens in HandleRemoval.
    /// </summary>
    private Vector3 smallVec = new Vector3(0.01f, 0.01f, 0.01f);

    // Stored state members - Standard breakable objects
    private Rigidbody solidBody;
    private Vector3 solidBodyIdentPos;
    private Quaternion solidBodyIdentRot;
    public bool IsBroken { get; private set; }
    /// <summary>
    /// Both timestamps use realtimeSinceStartup, so the debounce windows in HandleCollision ignore
    /// Time.timeScale.
    /// </summary>
    private float lastCollisionTimestamp = -1;
    private float lastRestoreTimestamp = -1;
    /// <summary>
    /// RestoreState reapplies this because HandleRemoval deactivates the whole object.
    /// </summary>
    private bool storeStateGOActive;

    // Stored state members - Fractured
    private Vector3 fracturedIdentityPos;
    private Quaternion fracturedIdentityRot;
    /// <summary>
    /// The four piece arrays are parallel: index i in each position, rotation and scale array
    /// belongs to rigidBodies[i].
    /// </summary>
    private Rigidbody[] rigidBodies;
    private Vector3[] rigidBodyIdentPositions;
    private Quaternion[] rigidBodyIdentRotations;
    private Vector3[] rigidBodyIdentScales;
    /// <summary>
    /// Spawned copy of fracturedFXContainer, destroyed on restore. The container itself stays an
    /// inactive template.
    /// </summary>
    private GameObject fxInstance;
    private RandomAudioPlaylist audioPlaylistFracture;
    private RandomAudioPlaylist audioPlaylistBounce;

    protected override void Start() {
        base.Start();

        // Counts startup as a restore, which gives the 0.5 second no-break grace in
        // HandleCollision.
        lastRestoreTimestamp = Time.realtimeSinceStartup;
        // Playlists are assigned by hierarchy order: the first found plays fracture sounds and the
        // second plays bounce sounds. With fewer than two, the missing ones stay null and are
        // skipped.
        RandomAudioPlaylist[] playlists = GetComponentsInChildren<RandomAudioPlaylist>(true);
        if (playlists.Length > 0) {
            audioPlaylistFracture = playlists[0];
        }
        if (playlists.Length > 1) {
            audioPlaylistBounce = playlists[1];
        }
    }
    public override void SaveState() {
        // Saving is skipped while broken so the scattered debris layout is never stored as the
        // identity layout.
        if (!IsBroken) {
            base.SaveState();
            StoreIdentityValues();
        }
    }
    private void StoreIdentityValues() {
        storeStateGOActive = gameObject.activeSelf;
        gameObject.SetLayerRecursive(LayerMask.NameToLayer("BreakableObjects"));
        // Store solid container values
        solidBody = solidContainer.GetComponentInChildren<Rigidbody>();
        // The solid pose is stored locally. The fractured container's pose is stored in world
        // space because Fracture moves it in world space to the solid's pose.
        solidBodyIdentPos = solidContainer.transform.localPosition;
        solidBodyIdentRot = solidContainer.transform.localRotation;
        // Store fractured container values
        if (fracturedRigidBodyContainer != null) {
            fracturedIdentityPos = fracturedRigidBodyContainer.transform.position;
            fracturedIdentityRot = fracturedRigidBodyContainer.transform.rotation;
            // Hide fractured container
            fracturedRigidBodyContainer.SetActive(false);
            // Get the container's rigidbodies
            rigidBodies = fracturedRigidBodyContainer.GetComponentsInChildren<Rigidbody>(true);
            rigidBodyIdentPositions = new Vector3[rigidBodies.Length];
            rigidBodyIdentRotations = new Quaternion[rigidBodies.Length];
            // Scale is stored because HandleRemoval shrinks each piece and RestoreState must grow
            // it back.
            rigidBodyIdentScales = new Vector3[rigidBodies.Length];

            for (int i = 0; i < rigidBodies.Length; i++) {
                Rigidbody rigidBody = rigidBodies[i];
                rigidBodyIdentPositions[i] = rigidBody.transform.localPosition;
                rigidBodyIdentRotations[i] = rigidBody.transform.localRotation;
                rigidBodyIdentScales[i] = rigidBody.transform.localScale;
                rigidBody.gameObject.layer = LayerMask.NameToLayer("BreakableObjectDebris");
                // The debris tag is what HandleCollision checks to treat piece-on-object hits more
                // weakly.
                rigidBody.gameObject.tag = "BreakableObjectDebris";

                if (autoTransferBodyMass && solidBody != null) {
                    // Example: a solid mass of 3 split over 6 pieces gives each piece a mass of
                    // 0.5.
                    rigidBody.mass = solidBody.mass / rigidBodies.Length;
                }
            }
        }

        // Hide fractured fx container
        if (fracturedFXContainer != null) {
            // The FX container is stopped, cleared and set not to play on awake so it can serve as
            // a silent template. Fracture turns playOnAwake back on for its copy.
            ParticleSystem[] particleSystems = fracturedFXContainer.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var particleSystem in particleSystems) {
                particleSystem.playOnAwake = false;
                particleSystem.Stop();
                particleSystem.Clear();
            }
            fracturedFXContainer.SetActive(false);
        }
    }
    public override void RestoreState() {
        base.RestoreState();
        IsBroken = false;
        lastRestoreTimestamp = Time.realtimeSinceStartup;
        // Removal is stopped before any scale is written. Otherwise the coroutine or a running
        // tween could keep shrinking pieces or hide the object after the restore.
        StopRemoval();
        // Restore state to all fractured rigidbodies
        if ((rigidBodies != null) && (rigidBodies.Length > 0)) {
            for (int i = 0; i < rigidBodies.Length; i++) {
                var body = rigidBodies[i];
                // Velocities are zeroed and the bodies put to sleep so restored pieces do not
                // carry motion from the break.
                body.angularVelocity = body.velocity = Vector3.zero;
                body.Sleep();
                body.transform.localPosition = rigidBodyIdentPositions[i];
                body.transform.localRotation = rigidBodyIdentRotations[i];
                body.transform.localScale = rigidBodyIdentScales[i];
                body.useGravity = true;
                body.isKinematic = false;
            }
        }
        // Solid container
        solidContainer.SetActive(true);
        solidContainer.transform.localPosition = solidBodyIdentPos;
        solidContainer.transform.localRotation = solidBodyIdentRot;
        solidBody.angularVelocity = solidBody.velocity = Vector3.zero;
        solidBody.Sleep();
        // Fractured container
        if (fracturedRigidBodyContainer != null) {
            fracturedRigidBodyContainer.transform.position = fracturedIdentityPos;
            fracturedRigidBodyContainer.transform.rotation = fracturedIdentityRot;
            fracturedRigidBodyContainer.SetActive(false);
        }
        // Remove fractured FX
        if (fxInstance != null) {
            Destroy(fxInstance);
            fxInstance = null;
        }
        // Restore ourself
        gameObject.SetActive(storeStateGOActive);
    }

    private void OnCollisionEnter(Collision collision) {
        if (IsBroken)
            return;

        HandleCollision(collision);
    }
    /// <summary>
    /// Stay contacts are handled as well as new ones, so an object can still break under sustained
    /// pressure once the debounce windows allow it.
    /// </summary>
    private void OnCollisionStay(Collision collision) {
        if (IsBroken)
            return;

        HandleCollision(collision);
    }

    private void HandleCollision(Collision collision) {
        Vector3 contactVelocity = collision.relativeVelocity;
        float contactVelocityLength = contactVelocity.magnitude;

        // Relative speeds of 0.1 or less are ignored outright. They neither play a sound nor
        // dispatch an event.
        if (contactVelocityLength <= 0.1f)
            return;

        // Only break when contact timestamp is not too recent after the previous contact moment
        float currentTimestamp = Time.realtimeSinceStartup;
        // At most one handled contact every 0.1 seconds, and none in the first 0.5 seconds after a
        // restore or start. The collision timestamp is only updated once both checks pass.
        if ((currentTimestamp - lastCollisionTimestamp < 0.1f) || (currentTimestamp - lastRestoreTimestamp < 0.5f))
            return;

        lastCollisionTimestamp = currentTimestamp;

        // To fracture, two of the fractured debris need to hit each other at least this velocity
        float impactVelocityMultiplier = 1.0f;
        float fractureVolumeRatio = 1;
        float impactVelocityThreshold = 4.5f * relativeBreakImpactVelocity;

        bool impactIsFromDebris = collision.gameObject.CompareTag("BreakableObjectDebris");
        // Hits from debris count at 80 percent speed, so with defaults they need more than about
        // 1.41 to break this object. A break from debris is also driven at 40 percent of the
        // contact speed.
        if (impactIsFromDebris) {
            impactVelocityMultiplier = 0.8f;
            fractureVolumeRatio = 0.4f;
        }

        if ((impactVelocityMultiplier * contactVelocityLength) > impactVelocityThreshold) {
            // Falls back to the other object's position when the collision carries no contact
            // points.
            Vector3 contactPosition = (collision.contacts.Length > 0) ? collision.contacts[0].point : collision.transform.position;
            // Example with defaults: a non-debris hit at speed 2 exceeds 1.125, so Fracture gets
            // objectVelocity 2.
            Fracture(contactVelocityLength * fractureVolumeRatio, contactPosition, contactVelocity);
            GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.BreakableObjectHitFractured, this, gameObject, collision);
            StartCoroutine("HandleRemoval");
        }
        else {
            // Play bounce fx
            if (audioPlaylistBounce != null) {
                float soundThreshold = 0.25f;
                // Maps the effective speed onto 0..1 between 0.25 and the break threshold. Example
                // with defaults: speed 0.6875 gives (0.4375 / 0.875) = 0.5, so the clip gets 0.4.
                // Speeds of 0.25 or less stay at zero and play nothing.
                float playLerp = Mathf.Clamp01((impactVelocityMultiplier * contactVelocityLength - soundThreshold) / (impactVelocityThreshold - soundThreshold));
                if (playLerp > 0)
                    audioPlaylistBounce.PlayRandomClip(Mathf.Lerp(0.15f, 0.65f, playLerp));
            }

            GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.BreakableObjectHitSolid, this, gameObject, collision);
        }
    }

    private void Fracture(float objectVelocity, Vector3 impactPosition, Vector3 impactDirection) {
        IsBroken = true;

        // Disable solid body
        solidContainer.SetActive(false);

        // Enable fractured body
        if (fracturedRigidBodyContainer != null) {
            // The solid's current world pose is used, so debris appears wherever the solid has
            // moved. Deactivating the solid does not change its transform.
            fracturedRigidBodyContainer.transform.position = solidContainer.transform.position;
            fracturedRigidBodyContainer.transform.rotation = solidContainer.transform.rotation;
            fracturedRigidBodyContainer.SetActive(true);
        }
        // Apply explosion forces
        if ((rigidBodies != null) && (rigidBodies.Length > 0)) {
            // Clamp01 writes the clamped value back into the serialized field.
            breakForceDirectionRatio = Mathf.Clamp01(breakForceDirectionRatio);
            foreach (var body in rigidBodies) {
                // Example: speed 2, multiplier 20 and 8 pieces give 5 per piece. A ratio of 0.5
                // sends 2.5 into the explosion and 2.5 along impactDirection. That direction is
                // the unnormalized relative velocity, so this part also grows with contact speed.
                float bodyForceStrength = objectVelocity * breakForceMultiplier / rigidBodies.Length;
                // The float.MaxValue radius keeps every piece inside the explosion's range.
                body.AddExplosionForce(bodyForceStrength * breakForceDirectionRatio, impactPosition, float.MaxValue);
                body.AddForceAtPosition(impactDirection * bodyForceStrength * (1.0f - breakForceDirectionRatio), impactPosition);
            }
        }

        // Enable fractured FX container
        if (fracturedFXContainer != null) {
            fxInstance = Instantiate(fracturedFXContainer);
            ParticleSystem[] particleSystems = fxInstance.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var particleSystem in particleSystems) {
                // playOnAwake is set before activation so every particle system starts as soon as
                // the copy is enabled.
                particleSystem.playOnAwake = true;
            }
            fxInstance.transform.position = solidContainer.transform.position;
            fxInstance.transform.rotation = solidContainer.transform.rotation;
            fxInstance.gameObject.SetActive(true);
        }

        // Play fracture fx
        if (audioPlaylistFracture != null) {
            audioPlaylistFracture.PlayRandomClip();
        }
    }

    IEnumerator HandleRemoval() {
        // With no pieces the coroutine ends at once and the object is never hidden.
        if ((rigidBodies != null) && (rigidBodies.Length > 0)) {
            // Wait till destroying
            yield return new WaitForSeconds(1.5f);
            foreach (var body in rigidBodies) {
                // Each piece shrinks over a random 0.5 to 1.5 times removalDuration, after a
                // random delay of 0 to removalDuration. The longest case, 1.0 + 1.5, equals the
                // 2.5 times wait below. With defaults the tweens end within 1.25 seconds.
                body.transform.DOScale(smallVec, Random.Range(removalDuration * 0.5f, removalDuration * 1.5f)).SetDelay(Random.Range(0.0f, removalDuration));
            }
            yield return new WaitForSeconds(removalDuration * 2.5f);
            // Hide ourselves
            this.gameObject.SetActive(false);
        }
    }
    private void StopRemoval() {
        // A coroutine started by name can only be stopped by name, which is why HandleCollision
        // starts it with a string.
        StopCoroutine("HandleRemoval");
        // Cancel tweens
        if (rigidBodies != null) {
            foreach (var body in rigidBodies) {
                // Kills the tweens by target transform, which cancels the scale tweens
                // HandleRemoval started on each piece.
                DG.Tweening.DOTween.Kill(body.transform);
            }
        }
    }
}
