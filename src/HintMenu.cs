/*
 * Drives the hint panel for the current level. It shows the remaining hint balance and picks which
 * of the unlock, buy and watch-video buttons are visible, redrawing whenever hints are earned or
 * the store's status changes. The level number comes from the GameController found by tag in
 * Awake. Unlocking spends a hint through the hint controller, and buying starts a store purchase
 * whose result arrives later as earned hints. Watching a rewarded video to the end grants and at
 * once uses this level's milestone hint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public class HintMenu : MonoBehaviour
{
    public GameObject closeButton;
    public GameObject unlockHintButton;
    public GameObject buyHintButton;
    public GameObject watchVideoButton;

    public Text errorText;

    public Text hintsRemainingText;

    /// <summary>
    /// Marks a level that grants its own hint; Refresh and UnlockHint both branch on it.
    /// </summary>
    public bool isHintHelperLevel = false;

    private GameController gameController;

    void OnEnable()
    {
        // Subscribed only while enabled, so earned hints and store events redraw the panel;
        // OnDisable removes the same handlers.
        Singleton<MyApplication>.Instance.hintController.OnHintEarned += Refresh;

        Singleton<MyApplication>.Instance.iAPController.OnInitializedStatusChanged += Refresh;
        Singleton<MyApplication>.Instance.iAPController.OnProcessingEnded += Refresh;

        Refresh();
    }
    void OnDisable()
    {
        Singleton<MyApplication>.Instance.hintController.OnHintEarned -= Refresh;

        Singleton<MyApplication>.Instance.iAPController.OnInitializedStatusChanged -= Refresh;
        Singleton<MyApplication>.Instance.iAPController.OnProcessingEnded -= Refresh;
    }

    void Awake()
    {
		GameObject gameControllerObject = GameObject.FindWithTag ("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
    }

    void Start()
    {
        Refresh();
    }

    void Refresh()
    {
        int hints = Singleton<MyApplication>.Instance.hintController.GetHints();

        if(hints > 0)
            hintsRemainingText.text = "HINTS REMAINING: " + hints;
        else
            hintsRemainingText.text = "NO HINTS REMAINING";

        // Default layout shows unlock when a hint is left and buy otherwise; the branches below
        // can override it.
        unlockHintButton.SetActive(hints > 0);
        buyHintButton.SetActive(hints <= 0);
        watchVideoButton.SetActive(Singleton<MyApplication>.Instance.adsEnabled);

        // A helper level forces the unlock button on and hides everything else, including the
        // close button, so the player can only take the hint.
        if (isHintHelperLevel)
        {
            unlockHintButton.SetActive(true);
            buyHintButton.SetActive(false);
            closeButton.SetActive(false);
            watchVideoButton.SetActive(false);
            hintsRemainingText.text = string.Empty;
        }
        else if (Singleton<MyApplication>.Instance.adsEnabled)
        {
            // With ads enabled, the video is the only offer whatever the hint balance.
            watchVideoButton.SetActive(true);

            unlockHintButton.SetActive(false);
            buyHintButton.SetActive(false);
            hintsRemainingText.text = string.Empty;
        }

        // Store status is worked out only while the buy button is showing.
        if (buyHintButton.activeSelf)
        {
            Image buyHintButtonImage = buyHintButton.GetComponent<Image>();
            Text buyHintButtonText = buyHintButton.GetComponentInChildren<Text>();
            float alpha = 1f;

            errorText.text = string.Empty;
            if (Singleton<MyApplication>.Instance.iAPController.GetPurchaseFailureReason().HasValue)
            {
                // A cancel by the user shows no error; any other failure is shown once and then
                // cleared, so the next redraw hides it.
                if (Singleton<MyApplication>.Instance.iAPController.GetPurchaseFailureReason() != PurchaseFailureReason.UserCancelled)
                {
                    errorText.text = "PURCHASE COULD NOT BE COMPLETED";

                    Singleton<MyApplication>.Instance.iAPController.ClearPurchaseFailureReason();
                }
            }

            // Without a ready store, the button is dimmed to 0.3 alpha, shows no price, and
            // initialization is retried on every redraw; OnInitializedStatusChanged redraws once
            // it succeeds.
            if (Singleton<MyApplication>.Instance.iAPController.IsInitialized())
            {
                alpha = 1f;
                string price = Singleton<MyApplication>.Instance.iAPController.Get3HintsPrice();
                buyHintButtonText.text = "3 HINTS\n" + price;
            }
            else
            {
                Singleton<MyApplication>.Instance.iAPController.InitializePurchasing();

                alpha = 0.3f;
                buyHintButtonText.text = "3 HINTS";
                errorText.text = "COULD NOT CONNECT TO STORE";
            }

            // The processing label replaces the price while a purchase is pending; ProcessPurchase
            // or OnPurchaseFailed end it and trigger a redraw.
            if (Singleton<MyApplication>.Instance.iAPController.IsProcessing())
            {
                buyHintButtonText.text = "PROCESSING...";
            }

            // Only alpha changes; the RGB values stay as set in the scene.
            buyHintButtonImage.color = new Color(buyHintButtonImage.color.r, buyHintButtonImage.color.g, buyHintButtonImage.color.b, alpha);
            buyHintButtonText.color = new Color(buyHintButtonText.color.r, buyHintButtonText.color.g, buyHintButtonText.color.b, alpha);

        }
        else
        {
            errorText.text = string.Empty;
        }
    }

    public void UnlockHint()
    {
        // On a helper level the milestone hint is granted first, so UseHintForLevel has a hint to
        // spend even from a zero balance.
        if (isHintHelperLevel &&
            !Singleton<MyApplication>.Instance.hintController.HasEarnedHintForLevel(gameController.level.level))
        {
            Singleton<MyApplication>.Instance.hintController.EarnHintForLevel(gameController.level.level);
        }
            
        // Spends a hint only if this level is not already unlocked.
        Singleton<MyApplication>.Instance.hintController.UseHintForLevel(gameController.level.level);
        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Usou Hint", gameController.level.level);
    }

    public void BuyHint()
    {
        if (Singleton<MyApplication>.Instance.iAPController.IsInitialized())
        {
            if (!Singleton<MyApplication>.Instance.iAPController.IsProcessing())
            {
                // Buy3Hints returns false when the product is missing or unavailable, leaving the
                // label as it is; otherwise the label switches to processing at once, before the
                // store answers.
                if (Singleton<MyApplication>.Instance.iAPController.Buy3Hints())
                {
                    errorText.text = string.Empty;

                    Text buyHintButtonText = buyHintButton.GetComponentInChildren<Text>();
                    buyHintButtonText.text = "PROCESSING...";

                    Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Buy Hint", gameController.level.level);
                }
            }
        }
        else
        {
            // A tap while the store is not ready only retries initialization, so the player must
            // tap again once it succeeds.
            Singleton<MyApplication>.Instance.iAPController.InitializePurchasing();
        }
    }

    public void WatchVideo()
    {
        // The level goes along as callback data, so the result handler credits the level that was
        // open when the ad started.
        bool adStarted = Singleton<MyApplication>.Instance.adsController.ShowRewardedVideoAd(HandleWatchVideoShowResult, gameController.level.level);

        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Assistir Video para Hint - " + adStarted, gameController.level.level);
        if (adStarted)
        {
            Button watchVideoButtonImage = watchVideoButton.GetComponent<Button>();
            // The button stays disabled until the ad reports a result.
            watchVideoButtonImage.interactable = false;

            errorText.text = string.Empty;
        }
        else
        {
            Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Video para Hint not ready", gameController.level.level);
            errorText.text = "NO VIDEOS AVAILABLE. TRY AGAIN LATER";
        }
    }

    void HandleWatchVideoShowResult(ShowResult result, object callbackData)
    {
        int level = 0;
        try
        {
            // If the data is not an int, level stays 0 and the hint calls below use level 0.
            level = (int)callbackData;
        }
        catch (System.Exception)
        {
            Debug.Log("Cant convert callbackData to int");
        }

        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");

                Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Video para Hint assistido", level);
                // A finished ad grants this level's milestone hint unless it was already earned,
                // then spends it on the same level, leaving the balance unchanged when both
                // happen.
                if (!Singleton<MyApplication>.Instance.hintController.HasEarnedHintForLevel(level))
                {
                    Singleton<MyApplication>.Instance.hintController.EarnHintForLevel(level);
                }

                Singleton<MyApplication>.Instance.hintController.UseHintForLevel(level);
                Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Usou Hint - via video", level);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Video para Hint skipped", level);
                errorText.text = "VIDEO SKIPPED";
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Video para Hint failed", level);
                errorText.text = "VIDEO FAILED TO BE SHOWN";
                break;
        }

        // Unity objects test false once destroyed, so a button torn down during the ad is not
        // touched.
        if (watchVideoButton)
        {
            Button watchVideoButtonImage = watchVideoButton.GetComponent<Button>();
            watchVideoButtonImage.interactable = true;
        }
    }
}
