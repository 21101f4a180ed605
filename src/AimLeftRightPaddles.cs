/*
 * Turns holds on two on-screen paddles into a continuous change of the cue angle, and slides the
 * paddles in or out in response to game-state events. OnPointerDown records which paddle is held.
 * Update then grows a hold timer, maps it through the curve to a speed between the min and max
 * sensitivity, and invokes OnAngleChanged with the shifted angle each frame. Angle is only read
 * here; PoolInputController.CueAngleValueChange writes the accepted value back into it. Hide and
 * Show kill running tweens before starting new ones, so the two never run against each other.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class AimLeftRightPaddles : GameEventListener
{
	/// <summary>
	/// Receives the proposed new angle each frame while a paddle is held. When it is null, Update
	/// does nothing at all, and the hold timer does not advance either.
	/// </summary>
	public FloatEvent OnAngleChanged;

	[NonSerialized]
	[HideInInspector]
	public float Angle;

	[SerializeField] private RectTransform paddleLeft;

	[SerializeField] private RectTransform paddleRight;

	[SerializeField] private float angleMinSensitivity = 0.015f;

	[SerializeField] private float angleMaxSensitivity = 10f;

	[SerializeField] private float sensitivityIncrementAccelDuration = 2f;

	[SerializeField] private AnimationCurve sensitivityIncrementCurve;

	[SerializeField] private float sensitivityIncrementDeaccelFactor = 1.5f;

	[SerializeField] private float uiAnimDuration = 0.35f;

	private Vector2 identPadleLeft;

	private Vector2 identPadleRight;

	private Image iconLeft;

	private Image iconRight;

	private bool isDownLeft;

	private bool isDownRight;

	/// <summary>
	/// Seconds of accumulated hold, clamped to the range 0 to sensitivityIncrementAccelDuration. It
	/// rises at 1 per second while held and falls at sensitivityIncrementDeaccelFactor per second
	/// after release, so a quick re-press keeps some of the speed.
	/// </summary>
	private float currentIncrementTime;

	private bool introWasFinished;

	/// <summary>
	/// Starts at 0 and is compared with the state manager's round to choose a short or long show
	/// delay.
	/// </summary>
	private int currentRound;

	private void Start()
	{
		// Resting positions are captured before Hide(true) pushes the paddles 250 units outward,
		// so Show can return them. The icons are each paddle's first child, and Hide and Show do
		// nothing while either icon is null.
		identPadleLeft = paddleLeft.anchoredPosition;
		identPadleRight = paddleRight.anchoredPosition;
		iconLeft = paddleLeft.GetChild(0).GetComponent<Image>();
		iconRight = paddleRight.GetChild(0).GetComponent<Image>();
		Hide(true);
	}

	public void OnPointerDown()
	{
		// Any press whose selected object is not the left paddle counts as a right press,
		// including when nothing is selected.
		if (EventSystem.current.currentSelectedGameObject == paddleLeft.gameObject)
		{
			isDownLeft = true;
		}
		else
		{
			isDownRight = true;
		}
		GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnCueOrientationBegin, this, Angle);
	}

	public void OnPointerUp()
	{
		// Releasing either paddle clears both flags, which stops all turning.
		isDownLeft = false;
		isDownRight = false;
		GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnCueOrientationEnd, this, Angle);
	}

	private void Update()
	{
		if (OnAngleChanged != null)
		{
			if (isDownLeft || isDownRight)
			{
				currentIncrementTime = Mathf.Min(sensitivityIncrementAccelDuration, currentIncrementTime + Time.deltaTime);
			}
			else
			{
				currentIncrementTime = Mathf.Max(0f, currentIncrementTime - Time.deltaTime * sensitivityIncrementDeaccelFactor);
			}
			// Example: with an accel duration of 2 and a 1 s hold, the curve is sampled at 0.5. If
			// the curve returns 0.5, the speed is lerp(0.015, 10, 0.5) ≈ 5.01 units per second,
			// scaled by deltaTime.
			float sensitivityLerp = sensitivityIncrementCurve.Evaluate(currentIncrementTime / sensitivityIncrementAccelDuration);
			float angleSpeed = Mathf.Lerp(angleMinSensitivity, angleMaxSensitivity, sensitivityLerp);
			// If both flags are set, left wins.
			if (isDownLeft)
			{
				OnAngleChanged.Invoke(Angle - Time.deltaTime * angleSpeed);
			}
			else if (isDownRight)
			{
				OnAngleChanged.Invoke(Angle + Time.deltaTime * angleSpeed);
			}
			if (isDownLeft || isDownRight)
			{
				// The drag event carries the curve output, not the angle.
				GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.OnCueOrientationDrag, this, sensitivityLerp);
			}
		}
	}

	public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
	{
	}

	public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
	{
		if (type == GameStateEventType.OnUIPowerButtonDown || type == GameStateEventType.ShowCameraMovementUI)
		{
			Hide(false);
		}
		else if (type == GameStateEventType.OnUIPowerButtonCanceled || type == GameStateEventType.HideCameraMovementUI)
		{
			Show();
		}
		else if (type == GameStateEventType.GameIntroFinished || type == GameStateEventType.GameIntroSkipped)
		{
			// The 1.5 s delay leaves room for the intro transition. Setting the flag enables the
			// aim-state branch; before the intro ends, entering aim does nothing.
			Show(1.5f);
			introWasFinished = true;
		}
		else if (type == GameStateEventType.EnterGameState_Aim && introWasFinished && sender is GameStateManager)
		{
			int round = (sender as GameStateManager).CurrentRound;
			// Re-entering aim in the same round uses a 0.5 s delay. A new round, for example round
			// 2 after round 1, uses 1.5 s.
			Show((round == currentRound) ? 0.5f : 1.5f);
			currentRound = round;
		}
	}

	private void Hide(bool instant)
	{
		if (iconLeft != null && iconRight != null)
		{
			KillAllTweens();
			// Hidden means 250 units outward with the icon alpha at 0. The instant path sets both
			// values directly, without tweening.
			AnimatePaddle(paddleLeft, iconLeft, identPadleLeft + new Vector2(-250f, 0f), 0f, instant, 0f);
			AnimatePaddle(paddleRight, iconRight, identPadleRight + new Vector2(250f, 0f), 0f, instant, 0f);
		}
	}

	private void Show(float delay = 0f)
	{
		if (iconLeft != null && iconRight != null)
		{
			KillAllTweens();
			AnimatePaddle(paddleLeft, iconLeft, identPadleLeft, 1f, false, delay);
			AnimatePaddle(paddleRight, iconRight, identPadleRight, 1f, false, delay);
		}
	}

	private void AnimatePaddle(RectTransform paddle, Image icon, Vector2 pos, float alpha, bool instant, float delay)
	{
		if (instant)
		{
			paddle.anchoredPosition = pos;
			icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, alpha);
		}
		else
		{
			// These tweens target the paddle RectTransform and Image, which are the objects
			// KillAllTweens kills by target.
			paddle.DOAnchorPos(pos, uiAnimDuration).SetEase(Ease.OutQuad).SetDelay(delay);
			icon.DOFade(alpha, uiAnimDuration).SetEase(Ease.InOutQuad).SetDelay(delay);
		}
	}

	private void KillAllTweens()
	{
		DOTween.Kill(iconLeft);
		DOTween.Kill(iconRight);
		DOTween.Kill(paddleLeft);
		DOTween.Kill(paddleRight);
	}
}
