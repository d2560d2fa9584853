/*
 * Turns engagement responses into one of three offer popups: buy more currency, claim a reward, or
 * pay for a level pass. Parameter five of a response picks the popup, and parameters one to four
 * give the currency, amount, extra percentage and title. Buy-more offers are matched against a
 * product list loaded from JSON. They are then priced through a StoreKit product request and
 * bought through a StoreKit purchase, and every result handler unsubscribes the StoreKit events
 * that its step subscribed. The saved response and parameters are shared by all popup handlers and
 * are cleared when a popup closes. LoadProducts and AddPopup must run before a response can show
 * an offer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using Dravevia;
using UnityEngine;
using DiagnosticsConditionalAttribute = System.Diagnostics.ConditionalAttribute; // to avoid namespace clash with AndroidUtils

public class Engage : MonoBehaviour
{
    /// <summary>
    /// One purchasable product read from JSON; the attribute names give the JSON keys each field is
    /// filled from.
    /// </summary>
    public class Product
    {
        [P31DeserializeableField("currency")]
        public string m_Currency;

        [P31DeserializeableField("size")]
        public string m_Size;

        [P31DeserializeableField("extra")]
        public int m_Extra;

        [P31DeserializeableField("id")]
        public string m_Id;

        [P31DeserializeableField("amount")]
        public int m_Amount;

        /// <summary>
        /// Not in the JSON; filled at runtime by MatchStoreKitProductsWithCurrentProducts once a
        /// product data request returns.
        /// </summary>
        public StoreKitProduct m_StoreKitProduct;

        public override string ToString()
        {
            return string.Format("[Engage.Product] currency={0} size={1} extra={2} id={3} amount={4} skp={5}",
                m_Currency,
                m_Size,
                m_Extra,
                m_Id,
                m_Amount,
                m_StoreKitProduct);
        }
    }

    public class ProductList
    {
        /// <summary>
        /// Maps the JSON "data" array to a list of Product objects.
        /// </summary>
        [P31DeserializeableField("data", typeof (Product), true)]
        public List<Product> m_Products;
    }

    private ProductList m_ProductList;

    /// <summary>
    /// The products of the current buy-more offer; the popup's button index i refers to
    /// m_CurrentProducts[i].
    /// </summary>
    private Product[] m_CurrentProducts;

    /// <summary>
    /// The product picked for purchase; it is read when the purchase succeeds.
    /// </summary>
    private Product m_WantedProduct;

    private EngageRewardPopup m_RewardPopup;

    private EngageLevelPassPopup m_LevelPassPopup;

    private EngageBuyMorePopup m_BuyMorePopup;

    /// <summary>
    /// The response being shown and its first five parameters, indexed by ParameterId; set by
    /// SaveResponseAndParameters and nulled by ClearResponseAndParameters.
    /// </summary>
    private RenbeZo.EngagementResponse m_EngagementResponse;

    private RenbeZo.EngagementResponseParameter m_Param1;

    private RenbeZo.EngagementResponseParameter m_Param2;

    private RenbeZo.EngagementResponseParameter m_Param3;

    private RenbeZo.EngagementResponseParameter m_Param4;

    private RenbeZo.EngagementResponseParameter m_Param5;

    private static Engage m_Instance;

    /// <summary>
    /// Uppercased localized strings; they stay null until the Start coroutine finds TextHandler
    /// ready.
    /// </summary>
    private string TRANSACTION_FAILED;

    private string EXTRA_FREE;

    /// <summary>
    /// Returns the first product whose currency and size match ignoring case and whose extra
    /// matches exactly, or null; requires LoadProducts to have run.
    /// </summary>
    private Product FindProduct(string currency, string size, int extra)
    {
        var retVal =
            (from p in m_ProductList.m_Products
                where p.m_Currency.Equals(currency, StringComparison.OrdinalIgnoreCase) &&
                      p.m_Size.Equals(size, StringComparison.OrdinalIgnoreCase) && p.m_Extra == extra
                select p).FirstOrDefault();

        return retVal;
    }

    /// <summary>
    /// Returns every product of one currency and extra percentage. For example, "nuts" with extra
    /// 20 matches products stored as "NUTS" with extra 20, whatever their size.
    /// </summary>
    private Product[] FindProducts(string currency, int extra)
    {
        var retVal =
            (from p in m_ProductList.m_Products
                where p.m_Currency.Equals(currency, StringComparison.OrdinalIgnoreCase) && p.m_Extra == extra
                select p).ToArray();
        return retVal;
    }

    public int GetNumProducts()
    {
        return m_ProductList.m_Products.Count;
    }

    public string GetProductId(int index)
    {
        return m_ProductList.m_Products[index].m_Id;
    }

    public EngageRewardPopup rewardPopup
    {
        get { return m_RewardPopup; }
    }

    public EngageLevelPassPopup levelPassPopup
    {
        get { return m_LevelPassPopup; }
    }

    public EngageBuyMorePopup buyMorePopup
    {
        get { return m_BuyMorePopup; }
    }

    private static string INT
    {
        get { return "INT"; }
    }

    private static string STRING
    {
        get { return "STRING"; }
    }

    private static string BUY_MORE
    {
        get { return "BUY_MORE"; }
    }

    private static string REWARD
    {
        get { return "REWARD"; }
    }

    private static string LEVEL_PASS
    {
        get { return "LEVEL_PASS"; }
    }

    private static string NUTS
    {
        get { return "NUTS"; }
    }

    private static string DOLLARS
    {
        get { return "DOLLARS"; }
    }

    private static string PERMITS
    {
        get { return "PERMITS"; }
    }

    private static string SPINS
    {
        get { return "SPINS"; }
    }

    private static string STUNT_SELECT_SCENARIO
    {
        get { return "ssl"; }
    }

    private static string CHALLENGE_SELECT_SCENARIO
    {
        get { return "csl"; }
    }

    private static string LEVEL_START_SCENARIO
    {
        get { return "lst"; }
    }

    private static string MISSION_FAILED_SCENARIO
    {
        get { return "mif"; }
    }

    private static string MISSION_SUCCEEDED_SCENARIO
    {
        get { return "mis"; }
    }

    public static Engage instance
    {
        get { return m_Instance; }
    }

    /// <summary>
    /// Set in Awake so other objects can reach the instance from their own Start, which Unity runs
    /// after every Awake.
    /// </summary>
    private void Awake()
    {
        m_Instance = this;
    }

    private IEnumerator Start()
    {
        // The localized strings can be read only once TextHandler reports ready.
        yield return StartCoroutine(TextHandler.WaitUntilReady());
        TRANSACTION_FAILED = TextHandler.GetString("transactionFailedMess").ToUpper();
        EXTRA_FREE = TextHandler.GetString("extrafreeMess").ToUpper();
    }

    public void LoadProducts(TextAsset textAsset)
    {
        // With no asset given, it falls back to the "EngageBuyMoreJson" text asset in Resources.
        if (textAsset == null)
        {
            const string RESOURCE_PATH = "EngageBuyMoreJson";
            textAsset = (TextAsset)Resources.Load(RESOURCE_PATH, typeof (TextAsset));
        }

        m_ProductList = LoadFromText(textAsset.text);
    }

    /// <summary>
    /// Registers a popup by its concrete type and binds its events; onClose always clears the saved
    /// response, so a later popup never reads stale parameters.
    /// </summary>
    public void AddPopup(PopupBox popup)
    {
        if (popup is EngageRewardPopup)
        {
            m_RewardPopup = popup as EngageRewardPopup;
            m_RewardPopup.onOk += RewardPopupHandleOk;
            m_RewardPopup.onClose += ClearResponseAndParameters;
        }
        else if (popup is EngageLevelPassPopup)
        {
            m_LevelPassPopup = popup as EngageLevelPassPopup;
            m_LevelPassPopup.onOk += LevelPassPopupHandleOk;
            m_LevelPassPopup.onBack += LevelPassPopupHandleBack;
            m_LevelPassPopup.onClose += ClearResponseAndParameters;
        }
        else if (popup is EngageBuyMorePopup)
        {
            m_BuyMorePopup = popup as EngageBuyMorePopup;
            m_BuyMorePopup.onOk += BuyMorePopupHandleOk;
            m_BuyMorePopup.onPurchase += BuyMorePopupHandlePurchase;
            m_BuyMorePopup.onBack += BuyMorePopupHandleBack;
            m_BuyMorePopup.onClose += ClearResponseAndParameters;
        }
    }

    /// <summary>
    /// Unbinds from the stored field for that popup type, not from the argument, then forgets the
    /// popup.
    /// </summary>
    public void RemovePopup(PopupBox popup)
    {
        if (popup is EngageRewardPopup)
        {
            m_RewardPopup.onOk -= RewardPopupHandleOk;
            m_RewardPopup.onClose -= ClearResponseAndParameters;
            m_RewardPopup = null;
        }
        else if (popup is EngageLevelPassPopup)
        {
            m_LevelPassPopup.onOk -= LevelPassPopupHandleOk;
            m_LevelPassPopup.onBack -= LevelPassPopupHandleBack;
            m_LevelPassPopup.onClose -= ClearResponseAndParameters;
            m_LevelPassPopup = null;
        }
        else if (popup is EngageBuyMorePopup)
        {
            m_BuyMorePopup.onOk -= BuyMorePopupHandleOk;
            m_BuyMorePopup.onPurchase -= BuyMorePopupHandlePurchase;
            m_BuyMorePopup.onBack -= BuyMorePopupHandleBack;
            m_BuyMorePopup.onClose -= ClearResponseAndParameters;
            m_BuyMorePopup = null;
        }
    }

    /// <summary>
    /// Invoked when the player gets a response to an Engagement request.
    /// </summary>
    [DiagnosticsConditional("HANDLE_POSITIVE_RESPONSE")]
    public void HandleEngageResponsePositive(string scenario, RenbeZo.EngagementResponse response)
    {
        Dev.Log("Engage.HandleEngageResponsePositive: {0}", scenario);

        // Nothing is shown while another popup is active; the response is then not saved either.
        if (PopupBox.isActivePopupBox == false && IsScenarioValid(scenario))
        {
            SaveResponseAndParameters(response);

            // Parameter five names the popup type. Each popup is offered only if it is registered,
            // and buy-more also needs StoreKit to report that payments are possible.
            var messageDisplayType = ParameterAsString(m_Param5);

            if (messageDisplayType != null)
            {
                if (messageDisplayType == BUY_MORE && m_BuyMorePopup != null && StoreKit.instance.CanMakePayments())
                {
                    PromoteBuyMore(scenario);
                }
                else if (messageDisplayType == REWARD && m_RewardPopup != null)
                {
                    PromoteReward(scenario);
                }
                else if (messageDisplayType == LEVEL_PASS && m_LevelPassPopup != null)
                {
                    PromoteLevelPass(scenario);
                }
            }
        }
    }

    /// <summary>
    /// Invoked when the player does not get a response to an Engagement request.
    /// </summary>
    [DiagnosticsConditional("HANDLE_NEGATIVE_RESPONSE")]
    public void HandleEngageResponseNegative(string scenario, RenbeZo.EngagementResponse response)
    {
        Dev.Log("Engage.HandleEngageResponseNegative: {0}", scenario);
    }

    /// <summary>
    /// Invoked when an error occurs during an Engagement request.
    /// </summary>
    [DiagnosticsConditional("HANDLE_ERROR_RESPONSE")]
    public void HandleEngageResponseError(string scenario, RenbeZo.EngagementResponse response)
    {
        Dev.Log("Engage.HandleEngageResponseError: {0}", scenario);
    }

    /// <summary>
    /// Credits the reward only when parameter one is a STRING and parameter two parses as an INT. A
    /// currency name outside the four known ones credits nothing but is still reported as actioned.
    /// The popup closes in every case.
    /// </summary>
    private void RewardPopupHandleOk()
    {
        var currencyType = ParameterAsString(m_Param1);
        if (currencyType != null)
        {
            var currencyValue = ParameterAsInt(m_Param2);
            if (currencyValue != null)
            {
                var value = currencyValue.Value;
                if (currencyType == PERMITS)
                {
                    RewardHandler.AddtoPermits(value);
                }
                else if (currencyType == NUTS)
                {
                    RewardHandler.AddtoCoins(value);
                }
                else if (currencyType == DOLLARS)
                {
                    RewardHandler.AddtoDollars(value);
                }
                else if (currencyType == SPINS)
                {
                    RewardHandler.AddtoSpins(value);
                }
                EngagementActioned();
            }
        }
        m_RewardPopup.Close();
    }

    /// <summary>
    /// Deducts the level-pass cost given by parameters one and two, records the pass use and
    /// reports the engagement as actioned before swapping to the level-pass-used popup.
    /// </summary>
    private void LevelPassPopupHandleOk()
    {
        var currencyType = ParameterAsString(m_Param1);
        var currencyValue = ParameterAsInt(m_Param2).Value;
        if (currencyType == PERMITS)
        {
            RewardHandler.TakePermits(currencyValue);
        }
        else if (currencyType == NUTS)
        {
            RewardHandler.TakeCoins(currencyValue);
        }
        else if (currencyType == DOLLARS)
        {
            RewardHandler.TakeDollars(currencyValue);
        }
        PlayerProgress.ActOnUseOfLevelPass();
        EngagementActioned();
        m_LevelPassPopup.Close();
        StuntCommon.comp.levelPassUsedPopup.Open();
    }

    private void LevelPassPopupHandleBack()
    {
        m_LevelPassPopup.Close();
    }

    /// <summary>
    /// Moves to WaitForProductData, shows the spinner, subscribes the product events and requests
    /// data for the three offer ids. Subscribing happens before the request so the answer cannot be
    /// missed.
    /// </summary>
    private void BuyMorePopupHandleOk()
    {
        // OK on the offer (Confirm) or after a failed product request asks for the products.
        if (m_BuyMorePopup.state == EngageBuyMorePopup.State.Confirm || m_BuyMorePopup.state == EngageBuyMorePopup.State.ProductDataError)
        {
            m_BuyMorePopup.state = EngageBuyMorePopup.State.WaitForProductData;

            var pleaseWait = TextHandler.GetString("pleasewaitMess");
            Spinner.ShowBezeled(pleaseWait);

            StoreKit.onProductDataRequestSucceeded += StoreKitOnProductDataRequestSucceeded;
            StoreKit.onProductDataRequestFailed += StoreKitOnProductDataRequestFailed;

            var size = m_CurrentProducts.Length;
            Dev.Assert(size == 3);
            var ids = new string[size];
            for (var i = 0; i < size; i++)
            {
                var product = m_CurrentProducts[i];
                ids[i] = product.m_Id;
                // Clearing the old StoreKit data first means only products matched in this request
                // carry prices.
                product.m_StoreKitProduct = null;
            }

            StoreKit.instance.RequestProductData(ids);
        }
        else
        {
            m_BuyMorePopup.Close();
        }
    }

    /// <summary>
    /// Starts a one-unit purchase of the chosen button's product. The StoreKit product identifier
    /// comes from m_StoreKitProduct, filled by the earlier successful product request.
    /// </summary>
    private void BuyMorePopupHandlePurchase(int index)
    {
        Dev.Log("BuyMorePopupHandlePurchase: {0}", index);

        m_BuyMorePopup.state = EngageBuyMorePopup.State.WaitForPurchase;

        var pleaseWait = TextHandler.GetString("pleasewaitMess");
        Spinner.ShowBezeled(pleaseWait);
        // Tells analytics not to treat the app pause that a store dialog can cause as the end of a
        // game.
        Game.comp.analytics.NoGameEndOnApplicationPause();

        StoreKit.onPurchaseSucceeded += StoreKitOnPurchaseSucceeded;
        StoreKit.onPurchaseFailed += StoreKitOnPurchaseFailed;
        StoreKit.onPurchaseCancelled += StoreKitOnPurchaseCancelled;

        m_WantedProduct = m_CurrentProducts[index];
        var wantedProductId = m_WantedProduct.m_StoreKitProduct.productIdentifier;
        StoreKit.instance.PurchaseProduct(wantedProductId, 1);
    }

    private void BuyMorePopupHandleBack()
    {
        m_BuyMorePopup.Close();
    }

    /// <summary>
    /// Unsubscribes both product events at once, so a retry from ProductDataError subscribes again
    /// without the handlers running twice.
    /// </summary>
    private void StoreKitOnProductDataRequestSucceeded(List<StoreKitProduct> list)
    {
        StoreKit.onProductDataRequestSucceeded -= StoreKitOnProductDataRequestSucceeded;
        StoreKit.onProductDataRequestFailed -= StoreKitOnProductDataRequestFailed;

        Dev.Assert(list.Count == 3);

        // Prices are shown only if the store returned as many entries as the offer has and each
        // offer product matched one of them. Otherwise the popup falls to ProductDataError, where
        // OK retries the request.
        if (m_CurrentProducts.Length == list.Count &&
            m_CurrentProducts.Length == MatchStoreKitProductsWithCurrentProducts(list))
        {
            for (var i = 0; i < m_CurrentProducts.Length; ++i)
            {
                var product = m_CurrentProducts[i];

                // On builds where AndroidUtils.isAmazonBuild is set, the currency code is derived
                // from the price string and the price is reformatted before display.
                if (AndroidUtils.isAmazonBuild)
                {
                    product.m_StoreKitProduct.currencyCode = AndroidUtils.GetCurrencyCode(product.m_StoreKitProduct.price);
                    product.m_StoreKitProduct.price = AndroidUtils.FormatPrice(product.m_StoreKitProduct.price);
                }

                m_BuyMorePopup.SetButtonInfo(i, true, product.m_Currency, product.m_Amount, product.m_StoreKitProduct.formattedPrice);
            }

            m_BuyMorePopup.state = EngageBuyMorePopup.State.Buy;
            // Counted as viewed only once real prices are on the buttons.
            EngagementViewed();
        }
        else
        {
            m_BuyMorePopup.messageText = TRANSACTION_FAILED;
            m_BuyMorePopup.state = EngageBuyMorePopup.State.ProductDataError;
        }

        Spinner.Hide();
    }

    /// <summary>
    /// Shows the failure message in the popup; pressing OK in ProductDataError requests the data
    /// again.
    /// </summary>
    private void StoreKitOnProductDataRequestFailed(string error)
    {
        StoreKit.onProductDataRequestSucceeded -= StoreKitOnProductDataRequestSucceeded;
        StoreKit.onProductDataRequestFailed -= StoreKitOnProductDataRequestFailed;

        Dev.Log(error);
        m_BuyMorePopup.messageText = TRANSACTION_FAILED;
        m_BuyMorePopup.state = EngageBuyMorePopup.State.ProductDataError;

        Spinner.Hide();
    }

    /// <summary>
    /// Unsubscribes all three purchase events, then credits the bought amount and reports the
    /// real-money spend for the product's currency.
    /// </summary>
    private void StoreKitOnPurchaseSucceeded(StoreKitTransaction transaction)
    {
        StoreKit.onPurchaseSucceeded -= StoreKitOnPurchaseSucceeded;
        StoreKit.onPurchaseFailed -= StoreKitOnPurchaseFailed;
        StoreKit.onPurchaseCancelled -= StoreKitOnPurchaseCancelled;

        Dev.Log("{0} {1} {2}", transaction.productIdentifier, transaction.quantity,
            transaction.base64EncodedTransactionReceipt);

        Spinner.Hide();
        EngagementActioned();

        // Read before the popup closes, because ClearResponseAndParameters is bound to onClose and
        // nulls m_EngagementResponse. EngagementActioned runs before the close for the same
        // reason.
        int? engagementId = (int)m_EngagementResponse.EngagementId;
        m_BuyMorePopup.Close();

        // m_WantedProduct is not touched by ClearResponseAndParameters, so it is still valid after
        // the close.
        var wantedCurrency = m_WantedProduct.m_Currency;
        var wantedAmount = m_WantedProduct.m_Amount;
        var transactionReceipt = transaction.base64EncodedTransactionReceipt;
        var skp = m_WantedProduct.m_StoreKitProduct;
        var price = skp.price;
        var currencyCode = skp.currencyCode;

        if (wantedCurrency == PERMITS)
        {
            RewardHandler.AddtoPermits(wantedAmount);
            Game.comp.analytics.RealMoneySpendOnPermits(price,
                currencyCode,
                transactionReceipt,
                wantedAmount,
                engagementId);
        }
        else if (wantedCurrency == NUTS)
        {
            RewardHandler.AddtoCoins(wantedAmount);
            Game.comp.analytics.RealMoneySpendOnNuts(price,
                currencyCode,
                transactionReceipt,
                wantedAmount,
                engagementId);
        }
        else if (wantedCurrency == DOLLARS)
        {
            RewardHandler.AddtoDollars(wantedAmount);
            Game.comp.analytics.RealMoneySpendOnDollars(price,
                currencyCode,
                transactionReceipt,
                wantedAmount,
                engagementId);
        }

        SFX.instance.Play("iap_success");

        Dev.Log("{0}x{1}", wantedAmount, wantedCurrency);
    }

    /// <summary>
    /// Leaves the popup open in PurchaseError with the failure message.
    /// </summary>
    private void StoreKitOnPurchaseFailed(string error)
    {
        StoreKit.onPurchaseSucceeded -= StoreKitOnPurchaseSucceeded;
        StoreKit.onPurchaseFailed -= StoreKitOnPurchaseFailed;
        StoreKit.onPurchaseCancelled -= StoreKitOnPurchaseCancelled;

        Dev.Log(error);
        m_BuyMorePopup.messageText = TRANSACTION_FAILED;
        m_BuyMorePopup.state = EngageBuyMorePopup.State.PurchaseError;
        Spinner.Hide();
    }

    /// <summary>
    /// A cancel is not an error: the popup goes back to Buy with no message, so another product can
    /// be chosen.
    /// </summary>
    private void StoreKitOnPurchaseCancelled(string error)
    {
        StoreKit.onPurchaseSucceeded -= StoreKitOnPurchaseSucceeded;
        StoreKit.onPurchaseFailed -= StoreKitOnPurchaseFailed;
        StoreKit.onPurchaseCancelled -= StoreKitOnPurchaseCancelled;

        Dev.Log(error);
        m_BuyMorePopup.state = EngageBuyMorePopup.State.Buy;
        Spinner.Hide();
    }

    /// <summary>
    /// Parses the JSON into a dictionary and lets Prime31's toClass map it onto ProductList through
    /// the field attributes.
    /// </summary>
    private ProductList LoadFromText(string text)
    {
        var temp = text;
        var dict = temp.dictionaryFromJson();
        Dev.Assert(dict);
        var retVal = dict.toClass<ProductList>();
        return retVal;
    }

    /// <summary>
    /// Shows the buy-more popup only when parameters one and three select exactly three products.
    /// Parameter four becomes the title, and the response text becomes the message. For extra 20,
    /// the second line reads "20% " followed by the uppercased extra-free string.
    /// </summary>
    private void PromoteBuyMore(string scenario)
    {

        var currency = ParameterAsString(m_Param1);
        var extra = ParameterAsInt(m_Param3).Value;

        m_CurrentProducts = FindProducts(currency, extra);

        foreach (var product in m_CurrentProducts) {
            Dev.Log(product);
        }

        var haveTriplets = m_CurrentProducts.Length == 3;

        if (haveTriplets)
        {
            var title = ParameterAsString(m_Param4);
            m_BuyMorePopup.titleText = title.ToUpper();

            var first = m_EngagementResponse.MessageFormattedText.ToUpper();
            m_BuyMorePopup.messageText = first;
            m_BuyMorePopup.message2Text = string.Format("{0}% {1}", extra, EXTRA_FREE);
            m_BuyMorePopup.Open();

            EngagementPromoted();
        }
    }

    /// <summary>
    /// Parameter one sets the reward type and parameter two its amount. A currency name outside the
    /// four known ones leaves rewardType as it was.
    /// </summary>
    private void PromoteReward(string scenario)
    {
        var canPromoteReward = true;

        if (canPromoteReward)
        {
            var currencyType = ParameterAsString(m_Param1);
            var currencyValue = ParameterAsInt(m_Param2).Value;

            var title = ParameterAsString(m_Param4);
            m_RewardPopup.titleText = title.ToUpper();

            var first = m_EngagementResponse.MessageFormattedText.ToUpper();
            m_RewardPopup.messageText = string.Format("{0}", first);

            if (currencyType == PERMITS)
            {
                m_RewardPopup.rewardType = EngageRewardPopup.RewardType.Permits;
            }
            if (currencyType == NUTS)
            {
                m_RewardPopup.rewardType = EngageRewardPopup.RewardType.Nuts;
            }
            if (currencyType == DOLLARS)
            {
                m_RewardPopup.rewardType = EngageRewardPopup.RewardType.Dollars;
            }
            if (currencyType == SPINS)
            {
                m_RewardPopup.rewardType = EngageRewardPopup.RewardType.Spins;
            }

            m_RewardPopup.rewardAmount = currencyValue;
            m_RewardPopup.Open();

            EngagementPromoted();
        }
    }

    /// <summary>
    /// Offers the pass only if the player already holds at least the cost in the named currency and
    /// PlayerProgress finds the moment appropriate. For example, a cost of 5 PERMITS with 4 permits
    /// held is not offered.
    /// </summary>
    private void PromoteLevelPass(string scenario)
    {
        var canPromoteLevelPass = false;

        var currencyType = ParameterAsString(m_Param1);

        if (currencyType != null)
        {
            var currencyValue = ParameterAsInt(m_Param2);
            if (currencyValue != null)
            {
                var value = currencyValue.Value;
                if (currencyType == PERMITS)
                {
                    canPromoteLevelPass = value <= PlayerProgress.GetRacePermits();
                }
                else if (currencyType == NUTS)
                {
                    canPromoteLevelPass = value <= PlayerProgress.GetStigCoins();
                }
                else if (currencyType == DOLLARS)
                {
                    canPromoteLevelPass = value <= PlayerProgress.GetStigDollars();
                }
            }
        }

        if (canPromoteLevelPass && !PlayerProgress.IsItAppropriateToPresentALevelPass())
        {
            canPromoteLevelPass = false;
        }

        if (canPromoteLevelPass)
        {
            var title = ParameterAsString(m_Param4);
            m_LevelPassPopup.titleText = title.ToUpper();

            var first = m_EngagementResponse.MessageFormattedText.ToUpper();
            m_LevelPassPopup.messageText = string.Format("{0}", first);

            m_LevelPassPopup.Open();

            EngagementPromoted();
        }
    }

    /// <summary>
    /// Links each offer product to store entries whose identifier equals its id, ignoring case, and
    /// counts every link made. A product matching two entries counts twice and keeps the later
    /// entry.
    /// </summary>
    private int MatchStoreKitProductsWithCurrentProducts(List<StoreKitProduct> list)
    {
        var retVal = 0;
        foreach (var product in m_CurrentProducts)
        {
            foreach (var item in list)
            {
                if (item.productIdentifier.Equals(product.m_Id, StringComparison.OrdinalIgnoreCase))
                {
                    product.m_StoreKitProduct = item;
                    retVal++;
                }
            }
        }
        return retVal;
    }

    private bool IsScenarioValid(string scenario)
    {
        return true;
    }

    /// <summary>
    /// Sizes the array to the largest ParameterId, but at least 5, and stores each parameter at
    /// ParameterId minus one. For example, with ids 1, 2, 3 and 7 the array holds 7 slots, and
    /// m_Param4 and m_Param5 stay null.
    /// </summary>
    private void SaveResponseAndParameters(RenbeZo.EngagementResponse response)
    {
        m_EngagementResponse = response;

        var size = 5; // there's always 5 fixed parameters in the response
        foreach (var parameter in response.MessageParameters)
        {
            if (parameter.ParameterId > size)
            {
                size = parameter.ParameterId;
            }
        }
        var tempStorage = new RenbeZo.EngagementResponseParameter[size];
        foreach (var parameter in response.MessageParameters)
        {
            var index = parameter.ParameterId - 1;
            tempStorage[index] = parameter;
        }
        m_Param1 = tempStorage[0];
        m_Param2 = tempStorage[1];
        m_Param3 = tempStorage[2];
        m_Param4 = tempStorage[3];
        m_Param5 = tempStorage[4];
    }

    /// <summary>
    /// Bound to every popup's onClose, so each shown offer starts from a freshly saved response.
    /// </summary>
    private void ClearResponseAndParameters()
    {
        m_EngagementResponse = null;
        m_Param1 = null;
        m_Param2 = null;
        m_Param3 = null;
        m_Param4 = null;
        m_Param5 = null;
    }

    /// <summary>
    /// Returns the value only for parameters typed "STRING", and null for any other type.
    /// </summary>
    private string ParameterAsString(RenbeZo.EngagementResponseParameter parameter)
    {
        string retVal = null;
        if (parameter.ParameterType == STRING)
        {
            retVal = parameter.ParameterValue;
        }
        return retVal;
    }

    /// <summary>
    /// Returns a number only for parameters typed "INT" whose value parses. For example, "20" gives
    /// 20, while "abc", or "20" typed STRING, gives null.
    /// </summary>
    private int? ParameterAsInt(RenbeZo.EngagementResponseParameter parameter)
    {
        int? retVal = null;
        int value;
        if (parameter.ParameterType == INT && int.TryParse(parameter.ParameterValue, out value))
        {
            retVal = value;
        }
        return retVal;
    }

    /// <summary>
    /// Reported when an offer popup opens. Viewed is reported only when buy-more prices appear, and
    /// Actioned when an offer is accepted or bought.
    /// </summary>
    private void EngagementPromoted()
    {
        Game.comp.analytics.EngagementPromoted(m_EngagementResponse.EngagementId, m_EngagementResponse.MessageId);
    }

    private void EngagementViewed()
    {
        Game.comp.analytics.EngagementViewed(m_EngagementResponse.EngagementId, m_EngagementResponse.MessageId);
    }

    private void EngagementActioned()
    {
        Game.comp.analytics.EngagementActioned(m_EngagementResponse.EngagementId, m_EngagementResponse.MessageId);
    }
}
