/*
 * Slides the in-play rewind and next/finish buttons on and off screen as game-state and world
 * events arrive, and decides after each shot whether the player may advance or must rewind. Start
 * records the buttons' resting anchored positions; Show animates back to them and Hide moves 200
 * units below them. Puzzle data comes in through a scene-change payload, and the state manager is
 * taken from any game-state event whose sender is one, so both must have arrived before
 * EnableNextButton or the button handlers run. The gameIsOver flag, set by penalty or all-stars
 * events and cleared on entering aim mode, stops a later AllBallsStopped from enabling Next.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlaymodeUIOverlay : GameEventListener, ITransitionEventListener {
    [SerializeField] RectTransform btnRewindRect;
    [SerializeField] RectTransform btnNextRect;

    [SerializeField] RectTransform btnNextInactiveRect;
    [SerializeField] RectTransform btnNextActiveRect;

    [SerializeField] Sprite btnNextSpriteInactive;
    [SerializeField] Sprite btnNextSpriteActive;
    [SerializeField] Sprite btnFinishSpriteActive;
    [SerializeField] Sprite btnFinishSpriteInactive;

    [SerializeField] Material rewindOnlyMaterial;

    /// <summary>
    /// Resting positions read in Start before the first Hide moves the buttons; every later offset
    /// is measured from them.
    /// </summary>
    Vector3 btnBackIdentity;
    Vector3 btnNextIdentity;

	GameStateManager gameStateManager;
	PuzzleSerializedObject puzzleData;

	Image btnNextActiveImg;
    Image btnNextInactiveImg;

    /// <summary>
    /// While true, AllBallsStopped leaves the buttons hidden, because the shot already ended
    /// through a penalty or all stars.
    /// </summary>
    bool gameIsOver = false;
    /// <summary>
    /// Becomes true only when the active button's grow-in tween completes, so taps during that
    /// animation do nothing; it also keeps the bounce loop running.
    /// </summary>
    bool nextButtonEnabled;
    /// <summary>
    /// Keeps the rewind bounce loop alive until ResetNextButton clears it.
    /// </summary>
    bool prevButtonEnabled;

	// Use this for initialization
	void Start () {
        btnBackIdentity = btnRewindRect.anchoredPosition;
        btnNextIdentity = btnNextRect.anchoredPosition;

        btnNextActiveImg = btnNextActiveRect.GetComponent<Image>();
        btnNextInactiveImg = btnNextInactiveRect.GetComponent<Image>();

        // The active next button starts hidden; the inactive one stays visible until
        // EnableNextButton scales it to zero.
        btnNextActiveRect.gameObject.SetActive(false);

        // An instant hide places both buttons off screen before any play state and clears the
        // button flags.
        Hide(true);
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload) {
        // Only a PuzzleSerializedObject payload replaces puzzleData; any other payload keeps the
        // previous puzzle.
        if (transitionPayload is PuzzleSerializedObject)
            puzzleData = transitionPayload as PuzzleSerializedObject;      
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args) {
        if (sender is GameStateManager)
            gameStateManager = sender as GameStateManager;

        if (type == GameStateEventType.EnterGameState_Play) {
            if (!Tutorial.IsActive) //Tutorial Controller takes care
                Show();
        }
        else if (type == GameStateEventType.EnterGameState_Aim) {
            gameIsOver = false;
            Hide(false);
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args) {
        // Any of these four events ends the shot: the buttons slide away and gameIsOver blocks the
        // next-button path below.
        if (type == GameWorldEventType.PenatlyBarTriggerd || type == GameWorldEventType.PenatlyCueballPocketTriggerd || type == GameWorldEventType.PenatlyCueballEscapedTriggerd || type == GameWorldEventType.AllStarsCollected) {
            gameIsOver = true;
            Hide(false);
        }

        if (!gameIsOver && type == GameWorldEventType.AllBallsStopped) {
            //gets fired AFTER penalty execution => use to support one time accessed game logic
            EnableNextButton();
        }
    }

    public void OnBtnRewind() {
        gameStateManager.Goto_AimMode();
    }

    public void OnBtnNext() {
        //success button
        if(nextButtonEnabled)
            gameStateManager.Goto_NextRound(false);
    }

    void Show() {
        UpdateIconSprites(false, false);

        // The rewind button slides in first and the next button follows 0.2 s later, each over
        // 0.35 s.
        btnRewindRect.DOAnchorPos(btnBackIdentity, 0.35f).SetEase(Ease.InCubic);
        btnNextRect.DOAnchorPos(btnNextIdentity, 0.35f).SetDelay(0.2f).SetEase(Ease.InCubic);
    }

    void Hide(bool instant) {
        SetRewindButtonMaterial(false);

        Vector3 offset = new Vector3(0.0f, -200.0f, 0.0f);
        if (instant) {
            btnRewindRect.anchoredPosition = btnBackIdentity + offset;
            btnNextRect.anchoredPosition = btnNextIdentity + offset;
            ResetNextButton();
        }
        else {
            btnRewindRect.DOAnchorPos(btnBackIdentity + offset, 0.35f).SetEase(Ease.OutCubic);
            // ResetNextButton runs only after the delayed next tween finishes, about 0.55 s after
            // Hide starts, so the flags stay set while the buttons leave.
            btnNextRect.DOAnchorPos(btnNextIdentity + offset, 0.35f).SetDelay(0.2f).SetEase(Ease.OutCubic).OnComplete(ResetNextButton);
        }
    }

    void EnableNextButton() {
        SetRewindButtonMaterial(false);

        // Advancing is allowed when any star was earned or the puzzle has more than one round;
        // with no stars and Rounds of 1 only the rewind button glows and bounces, and Next stays
        // disabled.
        bool anyStar = puzzleData.StarSilver1 || puzzleData.StarSilver2 || puzzleData.StarGold;
        UpdateIconSprites(anyStar, true);

        if (anyStar || puzzleData.Rounds > 1) {
            //normal enable route with anims
            btnNextInactiveRect.DOScale(0.0f, 0.35f).SetDelay(0.2f);

            btnNextActiveRect.gameObject.SetActive(true);
            btnNextActiveImg.color = new Color(1, 1, 1, 0); //DOFade would only work if GetColor's empty
            btnNextActiveImg.DOFade(1, 0.2f).SetEase(Ease.OutCubic);
            // Starts at ten times its size and shrinks to 1 over 0.35 s while fading in.
            btnNextActiveRect.localScale = new Vector3(10, 10, 10);
            btnNextActiveRect.DOScale(1, 0.35f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                nextButtonEnabled = true;
                BounceNextButtonLooped();
            });
        }
        else {
            //make rewind button glow && do not trigger nextStage, wait until player taps rewind
            SetRewindButtonMaterial(true);
            prevButtonEnabled = true;
            BounceRewindButtonLooped();
        }
    }

    void UpdateIconSprites(bool fireTextHintNext, bool fireTextHintRewind) {
        //GameStateManager controlls itself when there is Next/Finish button (ButtonHandler class deletes itself if there is one) 
        if(gameStateManager != null && puzzleData != null)
		{
			// Finish sprites show when the current round is the last shot (round 2 of 3 shots,
			// counting from 0) or when play cannot continue; otherwise Next sprites. The
			// next-round hint fires only in rounds 0 and 1, and no hint fires during the tutorial.
			if (gameStateManager.CurrentRound == gameStateManager.GetTotalShots() - 1 || !WorldObjectHelper.ValidateContinuePlay()) {
				btnNextActiveImg.sprite = btnFinishSpriteActive;
				btnNextInactiveImg.sprite = btnFinishSpriteInactive;
                
                if (!Tutorial.IsActive && fireTextHintNext)
                    GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.HintTriggerFinish, this, null);
            }
			else
			{
				btnNextActiveImg.sprite = btnNextSpriteActive;
				btnNextInactiveImg.sprite = btnNextSpriteInactive;

                if (!Tutorial.IsActive && fireTextHintNext && gameStateManager.CurrentRound <= 1)
                    GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.HintTriggerNextRound, this, null);
			}
		}
        
        // The rewind hint is independent of the sprite branch above and fires in rounds 0 and 1
        // whenever requested outside the tutorial.
        if(!Tutorial.IsActive && fireTextHintRewind && gameStateManager.CurrentRound <= 1)
            GameEventDispatcher.DispatchGameStateEvent(GameStateEventType.HintTriggerRewind, this, null);
    }
	
    /// <summary>
    /// Each cycle grows to 1.1 and back over 1 s and then calls itself, so clearing
    /// nextButtonEnabled stops the loop at the end of the current cycle.
    /// </summary>
    void BounceNextButtonLooped() {
        if (!nextButtonEnabled)
            return;

        btnNextActiveRect.DOScale(1.1f, 0.5f).SetEase(Ease.InOutQuad).OnComplete(() => {
            btnNextActiveRect.DOScale(1, 0.5f).SetEase(Ease.InOutQuad).OnComplete(BounceNextButtonLooped);
        });
    }

    void SetRewindButtonMaterial(bool shine) {
        // A null material returns the first Image under the rewind button to the default UI
        // material.
        btnRewindRect.GetComponentInChildren<Image>().material = shine ? rewindOnlyMaterial : null;
    }

    void BounceRewindButtonLooped() {
        if (!prevButtonEnabled)
            return;

        btnRewindRect.DOScale(1.1f, 0.5f).SetEase(Ease.InOutQuad).OnComplete(() => {
            btnRewindRect.DOScale(1, 0.5f).SetEase(Ease.InOutQuad).OnComplete(BounceRewindButtonLooped);
        });
    }

    /// <summary>
    /// Returns the buttons to their pre-shot state: both bounce loops end after their current
    /// cycle, the active button hides, and the inactive one is restored to full size after
    /// EnableNextButton scaled it to zero.
    /// </summary>
    void ResetNextButton() {
        nextButtonEnabled = false;
        prevButtonEnabled = false;

        btnNextActiveRect.gameObject.SetActive(false);
        btnNextInactiveRect.localScale = Vector3.one;
    }
}
