using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Illustrates the path the cueball will take when striking it with the cue, showing potential down-the-line secondary contact.
/// </summary>
public class ShotIndicator : MonoBehaviour, ITransitionEventListener
{
    //-------------------------------------------
    // Controlled variables
    [HideInInspector]
    public float Angle;
    /// <summary>
    /// -1 when the first hit is not a pool ball. Otherwise it is the cut angle divided by 90,
    /// clamped: 0 head-on, 1 at a 90 degree graze. RadialCueAngleInput reads it to damp aiming.
    /// </summary>
    public float HasFirstBallContact
    {
        get;
        private set;
    }
    /// <summary>
    /// Same encoding, for the ball hit after the first bounce.
    /// </summary>
    public float HasSecondBallContact
    {
        get;
        private set;
    }
    [HideInInspector]
    public float Power;

    //-------------------------------------------
    // Settings
    [SerializeField]
    private float uiStartCircleRadius = 0.03f;
    [SerializeField]
    private float uiEndCircleRadius = 0.025f;
    [SerializeField]
    private float connectDistanceOffset = -55f;
    [SerializeField]
    private float powerMinWidth = 15f;
    [SerializeField]
    private float powerMaxWidth = 35f;

    [SerializeField]
    private RectTransform circleStart;
    [SerializeField]
    private RectTransform circleHit;
    [SerializeField]
    private RectTransform lineConnect;
    [SerializeField]
    private RectTransform lineReflectCue;

    [SerializeField]
    private RectTransform circleSecondaryHit;
    [SerializeField]
    private RectTransform lineSecondaryConnect;
    [SerializeField]
    private RectTransform lineSecondaryReflectCue;

    [SerializeField]
    private LayerMask layerMask;
    [SerializeField]
    private LayerMask secondaryHideMask;

    private Transform cueBall;
    private Collider cueCollider;
    private RectTransform parentCanvasRect;

    private UIRepeatTextureBySize lineConnectRepeat;
    private UIRepeatTextureBySize lineSecondaryConnectRepeat;

    private bool isInitialized;

    void Start()
    {
        parentCanvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        lineConnectRepeat = lineConnect.GetComponent<UIRepeatTextureBySize>();
        lineSecondaryConnectRepeat = lineSecondaryConnect.GetComponent<UIRepeatTextureBySize>();
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload)
    {
        if (type == SceneChangeEventType.AfterSaveDataRestored)
        {
            FindReferences();
        }
    }

    private void FindReferences()
    {
        cueBall = GameObject.FindGameObjectWithTag("CueBall").transform;
        cueCollider = cueBall.GetComponent<Collider>();

        CueController cueController = GameObject.FindObjectOfType<CueController>();
        if (cueController != null)
        {
            Angle = cueController.Angle;
        }

        HasFirstBallContact = -1f;
        HasSecondBallContact = -1f;
        isInitialized = true;
    }

    private void OnDisable()
    {
        // Reset so aiming is not damped while the indicator is off.
        HasFirstBallContact = -1f;
        HasSecondBallContact = -1f;
    }

