/*
 * Replaces the engine's bounce with a computed reflection when this sphere leaves contact with a
 * masked obstacle, so hits resolve predictably. LateUpdate derives velocity from frame-to-frame
 * position only while nothing is touching; OnCollisionEnter uses that velocity to sphere-cast
 * ahead, find where the sphere meets the struck collider and store a reflected direction for that
 * obstacle. OnCollisionExit then, if timing, speed and distance checks pass, moves the body onto
 * the reflected path and sets its velocity, also pushing a pool ball it struck. Entering aim state
 * clears all stored contacts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// This script will bypass the standard reflection to make an obstacle hit have predictable
// results in highly chaotic physics environments.

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
public class RiggedReflection : GameEventListener {
    /// <summary>
    /// Per-obstacle record that lives across enter and exit and across repeated collisions with the
    /// same object until ResetData.
    /// </summary>
    private class ContactInfo {
        public bool HasContact = false;

        public Vector3 Reflection = Vector3.zero;
        public Vector3 OutVector = Vector3.zero;
        public Vector3 EnterHitPoint = Vector3.zero;

        /// <summary>
        /// Time of the last reflection accepted by TestHistoryTimestamp for this object.
        /// </summary>
        public float CollisionHistoryTimestamp = 0f;
        /// <summary>
        /// Time of the latest OnCollisionEnter with this object, compared against the clock at
        /// exit.
        /// </summary>
        public float EnterExitTimestamp = 0f;
    }
    [SerializeField] private bool debugMode = false;

    #region I can't really detail this
    // The object that'll interact with the physics
    [SerializeField]
    private LayerMask mask;

    private Transform myTransform;
    private Rigidbody myBody;
    private PhysicMaterial myPhysicsMaterial;

    // The radius of the object for raycast purposes
    private float radius;

    // Just to keep track of our velocity, can't believe Unity doesn't offer this out of the box
    private Vector3 previousPos;

    /// <summary>
    /// Recomputed only on frames with no contact, so during a collision it still holds the
    /// pre-impact velocity; exit overwrites it with the rigged velocity.
    /// </summary>
    public Vector3 currentVelocity;

    // Do we touch something?
    private bool anyHasContact = false;

    // How much energy (in %) we keep once we hit a bumper? (makes things more true to life if not enough of this is transfered)
    [SerializeField] private float billardEnergyTransfer = 0.35f;
    [SerializeField] private float minimalEnergyTransfer = 0.1f;

    /// <summary>
    /// Length of the predictive cast in radii: with a radius of 0.5 the cast reaches 5 units.
    /// </summary>
    [SerializeField] private float raycastPredictRadiusFactor = 10f;
    #endregion I can't really detail this



    /// <summary>
    /// Objects with any of these tags are ignored even when their layer is in the mask.
    /// </summary>
    [SerializeField] private string[] cullingTags = { "Surface" };

    //How long should contactInfo stay in "Contact"-mode before bypassing the reflection
    private float bypassMaxExitDuration = 0.3f;

    //If an object doesn't change within this timeframe he is considered to be enclosed and the reflection will be bypassed
    private float bypassSameObjectCooldown = 0.5f;

    //ignore small collisions
    private float bypassMinVelocity = 0.05f;

    //ignore repositioning when to far away
    private float bypassCollStayDistance = 0.175f;

    /// <summary>
    /// Keyed by the collided GameObject; entries are only removed by ResetData.
    /// </summary>
    Dictionary<GameObject, ContactInfo> contactInfos = new Dictionary<GameObject, ContactInfo>();

    void Start() {
        myTransform = transform;
        myBody = GetComponent<Rigidbody>();
        radius = GetComponent<SphereCollider>().radius;

        Collider col = GetComponent<Collider>();
        if (col != null)
            myPhysicsMaterial = col.sharedMaterial != null ? col.sharedMaterial : col.material;

        // Seeding the previous position keeps the first LateUpdate velocity at zero instead of a
        // jump from the origin.
        previousPos = myTransform.position;
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args) {
        if (type == GameStateEventType.EnterGameState_Aim)
            ResetData();
    }
    void ResetData() {
        contactInfos.Clear();

        currentVelocity = Vector3.zero;
        anyHasContact = false;
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args) {

    }

    void LateUpdate() {
        Vector3 currentPos = myTransform.position;

        // Any collision callback since the last LateUpdate freezes velocity at its free-flight
        // value, so contact jitter does not corrupt it; the flag is cleared every frame.
        if (!anyHasContact)
            currentVelocity = (currentPos - previousPos) / Time.deltaTime;

        previousPos = currentPos;
        anyHasContact = false;
    }

    void OnCollisionEnter(Collision collision) {
        GameObject coll = collision.gameObject;
        if (collision.contacts.Length == 0 || !CheckLayerMaskAndTag(coll.layer, coll.tag))
            return;

        anyHasContact = true;

        // Reusing the record keeps CollisionHistoryTimestamp, and any earlier Reflection, from
        // previous hits on the same object.
        ContactInfo info = contactInfos.ContainsKey(coll) ? contactInfos[coll] : new ContactInfo();
        info.HasContact = true;

        info.EnterExitTimestamp = Time.realtimeSinceStartup;

        float speed = currentVelocity.magnitude;
        // Slow contacts are recorded without a new reflection, leaving whatever Reflection the
        // record already held.
        if (speed < bypassMinVelocity) {
            contactInfos[coll] = info;
            return;
        }

        Vector3 initialDir = currentVelocity / speed;
        // Moves the cast origin one radius back from the last free-flight position against the
        // direction of travel, so the cast starts clear of the obstacle.
        Vector3 collPoint = previousPos - initialDir * radius;
        if (debugMode) {
            Debug.DrawRay(collPoint, initialDir * radius * raycastPredictRadiusFactor, Color.magenta, 100f);
            Debug.DrawLine(collPoint, collision.transform.position, Color.blue, 100f);
        }

        RaycastHit[] predictCollHits = Physics.SphereCastAll(collPoint, radius, initialDir, radius * raycastPredictRadiusFactor, mask);
        // SphereCastAll returns hits in no set order, so they are sorted nearest first to take the
        // first surface along the path.
        if (predictCollHits.Length > 1) {
            Array.Sort(predictCollHits, delegate (RaycastHit a, RaycastHit b) {
                return a.distance.CompareTo(b.distance);
            });
        }

        // Fallback normal pointing from this sphere to the obstacle's centre, kept when no cast
        // hit matches.
        info.OutVector = (collision.transform.position - transform.position).normalized;

        CopyCatCollider copyCatCol = collision.gameObject.GetComponent<CopyCatCollider>();
        foreach (RaycastHit hit in predictCollHits) {
            // Hits within one radius, including casts that overlap at the start with distance 0,
            // are skipped.
            if (hit.distance <= radius)
                continue;

            // A CopyCatCollider on the obstacle lets a hit on its copy collider count as a hit on
            // the obstacle itself.
            bool isCopyCatCol = copyCatCol != null && copyCatCol.GetCopyCollider() == hit.collider;
            if (hit.collider == collision.collider || isCopyCatCol) {
                Vector3 origin = hit.point + hit.normal * radius;
                info.EnterHitPoint = origin;
                info.OutVector = hit.normal;
                info.Reflection = Vector3.Reflect(initialDir, -info.OutVector);
                // Clamping y to zero and renormalising keeps the bounce from pointing downward:
                // (0.6, -0.8, 0) becomes (0.6, 0, 0) and then (1, 0, 0).
                info.Reflection.y = Mathf.Max(0, info.Reflection.y);
                info.Reflection.Normalize();

                if (debugMode) {
                    Debug.DrawRay(hit.point, Vector3.up, Color.black, 5f);
                    Debug.DrawRay(hit.point, info.Reflection, Color.red, 5f);
                    Debug.DrawLine(origin, hit.transform.position, Color.gray, 5f);
                    Debug.DrawLine(origin, hit.point, Color.blue, 5f);
                }
                break;
            }
        }

        if (contactInfos.ContainsKey(coll))
            contactInfos[coll] = info;
        else
            contactInfos.Add(coll, info);
    }

    void OnCollisionStay(Collision collision) {
        GameObject coll = collision.gameObject;
        if (!CheckLayerMaskAndTag(coll.layer, coll.tag))
            return;

        anyHasContact = true;
    }

    void OnCollisionExit(Collision collision) {
        GameObject coll = collision.gameObject;
        if (!contactInfos.ContainsKey(coll) || !CheckLayerMaskAndTag(coll.layer, coll.tag))
            return;

        anyHasContact = true;

        ContactInfo info = contactInfos[coll];

        // Counted before this contact is cleared, so it still includes this object.
        int activeContacts = GetActiveContactCount();
        info.HasContact = false;

        if (info.Reflection == Vector3.zero) {
            Log("Skip: currentReflection zero: " + collision.gameObject.name);
            return;
        }

        // The exit must come within 0.3 s of the latest enter; longer contacts are left to the
        // engine.
        if (!TestEnterExitTimeStamp(info)) {
            Log("Skip: enter-exit time to large, with: " + collision.gameObject.name);
            return;
        }

        // Passing stamps the time before the later checks run, so another exit with this object
        // within 0.5 s is rejected even if this one fails further down.
        if (!TestHistoryTimestamp(info)) {
            Log("Skip: impact with same object happend to soon - most likely its enclosed! @ " + collision.gameObject.name);
            return;
        }

        float speed = currentVelocity.magnitude;
        if (speed < bypassMinVelocity) {
            Log("Skip: velocity to low [" + speed + "] @ " + collision.gameObject.name);
            return;
        }

        Vector3 curPosition = myTransform.position;
        float distToHitPos = (info.EnterHitPoint - curPosition).magnitude;
        if (distToHitPos > bypassCollStayDistance) {
            Log("Skip: distance to great: " + distToHitPos + ", with: " + collision.gameObject.name);
            return;
        }

        if (activeContacts <= 1) {
            // With at most one active contact, the sphere is placed the same distance from the
            // contact centre along the reflection, and previousPos follows so the jump is not read
            // as velocity.
            previousPos = myTransform.position = info.EnterHitPoint + info.Reflection * distToHitPos;
        } else {
            Log("Skip repositioning: to many contacts: " + activeContacts);
        }

        Log("Apply rigged reflection: " + coll.name + ", Reflection: " + info.Reflection);

        // Adds an extra bounce on the next object if it's a pool ball
        // That means the "fake" trajectory will look pretty damn good
        float energyLoss = 0.0f;
        if (collision.gameObject.CompareTag("PoolBall")) {
            Rigidbody colBody = collision.gameObject.GetComponent<Rigidbody>();
            if (colBody != null) {
                // With the default 0.35 the pool ball keeps 65% of its velocity, then gets a push
                // of minimalEnergyTransfer along -OutVector.
                Vector3 hitVelocity = colBody.velocity * (1 - billardEnergyTransfer);

                hitVelocity += -info.OutVector * minimalEnergyTransfer;

                colBody.velocity = hitVelocity;

                // Ratio of the ball's new speed to ours, capped at 1: a ball at 1 with our speed
                // at 4 gives 0.25, so we keep 75% of our speed.
                energyLoss = Mathf.Clamp01(hitVelocity.magnitude / speed);
            }
        }

        float bounceMultiplier = GetAVBounciness(collision);
        // Horizontal reflections give 0 (clamped from -0.25), so the rigged velocity is used
        // unblended and spin is zeroed; straight up gives 1.25, clamped to 1, so the engine's
        // velocity is kept.
        float bounciness = Mathf.Clamp01(Vector3.Dot(info.Reflection, Vector3.up) * 1.5f - 0.25f);
        Vector3 reflVelocity = info.Reflection * (speed * (1f - energyLoss) * bounceMultiplier);
        myBody.angularVelocity *= bounciness * bounceMultiplier  * 1f; //account for later coll
        myBody.velocity = currentVelocity = Vector3.Lerp(reflVelocity, myBody.velocity, bounciness);
    }

    int GetActiveContactCount() {
        int count = 0;
        foreach (KeyValuePair<GameObject, ContactInfo> kvp in contactInfos) {
            if (kvp.Value.HasContact)
                count++;
        }
        return count;
    }

    bool TestEnterExitTimeStamp(ContactInfo info) {
        return Time.realtimeSinceStartup - info.EnterExitTimestamp < bypassMaxExitDuration;
    }

    bool TestHistoryTimestamp(ContactInfo info) {
        float cur = Time.realtimeSinceStartup;
        if (cur - info.CollisionHistoryTimestamp >= bypassSameObjectCooldown) {
            info.CollisionHistoryTimestamp = cur;
            return true;
        } else
            return false;
    }

    bool CheckLayerMaskAndTag(int layer, string tag) {
        int layerBit = 1 << layer;
        return ((layerBit & mask) == layerBit && Array.IndexOf(cullingTags, tag) == -1);
    }

    float GetAVBounciness(Collision collision) {
        if (myPhysicsMaterial == null || collision == null)
            return 1.0f;

        PhysicMaterial otherMaterial = collision.collider.sharedMaterial;
        if (otherMaterial == null)
            otherMaterial = collision.collider.material;
        if (otherMaterial == null)
            return 1.0f;

        // The two bounciness values are averaged; 1 is returned above when either material is
        // missing.
        return (myPhysicsMaterial.bounciness + otherMaterial.bounciness) / 2f;
    }

    void Log(string str) {
        if (debugMode)
            Debug.Log(str);
    }
}
