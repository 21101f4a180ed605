/*
 * Relays player input to the cue, shot indicator, placement, aim and paddle components so they
 * share one power value and one angle. A power cancel tweens the power back to zero over 0.35 s
 * through PowerButtonHold, so every step updates both the cue and the indicator. Entering aim
 * kills that tween and zeroes the power at once.
 */
using DG.Tweening;
using UnityEngine;

public class PoolInputController : GameEventListener
{
	[SerializeField] private GameStateManager stateManager;

	[SerializeField] private ShotIndicator indicator;

	[SerializeField] private CuePlacementController placement;

	[SerializeField] private RadialCueAngleInput aim;

	[SerializeField] private AimLeftRightPaddles paddles;

	[SerializeField] private CueController cueController;

	private Tween resetTween;

	public void PowerButtonReleased(float power)
	{
		cueController.Power = indicator.Power = power;
		// Power is written to both receivers before the state change to play mode.
		stateManager.Goto_PlayMode();
	}

	public void PowerButtonHold(float power)
	{
		cueController.Power = indicator.Power = power;
	}

	public void CueAngleValueChange(float Angle)
	{
		// NaN or infinite angles are dropped, so none of the five receivers gets them.
		if (!float.IsNaN(Angle) && !float.IsInfinity(Angle))
		{
			aim.Angle = cueController.Angle = indicator.Angle = placement.Angle = paddles.Angle = Angle;
		}
	}

	public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
	{
		if (type == GameStateEventType.EnterGameState_Aim)
		{
			if (resetTween != null)
			{
				resetTween.Kill();
			}
			cueController.Power = indicator.Power = 0f;
		}
		else if (type == GameStateEventType.OnUIPowerButtonCanceled)
		{
			if (resetTween != null)
			{
				resetTween.Kill();
			}
			// The tween starts from the cue's current power.
			resetTween = DOTween.To(() => cueController.Power, value => PowerButtonHold(value), 0f, 0.35f).SetEase(Ease.InOutQuad);
		}
	}

	public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
	{
	}
}
