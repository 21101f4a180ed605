/*
 * Swaps a single combo button for an exit and a retry button. Show fades the combo out after a
 * delay while exit and retry fade in, and retry slides from the combo's position to its own.
 * Because of the isShowing guard, repeated Show or Hide calls do nothing. Once the show slide has
 * finished, any left mouse release hides the pair again one frame later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AimModeExitRetryCombo : MonoBehaviour
{
	[SerializeField] private RectTransform btnCombo;

	[SerializeField] private RectTransform btnExit;

	[SerializeField] private RectTransform btnRetry;

	private Vector2 identRetry;

	private Image imgCombo;

	private Image imgExit;

	private Image imgRetry;

	private bool isShowing;

	private bool showAnimComplete;

	private Tween comboTween;

	private float animDuration = 0.5f;

	private Color clearWhite = new Color(1f, 1f, 1f, 0f);

	private void Start()
	{
		imgCombo = btnCombo.GetComponent<Image>();
		imgExit = btnExit.GetComponent<Image>();
		imgRetry = btnRetry.GetComponent<Image>();
		// Retry's laid-out position becomes its shown position. Retry is then stacked under the
		// combo and, along with exit, made transparent and unclickable.
		identRetry = btnRetry.anchoredPosition;
		btnRetry.anchoredPosition = btnCombo.anchoredPosition;
		imgRetry.color = clearWhite;
		imgExit.color = clearWhite;
		imgRetry.raycastTarget = false;
		imgExit.raycastTarget = false;
	}

	public void Show()
	{
		if (!isShowing)
		{
			isShowing = true;
			DOTween.Kill(btnRetry);
			DOTween.Kill(imgCombo);
			DOTween.Kill(imgExit);
			DOTween.Kill(imgRetry);
			comboTween = imgCombo.DOFade(0f, animDuration).SetEase(Ease.InOutCubic).SetDelay(animDuration);
			imgExit.DOFade(1f, animDuration).SetEase(Ease.InOutCubic);
			imgRetry.DOFade(1f, animDuration).SetEase(Ease.InOutCubic);
			btnRetry.DOAnchorPos(identRetry, animDuration).SetEase(Ease.OutQuad).OnComplete(delegate
			{
				showAnimComplete = true;
			});
			imgRetry.raycastTarget = true;
			imgExit.raycastTarget = true;
		}
	}

	public void Hide()
	{
		if (isShowing)
		{
			isShowing = false;
			// Clearing this stops Update from hiding the pair until the next Show slide completes.
			showAnimComplete = false;
			DOTween.Kill(btnRetry);
			DOTween.Kill(imgCombo);
			DOTween.Kill(imgExit);
			DOTween.Kill(imgRetry);
			// The combo fades back in over a third of the duration, about 0.17 s, and exit starts
			// fading only after that.
			imgCombo.DOFade(1f, animDuration / 3f).SetEase(Ease.InOutCubic);
			imgExit.DOFade(0f, animDuration).SetEase(Ease.InOutCubic).SetDelay(animDuration / 3f);
			imgRetry.DOFade(0f, animDuration).SetEase(Ease.OutCubic);
			btnRetry.DOAnchorPos(btnCombo.anchoredPosition, animDuration).SetEase(Ease.OutQuad);
			imgRetry.raycastTarget = false;
			imgExit.raycastTarget = false;
		}
	}

	private void Update()
	{
		if (Input.GetMouseButtonUp(0) && isShowing && showAnimComplete)
		{
			// HideDelayed waits one frame and checks isShowing again, so a Hide already called in
			// between is not repeated.
			StartCoroutine(HideDelayed());
		}
	}

	private IEnumerator HideDelayed()
	{
		yield return null;
		if (isShowing)
		{
			Hide();
		}
	}
}