    private void LateUpdate()
    {
        if (!isInitialized)
        {
            return;
        }

        // a position far away, used to hide the ui elements
        float lengthCap = 10000f;

        // inserting world and screen space here due to some scaling related issue, could probably be resolved
        float rad = Angle * Mathf.Deg2Rad;
        // Elements moved here are out of view; this is how unused parts are hidden.
        Vector3 farAway = new Vector3(lengthCap, transform.position.y, 0f);

        // - compensate for the radius of the cueball and move it in direction of the cue, this way we replace the old raytrace to mouse position
        Vector3 cueBallPos = cueBall.transform.position;
        // Angle 0 points along +z and 90 along +x.
        Vector3 cueDir = new Vector3(Mathf.Sin(rad), 0f, Mathf.Cos(rad)).normalized;
        Vector3 firstRaycastStart = cueBallPos + cueDir * 0.0285f;
        firstRaycastStart.y = 0.7935f;
        circleStart.position = cueBallPos;

        RaycastHit hitInfo;
        Vector3 mainConnectOrigin = farAway;
        DynamicObject_Teleporter teleporter = null;
        // When nothing is hit, only the secondary elements are moved away. circleHit, lineConnect,
        // lineReflectCue and both contact values keep the last frame's state.
        if (FireRayCast(firstRaycastStart, 0.0285f, cueDir, out hitInfo, layerMask, out teleporter))
        {
            mainConnectOrigin = firstRaycastStart + cueDir * hitInfo.distance;
            circleHit.position = mainConnectOrigin;
            // Clamped in place, so the public field is left in 0..1.
            Power = Mathf.Clamp01(Power);
            lineConnectRepeat.UVScale = 1f + Power;

            lineConnect.position = firstRaycastStart + cueDir * uiStartCircleRadius;
            lineConnect.localRotation = Quaternion.Euler(0, 0, -Angle);
            // Line length in canvas units: world hit distance over canvas scale, plus
            // connectDistanceOffset, floored at 0. Canvas scale 0.01 and a hit 1 unit away give
            // 100 - 55 = 45.
            lineConnect.sizeDelta = new Vector2(Mathf.Lerp(powerMinWidth, powerMaxWidth, Power), Mathf.Max(0, (hitInfo.distance / parentCanvasRect.localScale.x) + connectDistanceOffset));

            // Reflect does not depend on the normal's sign. y is flattened so the bounce stays in
            // the horizontal plane.
            Vector3 firstReflect = Vector3.Reflect(cueDir, -hitInfo.normal);
            firstReflect.y = 0f;
            firstReflect.Normalize();

            // track whether the line passed through a ball, if it did we stop the path and do not show secondary lines
            if (hitInfo.collider.gameObject.tag == "PoolBall")
            {
                lineReflectCue.position = mainConnectOrigin + (-hitInfo.normal * (uiEndCircleRadius * 3f)); // * 3f to make a pbetter visual transition
                lineReflectCue.rotation = Quaternion.LookRotation(Vector3.up, -hitInfo.normal);
                // A 45 degree cut gives 0.5.
                HasFirstBallContact = Mathf.Clamp01(Vector3.Angle(-hitInfo.normal, cueDir) / 90f);
            }
            else
            {
                lineReflectCue.position = farAway;
                HasFirstBallContact = -1f;
            }

            // handle teleportation
            if (teleporter != null)
            {
                firstReflect = cueDir;
                // Past a teleporter the path continues straight from the destination. It is pushed
                // out 1.1 times the trigger radius so the second cast starts outside it.
                mainConnectOrigin = teleporter.GetDestinationSpawnPoint(0.0285f) + (firstReflect * teleporter.GetTriggerRadius() * 1.1f); // face the dest center with a little offset checked on radius + 10
            }

            // begin a second raycast from circlehit to reflection ray hit, we can assume that the reflect ray never will hit the ball because of opposite angle
            Vector3 secondRaycastStart = mainConnectOrigin + (firstReflect * 0.0285f);
            lineSecondaryConnect.position = mainConnectOrigin + (firstReflect * uiStartCircleRadius);
            lineSecondaryConnect.rotation = Quaternion.LookRotation(Vector3.up, firstReflect);
            lineSecondaryConnectRepeat.UVScale = 1f + Power;

            // hacky fix to some mma's that have no reflect and form a second hit on the first were they started, this way we skip calculating the secondary hit if the layer of the first hit is marked to skip here
            bool calcSecondHit = true;
            // Layers in secondaryHideMask never show a secondary hit.
            int hitLayerMask = 1 << hitInfo.collider.gameObject.layer;
            if (((int)secondaryHideMask & hitLayerMask) == hitLayerMask)
            {
                calcSecondHit = false;
            }
            else if ((Vector3.Dot(firstReflect, -cueDir)) > 0.9985f)
            {
                // also done in case we followed a reflect 
                calcSecondHit = false;
            }

            RaycastHit secondHit;
            // The cast runs even when calcSecondHit is false, and it overwrites teleporter.
            bool secondaryHitFound = FireRayCast(secondRaycastStart, 0.0285f, firstReflect, out secondHit, layerMask, out teleporter);
            // Hits no farther than the cast radius count as no hit.
            bool validDistanceSecond = secondHit.distance > 0.0285f;
            if (calcSecondHit && secondaryHitFound && validDistanceSecond)
            {
                lineSecondaryConnect.sizeDelta = new Vector2(Mathf.Lerp(powerMinWidth, powerMaxWidth, Power), Mathf.Max(0, (secondHit.distance / parentCanvasRect.localScale.x) + connectDistanceOffset));

                Vector3 secondHitPoint = secondRaycastStart + (firstReflect * secondHit.distance);
                circleSecondaryHit.position = secondHitPoint;

                if (secondHit.collider.gameObject.tag == "PoolBall")
                {
                    lineSecondaryReflectCue.position = secondHitPoint + (-secondHit.normal * (uiEndCircleRadius * 3f)); // * 3f to make a pbetter visual transition
                    lineSecondaryReflectCue.rotation = Quaternion.LookRotation(Vector3.up, -secondHit.normal);
                    HasSecondBallContact = Mathf.Clamp01(Vector3.Angle(-secondHit.normal, firstReflect) / 90f);
                }
                else
                {
                    lineSecondaryReflectCue.position = farAway;
                    HasSecondBallContact = -1f;
                }
            }
            else
            {
                // hide the line that didnt hit anything to not make it look like the source is dangling in space
                if (!calcSecondHit)
                {
                    lineSecondaryConnect.position = farAway;
                    lineSecondaryConnect.sizeDelta = Vector2.zero;
                }
                else if (!secondaryHitFound)
                {
                    // With nothing hit, the line keeps a stub length of 1 / canvas scale instead
                    // of ending in empty space.
                    lineSecondaryConnect.sizeDelta = new Vector2(Mathf.Lerp(powerMinWidth, powerMaxWidth, Power), 1f / parentCanvasRect.localScale.x);
                }

                // No second ball is shown, so its contact value is reset.
                lineSecondaryReflectCue.position = farAway;
                HasSecondBallContact = -1f;
                circleSecondaryHit.position = farAway;
            }
        }
        else
        {
            lineSecondaryReflectCue.position = farAway;
            lineSecondaryConnect.position = farAway;
            circleSecondaryHit.position = farAway;
        }
    }

