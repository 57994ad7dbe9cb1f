/*
 * Backs an info or settings window. It has buttons that open privacy, terms and support pages,
 * restore purchases, reset the game or open a tutorial, plus a version label that copies itself to
 * the clipboard when swiped. Button and swipe listeners are attached in Show and removed in Hide,
 * so they only run while the window is shown. Restore is guarded by two flags: one blocks repeat
 * taps while a restore is pending, and one reports that an earlier restore already succeeded. If
 * the purchases provider has not loaded yet, restore waits for its Loaded change first. Only one
 * alert is open at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Messaging;
using InputSystem;
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowPresenter : UIDataViewPresenter
{
    #region UI components

    [Header("Buttons")]
    [SerializeField] private Button _privacyPolicy;
    [SerializeField] private Button _termOfUse;
    [SerializeField] private Button _customerCare;
    [SerializeField] private Button _restore;
    [SerializeField] private Button _resetGameBtn;
    [SerializeField] private Button _watchTutorial;
    [SerializeField] private Text _versionLabel;           
    [SerializeField] private GameObject _versionHoldHandler;

    #endregion
    
    private string _versionText;
    private Color _versionOriginalColor;
    private bool _alreadyRestored;
    private bool _restoreRequested;
    private AlertWindowController _restoreAlert;


    protected void Start()
    {
        if (_versionLabel != null)
            _versionOriginalColor = _versionLabel.color;
            
        // Builds the version string as ID, then user id, then v bundle-version.build-number, then
        // app version and build version in parentheses. An empty build version is shown as 0. This
        // is the same text that a swipe copies.
        _versionText = string.Format("ID {0} v{1}.{2}({3}/{4})", PlayFabLoginManager.UserId, ApplicationEntity.Settings.BundleVersion, ApplicationEntity.Settings.BundleBuildNumber, ApplicationEntity.Settings.AppVersion, string.IsNullOrEmpty(ApplicationEntity.Settings.BuildVersion) ? "0" : ApplicationEntity.Settings.BuildVersion);
        if (_versionLabel != null)
            _versionLabel.text = _versionText;
    }  
    
    
    public override void Show()
    {
        base.Show();

        _privacyPolicy.onClick.AddListener(OnPrivacyPolicyClick);
        _termOfUse.onClick.AddListener(OnTermOfUseClick);
        _customerCare.onClick.AddListener(OnCustomerCareClick);
        _restore.onClick.AddListener(OnRestoreClick);
        _resetGameBtn.onClick.AddListener(OnResetGameClick);
        _watchTutorial.onClick.AddListener(OnWatchTutorialClick);
        InputManager.Instance.OnSwipeEnd += InputManager_Instance_OnSwipeEnd;
    }


    /// <summary>
    /// Listeners are removed before base.Hide, mirroring Show, so repeated Show/Hide cycles never
    /// stack duplicate handlers.
    /// </summary>
    public override void Hide()
    {
        _privacyPolicy.onClick.RemoveListener(OnPrivacyPolicyClick);
        _termOfUse.onClick.RemoveListener(OnTermOfUseClick);
        _customerCare.onClick.RemoveListener(OnCustomerCareClick);
        _restore.onClick.RemoveListener(OnRestoreClick);
        _resetGameBtn.onClick.RemoveListener(OnResetGameClick);
        _watchTutorial.onClick.RemoveListener(OnWatchTutorialClick);
        InputManager.Instance.OnSwipeEnd -= InputManager_Instance_OnSwipeEnd;
        base.Hide();
    }


    public void HideWindow()
    {
        WindowsPool.Instance.HideWindowsWithTypes(WindowType.InfoWindow);
    }


    private void OnPrivacyPolicyClick()
    {
        Application.OpenURL(GameConstants.UI.InfoWindow.InfoWindowPrivacyPolicyURL);
    }


    private void OnTermOfUseClick()
    {
        Application.OpenURL(GameConstants.UI.InfoWindow.InfoWindowTermOfUseURL);
    }


    private void OnCustomerCareClick()
    {
        Application.OpenURL(GameConstants.UI.InfoWindow.InfoWindowCustomerCareURL);
    }


    /// <summary>
    /// If a previous restore succeeded, only an alert is shown. While a request is pending, further
    /// taps are ignored.
    /// </summary>
    private void OnRestoreClick()
    {
        if (_alreadyRestored)
        {
            ShowRestoreAlreadyCompletedAlert();
            return;
        }

        if (_restoreRequested)
            return;

        _restoreRequested = true;

        if (!Game.Controller.User.PurchasesProvider.Loaded.Value)
        {
            // Removing before adding keeps a single Loaded subscription even if this path runs
            // again.
            Game.Controller.User.PurchasesProvider.Loaded.Changed -= OnPurchaseProviderLoaded;
            Game.Controller.User.PurchasesProvider.Loaded.Changed += OnPurchaseProviderLoaded;
            Game.Controller.User.RequestAllProducts();
        }
        else
        {
            var helper = new PurchaseHelper();
            helper.StartRestore(OnPurchaseRestored);
        }
    }


    /// <summary>
    /// Clearing both flags after Game.Reset allows restore to be requested again.
    /// </summary>
    private void OnResetGameClick()
    {
        Game.Reset();
        _alreadyRestored = false;
        _restoreRequested = false;
    }
    
    
    private void OnPurchaseProviderLoaded()
    {
        // Unsubscribes on the first Loaded change, then restores only if the provider is actually
        // loaded and this window is still active.
        Game.Controller.User.PurchasesProvider.Loaded.Changed -= OnPurchaseProviderLoaded;
        if (Game.Controller.User.PurchasesProvider.Loaded.Value && IsActive)
        {
            var helper = new PurchaseHelper();
            helper.StartRestore(OnPurchaseRestored);
        }
    }
    
    
    private void OnPurchaseRestored(string[] restoredIds)
    {
        _restoreRequested = false;
        // An empty id list is treated as a failed restore. Any ids mark the restore as done and
        // are passed to the user for reapplying.
        if (restoredIds.Length > 0)
        {            
            ShowRestoreSuccessfulAlert();
            _alreadyRestored = true;
            Game.Controller.User.RestorePurchases(restoredIds);
        }
        else
        {            
            ShowRestoreFailedAlert();
            return;
        }
    }


    private void OnWatchTutorialClick()
    {
        HideWindow();
        
        // The window is hidden and the message is posted before the external page opens.
        Messaging.GlobalMessageBus.Post(this, new TutorialWatchMessage("settings"));

        Application.OpenURL(GameConstants.UI.GreetingWindow.WatchTutorialURL);
    }
    
    
    private void InputManager_Instance_OnSwipeEnd(Gesture gesture)
    {
        // Reacts only to a UI swipe that ends on the version label itself.
        if (_versionLabel != null && gesture.UITouch && gesture.Target == _versionLabel.gameObject)
        {     
            GUIUtility.systemCopyBuffer = _versionText;
            _versionLabel.color = _versionOriginalColor;
            // Stops any highlight already running and resets the colour, so a new swipe restarts
            // the fade from the original colour rather than blending two fades.
            StopAllCoroutines();
            StartCoroutine(LabelHighlight());
        }        
    }
    
    
    /// <summary>
    /// Fades the label toward green over 0.5 s, then back over 0.5 s. At dt = 0.25 the lerp factor
    /// is 0.5, which is halfway. The final assignment restores the exact colour, because the last
    /// loop step ends just short of factor 1.
    /// </summary>
    private IEnumerator LabelHighlight()
    {
        var targetColor = Color.green;
        var maxTime = 0.5f;;
        var dt = 0f;
        while (dt < maxTime)
        { 
            _versionLabel.color = Color.Lerp(_versionOriginalColor, targetColor, dt/maxTime);
            yield return null;
            dt += Time.deltaTime;
        }
           
        dt = 0f;
        while (dt < maxTime)
        {
            _versionLabel.color = Color.Lerp(targetColor, _versionOriginalColor, dt/maxTime);
            yield return null;
            dt += Time.deltaTime;
        }
        _versionLabel.color = _versionOriginalColor;
    }


    private void ShowRestoreSuccessfulAlert()
    {
        ShowAlert("Restore", "Your purchases has been successfully restored!\n");
    }


    private void ShowRestoreFailedAlert()
    {
        if (!IsActive)
            return;

        ShowAlert("Restore", "Failed to restore purchases!\n");
    }


    private void ShowRestoreAlreadyCompletedAlert()
    {
        ShowAlert("Restore", "You've already successfully restored all your purchases!\n");
    }


    private void ShowAlert(string title, string message)
    {
        // While an alert is open, any new alert request is dropped. The close callback clears the
        // field so the next alert can appear.
        if (_restoreAlert == null)
        {
            _restoreAlert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
            _restoreAlert.ShowAlert(title, message, delegate
            {
                _restoreAlert = null;
            });
        }
    }
}
