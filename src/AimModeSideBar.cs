/*
 * Drives the aim-mode side UI. A camera-focus button and a bottom-left column of buttons slide in
 * or out with game-state events. Pressing the camera button toggles a camera mode that moves the
 * focus button to a target and pops out left and right buttons for stepping between focus objects.
 * isOpen tracks that mode. EnabeCameraMode and DisableCameraMode act only when the mode changes,
 * dispatch Show or HideCameraMovementUI, and turn the EventSystem off until the corner-button
 * tweens finish. Start records every resting position that Show and Hide return to, so it must run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class AimModeSideBar : GameEventListener
{
	[SerializeField] private RectTransform btnCamFocus;

	[SerializeField] private RectTransform btnCamFocusTarget;

	[SerializeField] private float tweenDuration = 0.5f;

	[SerializeField] private RectTransform toggleCamTopPersp;

	[SerializeField] private Sprite[] toggleCamTopPerspSprites;

	[SerializeField] private RectTransform containerBottomLeft;

	[SerializeField] private RectTransform btnLeft;

	[SerializeField] private RectTransform btnRight;

	/// <summary>
	/// Starts at -1, so the first aim entry never matches and does not show anything here.
	/// </summary>
	private int currentRound = -1;

	private float longDuration;

	private float shortDuration;

	private CameraFocusController camController;

	private bool isOpen;

	private Vector2 camFocusBtnPos;

	private Vector3 btnLeftPos;

	private Vector3 btnRightPos;

	private Vector2[] btnsIdentPos;

	private void Start()
	{
		// These split tweenDuration 60/40; with 0.5 that gives 0.3 s and 0.2 s.
		longDuration = tweenDuration * 0.6f;
		shortDuration = tweenDuration * 0.4f;
		camController = Object.FindObjectOfType<CameraFocusController>();
		camFocusBtnPos = btnCamFocus.anchoredPosition;
		btnLeftPos = btnLeft.anchoredPosition;
		btnRightPos = btnRight.anchoredPosition;
		btnRight.gameObject.SetActive(false);
		btnLeft.gameObject.SetActive(false);
		// Positions are indexed by sibling order, so the corner-button methods depend on the child
		// count staying as it was at Start.
		btnsIdentPos = new Vector2[containerBottomLeft.childCount];
		for (int i = 0; i < containerBottomLeft.childCount; i++)
		{
			btnsIdentPos[i] = (containerBottomLeft.GetChild(i) as RectTransform).anchoredPosition;
		}
		Hide(true);
	}

	public void OnCameraButtonPress()
	{
		if (isOpen)
		{
			// Closing returns the camera to top-down, keeping the current perspective setting.
			camController.ResetTopDown(camController.IsTopdownPerp, true);
			DisableCameraMode();
		}
		else
		{
			camController.FocusNextObject(false, CameraFocusController.CameraYawType.Inversed);
			EnabeCameraMode();
		}
	}

	public void OnBtnLeftPressed()
	{
		camController.FocusPreviousObject();
	}

	public void OnBtnRightPressed()
	{
		camController.FocusNextObject(false, CameraFocusController.CameraYawType.Inversed);
	}

	public void ToggleCamTopPersp()
	{
		camController.ResetTopDown(!camController.IsTopdownPerp, true);
		// After the toggle, sprite 1 is used when the view is not top-down perspective, and sprite
		// 0 when it is.
		toggleCamTopPersp.GetComponentInChildren<Image>().sprite = toggleCamTopPerspSprites[(!camController.IsTopdownPerp) ? 1 : 0];
	}

	public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
	{
		if (type == GameStateEventType.EnterGameState_Play)
		{
			// Entering play closes camera mode without dispatching HideCameraMovementUI. This is a
			// plain if, so the chain below still runs for the same event.
			DisableCameraMode(false);
		}
		if (type == GameStateEventType.RoundsAnimFinished)
		{
			Show();
		}
		else if (type == GameStateEventType.EnterGameState_Aim && sender is GameStateManager)
		{
			int round = (sender as GameStateManager).CurrentRound;
			// Only re-entering aim in the same round shows the bar; a changed round just updates
			// currentRound.
			if (currentRound == round)
			{
				Show();
			}
			currentRound = round;
		}
		else if (type == GameStateEventType.OnUIPowerButtonDown)
		{
			Hide(false);
		}
		else if (type == GameStateEventType.OnUIPowerButtonCanceled)
		{
			Show();
		}
	}

	public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
	{
	}

	private void Show()
	{
		DOTween.Kill(btnCamFocus);
		btnCamFocus.DOAnchorPos(camFocusBtnPos, 0.35f).SetEase(Ease.InOutCubic);
		ShowCornerButtons();
	}

	private void Hide(bool instant)
	{
		if (instant)
		{
			// Hidden means 200 units right of rest for the focus button, while the corner buttons
			// go 200 units left.
			btnCamFocus.anchoredPosition = camFocusBtnPos + new Vector2(200f, 0f);
		}
		else
		{
			btnCamFocus.DOAnchorPos(camFocusBtnPos + new Vector2(200f, 0f), 0.35f).SetEase(Ease.InOutCubic);
		}
		HideCornerButtons(instant);
	}

	private void ShowCornerButtons(TweenCallback OnComplete = null)
	{
		int childCount = containerBottomLeft.childCount;
		for (int i = 0; i < childCount; i++)
		{
			// Each child starts 0.1 s after the previous one. With three children, the last starts
			// at 0.2 s and ends at 0.55 s, and only that last tween carries the callback.
			Tweener tweener = (containerBottomLeft.GetChild(i) as RectTransform).DOAnchorPos(btnsIdentPos[i], 0.35f).SetEase(Ease.OutCubic).SetDelay(i * 0.1f);
			if (OnComplete != null && i == childCount - 1)
			{
				tweener.OnComplete(OnComplete);
			}
		}
	}

	private void HideCornerButtons(bool instant, TweenCallback OnComplete = null)
	{
		int childCount = containerBottomLeft.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Vector2 endValue = btnsIdentPos[i] - new Vector2(200f, 0f);
			if (instant)
			{
				(containerBottomLeft.GetChild(i) as RectTransform).anchoredPosition = endValue;
				continue;
			}
			Tweener tweener = (containerBottomLeft.GetChild(i) as RectTransform).DOAnchorPos(endValue, 0.35f).SetEase(Ease.InCubic).SetDelay(i * 0.1f);
			if (OnComplete != null && i == childCount - 1)
			{
				tweener.OnComplete(OnComplete);
			}
		}
		// With instant hiding no tween exists, so the callback runs at once.
		if (instant && OnComplete != null)
		{
			OnComplete();
		}
	}

	public void EnabeCameraMode()
	{
		if (!isOpen)
		{
			isOpen = true;
			btnCamFocus.DOMove(btnCamFocusTarget.position, longDuration).SetDelay(longDuration / 2f);
			EventSystem eventSys = EventSystem.current;
			// Input stays blocked until the last corner tween calls back through the captured
			// eventSys.
			eventSys.enabled = false;
			HideCornerButtons(false, delegate
			{
				eventSys.enabled = true;
			});
			ShowSecondaryBtns(btnLeft, btnLeftPos);
			ShowSecondaryBtns(btnRight, btnRightPos);
			GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.ShowCameraMovementUI, this);
		}
	}

	public void DisableCameraMode(bool fireEvent = true)
	{
		if (isOpen)
		{
			isOpen = false;
			HideSecondaryBtns(btnLeft);
			HideSecondaryBtns(btnRight);
			btnCamFocus.DOAnchorPos(camFocusBtnPos, shortDuration);
			EventSystem eventSys = EventSystem.current;
			eventSys.enabled = false;
			ShowCornerButtons(delegate
			{
				eventSys.enabled = true;
			});
			if (fireEvent)
			{
				GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.HideCameraMovementUI, this);
			}
		}
	}

	private void ShowSecondaryBtns(RectTransform btn, Vector3 pos)
	{
		// Secondary buttons start at the target at zero scale, then grow and move to their stored
		// anchored positions after a longDuration delay.
		btn.position = btnCamFocusTarget.position;
		btn.localScale = Vector3.zero;
		btn.gameObject.SetActive(true);
		btn.DOScale(Vector3.one, shortDuration).SetDelay(longDuration).SetEase(Ease.InOutCubic);
		btn.DOAnchorPos(pos, shortDuration).SetDelay(longDuration).SetEase(Ease.InOutCubic);
	}

	private void HideSecondaryBtns(RectTransform btn)
	{
		btn.gameObject.SetActive(true);
		// SetUpdate(true) makes the shrink ignore Time.timeScale, while the move still follows it.
		// The buttons stay active at zero scale; only Start deactivates them.
		btn.DOScale(Vector3.zero, shortDuration).SetUpdate(true);
		btn.DOMove(btnCamFocusTarget.position, shortDuration).SetEase(Ease.InOutCubic);
	}
}
