/*
 * Holds the player's gold as static state, saved through Storage and announced through
 * GoldCountChanged, and performs purchases of bonus entries. Level and counter bonuses are paid
 * from gold at once in Buy. Gold packs go through Unibill: Buy only starts the purchase, shows the
 * Wait and Fade overlays and sets Purchasing. The Unibill callbacks later add the gold and clear
 * both. Awake must run before any gold-pack Buy, because it registers those callbacks and starts
 * Unibill initialisation; OnDestroy removes them.
 */
using System;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;

public class Store : MonoBehaviour
{
    #region Static

    public enum BuyResult
    {
        Success,
        NotEnoughMoney,
        InAppPurchasesDisabled,
        UnknownError
    }

    public const string SceneName = "Store";
    public static event Action<int> GoldCountChanged;

    /// <summary>
    /// Backing value for Gold; change it only through the property so that saving and the change
    /// event stay in step.
    /// </summary>
    private static int _gold;
    
    public static bool Purchasing { get; private set; }
    public static Store Instance { get; private set; }

    private static void OnGoldCountChanged(int newValue)
    {
        if (GoldCountChanged != null)
        {
            GoldCountChanged(newValue);
        }
    }

    public static int Gold
    {
        get { return _gold; }
        set
        {
            // Negative totals are rejected, so a purchase that would overdraw must be stopped
            // before assignment, as Buy does by comparing first.
            if (value < 0)
            {
                throw new ArgumentException("Incorrect Gold count: " + value);
            }
            _gold = value;
            // Saved before listeners run, so a listener that reads Storage sees the new total.
            Storage.SaveGold(_gold);
            OnGoldCountChanged(value);
        }
    }


    #endregion

    private void Awake()
    {
        Instance = this;
        Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!STORE!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        Unibiller.onBillerReady += UnibillerOnBillerReady;
        Unibiller.onPurchaseFailed += OnPurchaseFailed;
        Unibiller.onPurchaseCompleteEvent += OnPurchaseSuccessful;
        Unibiller.Initialise();
    }

    private void Start()
    {
        Audio.Instance.PlayMusicAudioClip(AudioContainer.Instance.Background, true, 1f, 1f);
        AdsManager.HideAllBannerAds();
    }

    private void OnEnable()
    {
        // Reloads the saved total each time the component is enabled. The value goes through the
        // setter, which saves it again and notifies the UI.
        Gold = Storage.GetGold();
    }

    private void OnDestroy()
    {
        // Unibiller events are static, so the handlers are removed here to keep them from calling
        // a destroyed Store.
        Unibiller.onBillerReady -= UnibillerOnBillerReady;
        Unibiller.onPurchaseFailed -= OnPurchaseFailed;
        Unibiller.onPurchaseCompleteEvent -= OnPurchaseSuccessful;

        AdsManager.ShowBannerAd(LocationType.None);
    }

    public static BuyResult Buy(BonusInfo.BonusInfoBase item)
    {
        var levelbonus = item as BonusInfo.LevelBonus;

        if (levelbonus != null)
        {
            // Price is compared as a float and deducted after truncation to int; for example, a
            // price of 150.7 removes 150 gold.
            if (levelbonus.Level < 5 && Gold >= item.Price)
            {
                Gold -= (int) item.Price;
                levelbonus.LevelUp();
                return BuyResult.Success;
            }
            return BuyResult.NotEnoughMoney;
        }

        var counterbonus = item as BonusInfo.CounterBonus;

        if (counterbonus != null)
        {
            if (Gold >= item.Price)
            {
                Gold -= (int) item.Price;
                counterbonus.Count++;
                return BuyResult.Success;
            }
            return BuyResult.NotEnoughMoney;
        }

        // Gold packs cost real money, so no gold is checked or deducted here.
        var goldbonus = item as BonusInfo.GoldBaseBonusInfo;

        if (goldbonus != null)
        {
            if (!Unibiller.Initialised)
            {
                return BuyResult.InAppPurchasesDisabled;
            }
            Wait.Instance.SetActive(true);
            Fade.Instance.SetActive(true);
            Purchasing = true;
            // Success here only means the purchase was started. Gold arrives later in
            // OnPurchaseSuccessful, or OnPurchaseFailed runs; both clear Purchasing and the
            // overlays.
            Unibiller.initiatePurchase(goldbonus.Id, string.Empty);
            return BuyResult.Success;
        }
        
        // Reached by any bonus type not handled above; StoreUI logs it as an error.
        return BuyResult.UnknownError;
    }

    private void OnPurchaseSuccessful(Unibill.PurchaseEvent obj)
    {
        // Product ids not listed here leave gold unchanged but still clear the purchasing state
        // below.
        switch (obj.PurchasedItem.Id)
        {
            case "com.selsaria.ras.3000gold":
                Gold += BonusInfo.Gold1.GoldCount;
                break;
            case "com.selsaria.ras.9000gold":
                Gold += BonusInfo.Gold2.GoldCount;
                break;
            case "com.selsaria.ras.18000gold":
                Gold += BonusInfo.Gold3.GoldCount;
                break;
            case "com.selsaria.ras.60000gold":
                Gold += BonusInfo.Gold5.GoldCount;
                break;
        }
        
        Purchasing = false;
        Fade.Instance.SetActive(false);
        Wait.Instance.SetActive(false);
    }

    private void OnPurchaseFailed(Unibill.PurchaseFailedEvent purchaseFailedEvent)
    {
        // State is reset before the message box is shown, so the back button is no longer blocked
        // by Purchasing.
        Purchasing = false;
        Fade.Instance.SetActive(false);
        Wait.Instance.SetActive(false);

        if (purchaseFailedEvent.Reason == Unibill.PurchaseFailureReason.UserCancelled)
        {
            MessageBox.Show("Purchase Cancelled", MessageBox.Styles.Default);
        }
        else
        {
            MessageBox.Show(String.Format("Purchase Failed: " + purchaseFailedEvent.Message), MessageBox.Styles.Default);
        }
    }

    private void UnibillerOnBillerReady(UnibillState state)
    {
        // Only logs the errors; nothing here changes purchase state.
        if (Unibiller.Errors.Length > 0)
        {
            var error = new StringBuilder(string.Format("There was an error while initializing Unibill({0}).\r\nUnibiller.Errors contains next errors:\r\n", state));
            foreach (var err in Unibiller.Errors)
            {
                error.AppendLine(err.ToString());
            }

            Debug.LogError(error.ToString());
        }
    }
}
