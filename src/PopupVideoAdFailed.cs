using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player that the rewarded video failed or was skipped, so no reward is given.
/// </summary>
public class PopupVideoAdFailed : BasePopupWindow
{
    [SerializeField] private Text message;
    [SerializeField] private string failedText = "The video could not be played. No reward this time.";
    [SerializeField] private string skippedText = "The video was skipped. No reward this time.";

    public void ShowFailed()
    {
        message.text = failedText;
        Show();
    }

    public void ShowSkipped()
    {
        message.text = skippedText;
        Show();
    }
}
