/*
 * Animates a slider's label between a resting normal badge and a pressed down badge, and updates
 * both labels and the fill colour every frame from the slider value. BeginDrag and EndDrag both
 * kill running tweens and snap to the starting pose of their own transition before tweening. This
 * means a call that interrupts the other one always starts from a fixed pose.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Slider), typeof(UnityEngine.EventSystems.EventTrigger))]
public class MaterialDesignSlider : MonoBehaviour
{
	[SerializeField] private CanvasGroup normalState;

	[SerializeField] private CanvasGroup downState;

	[SerializeField] private Image fillBar;

	[SerializeField] public Gradient fillColor;

	[SerializeField] private float tweenDuration = 0.3f;

	private Slider slider;

	private RectTransform normalRect;

	private RectTransform downRect;

	private float normalIdentityPos;

	private Text normalText;

	private Text downText;

	private void Start()
	{
		slider = GetComponent<Slider>();
		normalRect = normalState.GetComponent<RectTransform>();
		downRect = downState.GetComponent<RectTransform>();
		normalText = normalState.GetComponentInChildren<Text>();
		downText = downState.GetComponentInChildren<Text>();
		// The resting height is captured once, and EndDrag returns to it.
		normalIdentityPos = normalRect.anchoredPosition.y;
		normalState.alpha = 1f;
		downState.alpha = 0f;
	}

	public void BeginDrag()
	{
		KillTweens();
		normalState.alpha = 1f;
		// The normal badge snaps to rest and then rises 50 units for the whole duration. It
		// shrinks and fades only in the second half, while the down badge appears.
		normalRect.anchoredPosition = new Vector3(normalRect.anchoredPosition.x, normalIdentityPos, 0f);
		normalRect.localScale = Vector3.one;
		downRect.DOScale(1f, tweenDuration / 2f).SetDelay(tweenDuration / 2f);
		downState.DOFade(1f, tweenDuration / 2f).SetDelay(tweenDuration / 2f);
		normalRect.DOAnchorPosY(normalIdentityPos + 50f, tweenDuration);
		normalRect.DOScale(0f, tweenDuration / 2f).SetDelay(tweenDuration / 2f);
		normalState.DOFade(0f, tweenDuration / 2f).SetDelay(tweenDuration / 2f);
	}

	public void EndDrag()
	{
		KillTweens();
		normalState.alpha = 0f;
		normalRect.anchoredPosition = new Vector3(normalRect.anchoredPosition.x, normalIdentityPos + 50f, 0f);
		normalRect.localScale = Vector3.zero;
		normalRect.DOAnchorPosY(normalIdentityPos, tweenDuration);
		// Unlike BeginDrag, these tweens have no delay, so the badges swap in the first half while
		// the position settles over the full duration.
		normalRect.DOScale(1f, tweenDuration / 2f);
		normalState.DOFade(1f, tweenDuration / 2f);
		downRect.DOScale(0f, tweenDuration / 2f);
		downState.DOFade(0f, tweenDuration / 2f);
	}

	private void Update()
	{
		// The value is shown as a percentage rounded up: 0.423 becomes 42.3, which shows as 43.
		string text = Mathf.Ceil(slider.value * 100f).ToString();
		normalText.text = text;
		downText.text = text;
		fillBar.color = fillColor.Evaluate(slider.value);
	}

	private void KillTweens()
	{
		DOTween.Kill(downRect);
		DOTween.Kill(downState);
		DOTween.Kill(normalRect);
		DOTween.Kill(normalState);
	}
}
