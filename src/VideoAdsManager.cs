using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Wrapper Class for Unity Ads video ads (rewarded and interstitial).
/// Extends MonoBehaviour and ITransitionEventListener (Reacts to scene transitions)
/// </summary>
public class VideoAdsManager : MonoBehaviour, ITransitionEventListener
{
    public delegate void IncentifiedAdEvent(AdEvent eventType, RewardType rewardType, string puzzleName);
    public delegate void InterstitialAdEvent(bool ready);

    [HideInInspector]
    public IncentifiedAdEvent IncentifiedEvent;
    [HideInInspector]
    public InterstitialAdEvent InterstitialEvent;

    [SerializeField]
    private string iosGameId = "YOUR_IOS_GAME_ID";
    [SerializeField]
    private string androidGameId = "YOUR_ANDROID_GAME_ID";

    [SerializeField]
    private bool enableTestMode = false;

    [SerializeField]
    private BasePopupWindow popupWait;
    [SerializeField]
    private PopupVideoAdFailed popupFail;


    private UnityAction<bool> rewardVidCallback;

    private RewardType currentRewardType;
    private string currentPuzzleName;
    
    //------------------------------------------------------------------------------------------------
    // Monobehaviour Methods.
    //------------------------------------------------------------------------------------------------
    void Awake()
    {
        // This class is a singleton.
        if (FindObjectsOfType<VideoAdsManager>().Length > 1)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);

