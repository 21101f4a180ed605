using UnityEngine;

/// <summary>
/// A popup shown and hidden by switching its object on and off.
/// </summary>
public class BasePopupWindow : MonoBehaviour
{
    [SerializeField] private GameObject loadingText;

    public void Show()
    {
        Show(false);
    }

    /// <summary>
    /// Shows the popup; withLoadingText also shows its loading text.
    /// </summary>
    public void Show(bool withLoadingText)
    {
        if (loadingText != null)
        {
            loadingText.SetActive(withLoadingText);
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
