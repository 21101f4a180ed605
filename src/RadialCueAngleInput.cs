using UnityEngine;

/// <summary>
/// This class fires the "OnAngleChanged" events upon each changed angle.
/// Has knowledge of the gamestates "Aim" and "Play". The references are found upon the scene change event "AfterSaveDataRestored", and some other logic is done upon each new enter of the aim state.
/// Should only have connection to a GameStateManager during runtime, this class does not predict any state transitions.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class RadialCueAngleInput : GameEventListener, ITransitionEventListener
{
    //--------------------------------------------------------
    // Settings
    [SerializeField]
    private AnimationCurve distSensitivityCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    /// <summary>
    /// Grace period before a pause in dragging resets the down axis; see Update.
    /// </summary>
    private float distSenstitivityResetTime = 0.15f;
    /// <summary>
    /// Compared against GetProjectedDifference, which for unit axes is |sin| of their angle times
    /// 30. So 20 is reached at about 42 degrees from the down axis.
    /// </summary>
    private float distSensitivityMaxDistance = 20f;
    private float projectedSensitivity = 30f;
    private float anyBallContactMinFactor = 0.5f;
    private float firstBallContactFactor = 0.35f;
    private float secondBallContactFactor = 0.2f;

    //--------------------------------------------------------
    // Other
    private Camera cam;
    private Transform cueBall;
    private ShotIndicator shotIndicator;

    private bool isInitialized;
    private Vector3 oneFrameDelayMousePos;
    private bool isDraging;

    // angle referencing
    private float currentSensitivity;
    private bool previousWasNegative;
    private Vector2 downAxis;
    private Vector2 previousAxis;
    private bool maxDistWasReached;
    private float finalSensitivity = 1f;

    //--------------------------------------------------------
    public FloatEvent OnAngleChanged;

    public float Angle
    {
        get;
        set;
    }

    int currentRound = -1;

    private float mostRecentDragTimestamp = -1f;

    void Start()
    {
        cam = Camera.main;
        shotIndicator = GameObject.FindObjectOfType<ShotIndicator>();
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload)
    {
        if (type == SceneChangeEventType.AfterSaveDataRestored)
        {
            FindReferences();
        }
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        if (type == GameStateEventType.EnterGameState_Aim)
        {
            gameObject.SetActive(true);

            if (sender is GameStateManager)
            {
                int round = (sender as GameStateManager).CurrentRound;
                // Turns the cue toward the centre only on the first aim entry of each round after
                // round 0.
                if ((round > 0) && (currentRound != round))
                {
                    LookAtCenter();
                }

                currentRound = round;
            }
        }
        else if (type == GameStateEventType.EnterGameState_Play)
        {
            gameObject.SetActive(false);
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
    }

    #region Control functions outside of class via interface

    public void BeginDrag()
    {
        // Ignored until AfterSaveDataRestored has found the cue ball.
        if (!isInitialized)
        {
            return;
        }

        isDraging = true;
        ResetDownState();

        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnCueOrientationBegin, this, Angle);
    }

    public void Drag()
    {
        if (!isInitialized)
        {
            return;
        }

        isDraging = true;

        // Update uses this to keep the down axis for up to distSenstitivityResetTime between Drag
        // calls.
        mostRecentDragTimestamp = Time.realtimeSinceStartup;

        Vector2 axis = GetCurrentAxis();

        // difference on n-1 axis from mosepos to ball
        float angleDifference = GetProjectedDifference(axis, previousAxis) * currentSensitivity;

        // determine the side of the obj vs mouse and rotate accordingly
        Vector3 normalOfPrev = new Vector3(previousAxis.y, -previousAxis.x);
        bool reverse = Vector3.Dot(axis, normalOfPrev) < 0f;
        if (reverse)
        {
            angleDifference = -angleDifference;
        }

        // re-evaluate the distance sensitivity when switching direction of angletuning
        // and try with a dampedSensitivity curve baaed on the peak distance reached, so that the player have less control when aiming offens into walls or the other ball
        if (reverse != previousWasNegative)
        {
            previousWasNegative = reverse;
            // Re-bases the down and previous axis on the current one, restarting the distance
            // evaluation.
            ResetDownState();

            // no velocity for the first frame when switching, but we need to still get the result pushed to the gameobject
            // otherwise we would lose sensitivity forever after a direction switch
            if (reverse)
            {
                // With the default linear curve this step is 0.
                angleDifference = -distSensitivityCurve.Evaluate(0f);
            }
            else
            {
                angleDifference = distSensitivityCurve.Evaluate(0f);
            }
        }

        // factor in contact points for 1st and 2nd raycasts to calculate an appropriate response value (tuning resistance)
        if (shotIndicator != null)
        {
            // -1 means no ball contact, and a second-ball contact takes precedence. Head-on gives
            // factor 0.5 and a 90 degree graze 0.2 (0.35 for the first ball). A 45 degree cut on
            // the first ball gives 0.425.
            if (shotIndicator.HasSecondBallContact != -1f)
            {
                angleDifference *= Mathf.Lerp(anyBallContactMinFactor, secondBallContactFactor, shotIndicator.HasSecondBallContact);
            }
            else if (shotIndicator.HasFirstBallContact != -1f)
            {
                angleDifference *= Mathf.Lerp(anyBallContactMinFactor, firstBallContactFactor, shotIndicator.HasFirstBallContact);
            }
        }

        // Angle is not wrapped here and can pass 360 in either direction.
        Angle += (angleDifference) * finalSensitivity;
        previousAxis = axis;

        OnAngleChanged.Invoke(Angle);

        // This event carries the sensitivity, not the angle.
        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnCueOrientationDrag, this, currentSensitivity);
    }

    public void EndDrag()
    {
        if (!isInitialized)
        {
            return;
        }

        isDraging = false;
        SnapAngleValue();
        OnAngleChanged.Invoke(Angle);

        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnCueOrientationEnd, this, Angle);
    }

    public float TutorialGetAngle()
    {
        return Angle;
    }

    public void TutorialSetAngle(float value)
    {
        Angle = value;
        OnAngleChanged.Invoke(Angle);
    }

    #endregion

    private void FindReferences()
    {
        // Needs an object tagged CueBall to exist once save data is restored.
        cueBall = GameObject.FindGameObjectWithTag("CueBall").transform;

        CueController cueController = GameObject.FindObjectOfType<CueController>();
        if (cueController != null)
        {
            Angle = cueController.Angle;
        }

        isInitialized = true;
    }

    private void Update()
    {
        if (!isInitialized)
        {
            return;
        }

        if (!isDraging)
        {
            // we may get 2 frames of isdragging == false but should still not reset the sensitivity curve
            if ((Time.realtimeSinceStartup - mostRecentDragTimestamp) > distSenstitivityResetTime)
            {
                ResetDownState();
            }
        }
        else
        {
            // evalutate the control softness package based on the max distance during this "down->drag->up session
            float evalDistance = maxDistWasReached ? 1f : Mathf.Clamp01(GetProjectedDifference(GetCurrentAxis(), downAxis) / distSensitivityMaxDistance);
            maxDistWasReached = evalDistance == 1f;
            currentSensitivity = distSensitivityCurve.Evaluate(evalDistance);
        }

        // this is done on update so that we dont need to rely on update order/lateupdate
        isDraging = false;
    }

    private void LateUpdate()
    {
        // Stored after this frame's Update, so GetCurrentAxis sees the previous frame's mouse. z
        // is zeroed so the subtraction stays in screen x/y.
        oneFrameDelayMousePos = Input.mousePosition;
        oneFrameDelayMousePos.z = 0;
    }

    private float GetProjectedDifference(Vector2 vector, Vector2 onNormal)
    {
        // Length of the part of vector perpendicular to onNormal, times 30. For unit vectors this
        // is |sin| of their angle, at most 30.
        return (Vector3.Project(vector, onNormal) - (Vector3)vector).magnitude * projectedSensitivity;
    }

    private Vector2 GetCurrentAxis()
    {
        Vector3 posOnScreen = cam.WorldToScreenPoint(cueBall.position);
        posOnScreen.z = 0;
        // Unit vector from the mouse to the ball on screen. It is zero if the mouse is exactly
        // over the ball centre.
        return (posOnScreen - oneFrameDelayMousePos).normalized;
    }

    private void ResetDownState()
    {
        downAxis = previousAxis = GetCurrentAxis();
        maxDistWasReached = false;
    }

    private void SnapAngleValue()
    {
        Angle = (Angle % 360f + 360f) % 360f;
    }

    private void LookAtCenter()
    {
        // Atan2(x, z) is the ball's heading from the world origin; adding 180 points the cue back
        // toward the origin. A ball at (0,0,1) gives 180.
        Angle = 180f + Mathf.Atan2(cueBall.transform.position.x, cueBall.transform.position.z) * Mathf.Rad2Deg;
        SnapAngleValue();
        OnAngleChanged.Invoke(Angle);
    }
}
