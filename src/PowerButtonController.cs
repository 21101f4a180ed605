using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

/// <summary>
/// Handles the scale and color of the power circle, incrementing the speed variable by reading from an animation curve based on the current power value.
/// Also handles the power button content in the HUD (power text and power circle) and it triggers the events "OnButtonReleased"/"OnPowerIncrement".
/// This class also has the function called from the "Ended"-event trigger called "OnTouchUp", which in turn triggers the "OnButtonReleased" event.
/// </summary>
public class PowerButtonController : GameEventListener
{
    [SerializeField]
    public FloatEvent OnButtonReleased;
    [SerializeField]
    public FloatEvent OnPowerIncrement;

    [SerializeField]
    public RectTransform eventTrigger;
    [SerializeField]
    public RectTransform eventTriggerTarget;
    [SerializeField]
    private Text txtPower;
    [SerializeField]
    private RectTransform buttonParent;
    [SerializeField]
    private Image imgBtnShadow;
    [SerializeField]
    private Image imgBtnCircle;
    [SerializeField]
    private Image imgBtnGraphic;
    [SerializeField]
    private RectTransform rectCenter;
    [SerializeField]
    private Image imgExplosion;
    [SerializeField]
    private Gradient circleColorGradient;
    [SerializeField]
    private float animationDuration = 0.25f;
    [SerializeField]
    private AnimationCurve incrementSpeed = AnimationCurve.EaseInOut(0f, 0.2f, 1f, 0.4f);
    [SerializeField]
    private float circleMaxSize = 3f;
    [SerializeField]
    private AnimationCurve centerPulseAnimCurve;

    /// <summary>
    /// Last round seen on entering aim. It starts at -1, so the first aim entry never shows the
    /// button from here.
    /// </summary>
    private int currentRound = -1;

    /// <summary>
    /// Identity references for event trigger
    /// </summary>
    private Vector2 eventTriggerIdentSize;
    private Vector3 eventTriggerIdentPos;
    private Vector3 eventTriggerIdentAnchorMax;
    private Vector3 eventTriggerIdentAnchorMin;
    private RectTransform rectBtnCircle;

    private Vector3 btnParentIdentityPos;
    private Color circleIdentityColor;
    private bool touchIsDown;
    private float centerPulseTime;

    private float power;
    private bool wasReleased;
    private Vector3 touchDownStartPos;

    /// <summary>
    /// Caching waits a frame and an end of frame. Every later restore returns to these values, so
    /// they must be taken before any touch handling.
    /// </summary>
    IEnumerator Start()
    {
        yield return null; // need to wait for super.start to complete to make sure the game time manager is initiated
        yield return new WaitForEndOfFrame();

        eventTriggerIdentSize = eventTrigger.sizeDelta;
        eventTriggerIdentPos = eventTrigger.anchoredPosition;
        eventTriggerIdentAnchorMax = eventTrigger.anchorMax;
        eventTriggerIdentAnchorMin = eventTrigger.anchorMin;

        btnParentIdentityPos = buttonParent.anchoredPosition;
        rectBtnCircle = imgBtnCircle.GetComponent<RectTransform>();

        circleIdentityColor = imgBtnCircle.color;

        txtPower.color = Color.clear;

        rectCenter.gameObject.SetActive(false);
        rectCenter.localScale = Vector3.zero;

        // The button starts parked 250 units below with its trigger disabled, so no press is
        // possible until Show runs.
        Hide(true);
    }

    #region Input response functions called from uievent triggers