    /// <summary>
    /// Fires the simple raytrace, but contains a check to ensure that we sort out the closest ball and wall as the hitt, but it also sorts out the cueball and doesnt fire if no layer hits
    /// </summary>
    private bool FireRayCast(Vector3 cueBallPos, float firstRaycastRadius, Vector3 rayDir, out RaycastHit hitInfo, LayerMask layerMask, out DynamicObject_Teleporter teleporter)
    {
        // SphereCastAll returns hits in no set order, so they are sorted by distance. The first
        // hit to pass the filters below is the nearest.
        RaycastHit[] multiHitInfo = Physics.SphereCastAll(cueBallPos, firstRaycastRadius, rayDir, Mathf.Infinity, layerMask);
        Array.Sort(multiHitInfo, (a, b) =>
        {
            return a.distance.CompareTo(b.distance);
        });

        int layerMaskInt = (int)layerMask;
        for (int i = 0; i < multiHitInfo.Length; i++)
        {
            RaycastHit candidate = multiHitInfo[i];
            // Triggers never stop the path.
            if (candidate.collider.isTrigger)
            {
                continue;
            }

            int hitLayerMask = 1 << candidate.collider.gameObject.layer;
            // resolve the closest hit from the ones of interest
            if ((layerMaskInt & hitLayerMask) != hitLayerMask)
            {
                continue;
            }

            // The cue ball's own collider is skipped.
            if (candidate.collider == cueCollider)
            {
                continue;
            }

            // Looked up on the hit collider or its parents; null for ordinary hits.
            teleporter = candidate.collider.gameObject.GetComponentInParent<DynamicObject_Teleporter>();

            hitInfo = candidate;
            return true;
        }

        teleporter = null;
        hitInfo = new RaycastHit();
        return false;
    }
}