            SceneTransitionEventDispatcher.RegisterDontDestroyOnLoadListener(this);
        }
    }

    void OnDestroy()
    {
        SceneTransitionEventDispatcher.RemoveDontDestroyOnLoadListener(this);
    }

    void Start()
    {
        InitialzeUnityAds();
    }

    private void InitialzeUnityAds()
    {
        string gameId = null; // Or, you can replace null with your game ID here.

#if UNITY_IOS
        gameId = iosGameId;
#elif UNITY_ANDROID
        gameId = androidGameId;
#endif

        // If a game ID is not provided as argument, show an error:
        if (string.IsNullOrEmpty(gameId))
        {
            Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
        }
        // If the platform is unsupported, log a warning instead:
        else if (!Advertisement.isSupported)
        {
            Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
        }
        // If Unity Ads is already initialized, log a message instead:
        else if (Advertisement.isInitialized)
        {
            Debug.Log("Unity Ads is already initialized.");
        }
        // Otherwise, set the Game ID and optional Test Mode,
        // and initialize Unity Ads:
        else
        {
            Debug.Log(string.Format("Initialize Unity Ads using Game ID " +
                "{0} with Test Mode {1}.",
                gameId, enableTestMode ? "enabled" : "disabled"));
            Advertisement.Initialize(gameId, enableTestMode);
        }
    }

    //------------------------------------------------------------------------------------------------
    public void ShowRewardAd(UnityAction<bool> callback, RewardType requestType, string puzzleName)
    {
        rewardVidCallback = callback;
        currentRewardType = requestType;
        currentPuzzleName = puzzleName;
        StopCoroutine("HandleShowRewardAd");
        StartCoroutine("HandleShowRewardAd");
    }

    private IEnumerator HandleShowRewardAd()
    {
        float time = Time.realtimeSinceStartup;

        //check if the ad is ready
        if (!Advertisement.IsReady("rewardedVideo"))
        {
            popupWait.Show();
            while (!Advertisement.IsReady("rewardedVideo")
                && Time.realtimeSinceStartup - time < ApplicationGlobals.Ads_RewardWaitTimeOut)
            {
                yield return new WaitForSeconds(0.2f);
            }
            popupWait.Hide();
        }

        //if itś ready, show;
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions();
            options.resultCallback = OnRewardAdShowed;
            Advertisement.Show("rewardedVideo", options);
            InvokeIncentifiedEvent(AdEvent.ShowAd, currentRewardType, currentPuzzleName);
        }
        else
        {
            Debug.LogWarning("HandleShowRewardAd ERROR: Ad not ready! " + Advertisement.GetPlacementState("rewardedVideo"));

            popupFail.ShowFailed();

            InvokeIncentifiedEvent(AdEvent.NotReady, currentRewardType, currentPuzzleName);
        }

    }

    private void OnRewardAdShowed(ShowResult result)
    {
        Debug.Log("OnRewardAdShowed: " + result.ToString());

        if (result == ShowResult.Failed)        
            popupFail.ShowFailed();
        else if (result == ShowResult.Skipped)        
            popupFail.ShowSkipped();
        
        PlayerPrefs.SetInt("GameSceneViews", 0); // Reset the counter
        rewardVidCallback(result == ShowResult.Finished);

        switch (result)
        {
            case ShowResult.Failed:
                InvokeIncentifiedEvent(AdEvent.Reward_Failed, currentRewardType, currentPuzzleName);
                break;
            case ShowResult.Skipped:
                InvokeIncentifiedEvent(AdEvent.Reward_Skipped, currentRewardType, currentPuzzleName);
                break;
            case ShowResult.Finished:
                InvokeIncentifiedEvent(AdEvent.Reward_Succes, currentRewardType, currentPuzzleName);
                break;
        }
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload)
    {
        // Hides ad if it is running while scene transaction is off.
        // Because we may have a scene change while wainting for ad (Application close case)
        // We may have overlaping ad time and rewards may get separated or repeated
        // So we clean all show ads if scene transition is off.
        if (type == SceneChangeEventType.BeforeFadeOut)
        {
            StopCoroutine("HandleShowInterstitial");
            StopCoroutine("HandleShowRewardAd");
            popupWait.Hide();
        }
        else if (type == SceneChangeEventType.AfterSceneLoad)
        {
            if (SceneManager.GetActiveScene().buildIndex == 0) // HomeScene
            {
                PlayInterstitialIfNeeded();
            }
        }
        else if (type == SceneChangeEventType.AfterFadeIn)
        {
            if (SceneManager.GetActiveScene().buildIndex == 1) // GameScene
            {
                SetGameSceneViews();
            }
        }
    }

    private void SetGameSceneViews()
    {
        int views = PlayerPrefs.GetInt("GameSceneViews", 0);
        views += 1;
        PlayerPrefs.SetInt("GameSceneViews", views);    
    }

    private void PlayInterstitialIfNeeded()
    {
        int views = PlayerPrefs.GetInt("GameSceneViews", 0);

        if(views >= ApplicationGlobals.Ads_InterstitialSceneViewCount)
        {
            StartCoroutine("HandleShowInterstitial");
            PlayerPrefs.SetInt("GameSceneViews", 0); // Set views to 0
        }
    }

    private IEnumerator HandleShowInterstitial()
    {
        float time = Time.realtimeSinceStartup;

        // Show Wait Popup with loading text
        popupWait.Show(true);

        //Loading, wait until the ad is loaded, then show ad  
        if (!Advertisement.IsReady())
        {
            while (!Advertisement.IsReady()
                && Time.realtimeSinceStartup - time < ApplicationGlobals.Ads_InterstitialWaitTimeOut)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }

        yield return new WaitForSeconds(.5f); // Wait because we want to see Loading text. 

        if (Advertisement.IsReady())
        {
            var options = new ShowOptions();
            Advertisement.Show("video", options);
            InvokeInterstitialEvent(true);
        }
        else
        {
            InvokeInterstitialEvent(false);
        }

        yield return new WaitForSeconds(1.0f);
        popupWait.Hide();
    }

    //------------------------------------------------------------------------------------------------
    // Private Methods.
    //------------------------------------------------------------------------------------------------
    private void InvokeIncentifiedEvent(AdEvent adEvent, RewardType rewardType, string puzzleName)
    {
        if (IncentifiedEvent != null)
        {
            try
            {
                IncentifiedEvent(adEvent, rewardType, puzzleName);
            }
            catch (Exception ex)
            {
                Debug.LogError("InvokeAnalyticsEvent ERROR: " + ex.Message + ex.StackTrace);
            }
        }
    }

    private void InvokeInterstitialEvent(bool ready)
    {
        if (InterstitialEvent != null)
        {
            try
            {
                InterstitialEvent(ready);
            }
            catch (Exception ex)
            {
                Debug.LogError("InvokeAnalyticsEvent ERROR: " + ex.Message + ex.StackTrace);
            }
        }
    }

    //------------------------------------------------------------------------------------------------
    // Editor Methods.
    //------------------------------------------------------------------------------------------------
    [ContextMenu("Clear Prefs")]
    private void ContextMenu_ClearPrefs()
    {
        PlayerPrefs.DeleteKey("GameSceneViews");
    }

    public enum AdEvent
    {
        Unknown,
        // Inter/Reward
        NotReady,
        ShowAd,
        // Reward
        Reward_Failed,
        Reward_Skipped,
        Reward_Succes
    }

    public enum RewardType
    {
        Unknown,
        Reward_UnlockPuzzle,
        Reward_GetHint,
        Reward_GetExtraShot
    }
}