    /// <summary>
    /// Called from a ui trigger that allows the player to aim the cue
    /// </summary>
    public void OnTouchDown()
    {
        // wasReleased is cleared only by Show or a cancel. After a fired shot the button stays
        // dead until the next Show.
        if (wasReleased)
        {
            // can not restart aiming without returning to the cueball view
            return;
        }

        touchIsDown = true;

        // Stops fades and scales left from a previous release, so the tweens below start from
        // current values instead of fighting them.
        KilLAllTweens();

        // Power grows from its current value, which OnTouchUp and OnDragAreaExit reset to 0. The
        // loop ends once touchIsDown goes false.
        StartCoroutine(HandleIncrementPower());

        touchDownStartPos = Input.mousePosition;

        // start with adding a big event trigger, so that the angle control interface can be used for a while and we dont have to expand the button
        eventTrigger.anchorMax = eventTriggerTarget.anchorMax;
        eventTrigger.anchorMin = eventTriggerTarget.anchorMin;
        eventTrigger.anchoredPosition = eventTriggerTarget.anchoredPosition;
        eventTrigger.sizeDelta = eventTriggerTarget.sizeDelta;

        // change button graphic
        imgBtnGraphic.DOFade(0.0f, animationDuration);
        imgBtnShadow.DOFade(0.0f, animationDuration);
        buttonParent.DOAnchorPos(btnParentIdentityPos + new Vector3(0f, 125f, 0f), 0.5f).SetEase(Ease.InOutCubic);

        // change text
        txtPower.DOFade(1f, animationDuration);
        txtPower.text = "0";
        txtPower.color = Color.white;

        // start powerball animation
        rectCenter.gameObject.SetActive(true);
        // The pulse starts only when this scale-up completes. DOTween.Kill does not complete
        // tweens by default, so a release within animationDuration kills it and no pulse starts
        // for that press.
        rectCenter.DOScale(2f, animationDuration).OnComplete(() =>
        {
            StartCoroutine(HandleCenterPulse());
        });

        GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerButtonDown, this, null);
    }

    /// <summary>
    /// Called from a ui trigger that fires an input if one exists at the bottom of the screen (same width as the button).
    /// Called when the player releases the input.
    /// </summary>
    public void OnTouchUp()
    {
        if (wasReleased)
        {
            // has already fired
            return;
        }

        RestoreUIVisuals();

        // A release before the first power step (power still 0) counts as a cancel. Nothing fires
        // and wasReleased stays false, so the player can press again.
        if (power > 0)
        {
            Explode();

            if (OnButtonReleased != null)
            {
                // Listeners get power in the range 0..1.
                OnButtonReleased.Invoke(power);
            }
            wasReleased = true;

            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerButtonUp, this, null);
        }
        else
        {
            wasReleased = false;
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerButtonCanceled, this, null);
        }

        // Explode above reads power, so this reset must stay after it.
        power = 0f;
    }

    private void RestoreUIVisuals()
    {
        // Clearing touchIsDown ends HandleIncrementPower and HandleCenterPulse on their next
        // frame.
        touchIsDown = false;
        KilLAllTweens();

        // restore event trigger identity values
        eventTrigger.anchorMax = eventTriggerIdentAnchorMax;
        eventTrigger.anchorMin = eventTriggerIdentAnchorMin;
        eventTrigger.anchoredPosition = eventTriggerIdentPos;
        eventTrigger.sizeDelta = eventTriggerIdentSize;

        // change button graphic
        imgBtnGraphic.DOFade(1f, animationDuration);
        imgBtnShadow.DOFade(1f, animationDuration);
        rectBtnCircle.DOScale(1f, animationDuration);
        imgBtnCircle.DOColor(circleIdentityColor, animationDuration);

        // change text
        txtPower.DOFade(0.0f, animationDuration);
        buttonParent.DOAnchorPos(btnParentIdentityPos, 0.5f).SetEase(Ease.InOutCubic);

        rectCenter.DOScale(0.0f, animationDuration).OnComplete(() =>
        {
            rectCenter.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Called from a ui trigger that fires an exit an input if one exists at the bottom of the screen (same width as the button).
    /// Called when the player cancels the input when its still within the aimarea.
    /// </summary>
    public void OnDragAreaExit()
    {
        // With power at 0 this does nothing, so touchIsDown and the power coroutine keep running
        // until OnTouchUp.
        if (power > 0)
        {
            wasReleased = false;
            RestoreUIVisuals();
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerButtonCanceled, this, null);
            power = 0;
        }
    }

    #endregion

    private IEnumerator HandleIncrementPower()
    {
        while (touchIsDown)
        {
            // The curve gives power per second at the current power. With the default curve (0.2
            // at 0, 0.4 at 1) a full charge takes between 2.5 and 5 seconds of compensated time.
            // The clamp holds power at 1 while still held.
            power = Mathf.Clamp01(power + GameTimeManager.CompensatedDeltaTime * incrementSpeed.Evaluate(power));

            float scale = Mathf.Lerp(1f, circleMaxSize, power);
            rectBtnCircle.localScale = new Vector3(scale, scale, scale);

            // get color from gradient
            Color c = circleColorGradient.Evaluate(power);
            imgBtnCircle.color = c;
            txtPower.color = c;

            txtPower.text = Mathf.Round(power * 100).ToString();

            if (OnPowerIncrement != null)
            {
                OnPowerIncrement.Invoke(power);
            }

            // Sent every frame while held, also after power has reached 1.
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnUIPowerIncrement, this, power);

            yield return null;
        }
    }

    #region Gameevent handling
    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        // when we animate the camera towards a side were there is another shot to consider
        if (type == GameStateEventType.ShowCameraMovementUI || type == GameStateEventType.HideCameraMovementUI || type == GameStateEventType.RoundsAnimFinished)
        {
            if (type == GameStateEventType.ShowCameraMovementUI)
            {
                Hide(false);
            }
            else if (type == GameStateEventType.HideCameraMovementUI || type == GameStateEventType.RoundsAnimFinished)
            {
                Show();
            }
        }
        else if (type == GameStateEventType.EnterGameState_Aim)
        {
            // Re-entering aim in the same round shows the button. A new round relies on
            // HideCameraMovementUI or RoundsAnimFinished instead. The cached round is updated
            // either way.
            if (sender is GameStateManager)
            {
                int round = (sender as GameStateManager).CurrentRound;
                if (round == currentRound)
                {
                    Show();
                }

                currentRound = round;
            }
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
    }
    #endregion

    #region Button show/hide

    private void Show()
    {
        // This is the only place a fired shot re-enables pressing.
        wasReleased = false;
        eventTrigger.gameObject.SetActive(true);
        buttonParent.DOAnchorPos(btnParentIdentityPos, animationDuration).SetDelay(0.5f);
    }


    /// <summary>
    /// Disabling the trigger blocks touch input while hidden. The button sits 250 units below its
    /// rest position.
    /// </summary>
    private void Hide(bool instant)
    {
        eventTrigger.gameObject.SetActive(false);
        Vector3 targetPos = btnParentIdentityPos - new Vector3(0f, 250f, 0f);

        if (instant)
        {
            buttonParent.anchoredPosition = targetPos;
        }
        else
        {
            buttonParent.DOAnchorPos(targetPos, animationDuration).SetEase(Ease.OutCubic);
        }
    }

    #endregion

    private IEnumerator HandleCenterPulse()
    {
        while (touchIsDown)
        {
            // centerPulseTime wraps in [0,1) and is not reset between presses.
            centerPulseTime = Mathf.Repeat(centerPulseTime + GameTimeManager.CompensatedDeltaTime, 1f);
            // The pulse fades in over the first 10% of power: at power 0.05 it runs at half
            // amplitude, and from 0.1 up at full.
            float scale = centerPulseAnimCurve.Evaluate(centerPulseTime) * 2f * Mathf.Clamp01(power * 10f);
            rectCenter.localScale = new Vector3(scale, scale, scale);

            yield return null;
        }
    }

    private void Explode()
    {
        RectTransform expRect = imgExplosion.GetComponent<RectTransform>();
        // RestoreUIVisuals has only started the circle's shrink tween, so this is still the
        // charged scale. At power 1 the explosion grows to six times it.
        expRect.localScale = rectBtnCircle.localScale;
        expRect.DOScale(rectBtnCircle.localScale * (1f + power * 5f), 0.25f).SetEase(Ease.OutCubic);
        imgExplosion.color = imgBtnCircle.color;

        imgExplosion.DOFade(0f, 0.25f).OnComplete(() =>
        {
            expRect.localScale = Vector3.one;
            imgExplosion.color = Color.clear;
            // OnTouchUp has already set wasReleased, so after this hide the button stays down
            // until Show.
            Hide(false);
        }).SetEase(Ease.OutCubic);
    }

    private void KilLAllTweens()
    {
        DOTween.Kill(imgBtnShadow);
        DOTween.Kill(imgBtnCircle);
        DOTween.Kill(imgBtnGraphic);
        DOTween.Kill(rectCenter);
        DOTween.Kill(rectBtnCircle);
    }

    /// <summary>
    /// To display the toturial positions these have to be returned in ui/canvas space
    /// </summary>
    public Vector2 TutorialGetUITarget()
    {
        return rectBtnCircle.position;
    }

    public IEnumerator TutorialApplyFakeButtonpress()
    {
        // Holds for 2.65 real seconds. Power grows on compensated time, so the resulting power
        // depends on that clock.
        OnTouchDown();
        yield return new WaitForSecondsRealtime(2.65f);
        OnTouchUp();
    }
}
