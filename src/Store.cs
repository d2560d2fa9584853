/*
 * Sells permits, nuts and dollars through GetMorePopupBox. In-game trades change the balances in
 * PlayerProgress at once, while real-money buys go through StoreKitProducts. A real-money request
 * records a single pending Spend and shows a spinner. The StoreKit success handler credits the
 * balance only when the product ID matches that record. Success, failure and cancel all clear the
 * record and hide the spinner. A WidgetBarBroadcast listener opens the popup for the requested
 * currency, and Start publishes the static go and comp accessors.
 */
using System;
using UnityEngine;
using Dravevia;

public class Store : CustomMonoBehaviour, IBroadcastListener
{
    #region Variables
    public GetMorePopupBox      m_GetMorePopupBox   = null;
    
    
    private bool                m_IsOpen            = false;
    /// <summary>
    /// Holds the one pending real-money purchase; a new request overwrites it, and while it is null
    /// the StoreKit success callbacks are ignored.
    /// </summary>
    private Spend               m_Spend             = null;

    private static GameObject   m_GameObject        = null;
    private static Store        m_Component         = null;
    #endregion

    #region Types
    /// <summary>
    /// context is one of permits, coins or dollars, matching the strings the success handler
    /// compares against.
    /// </summary>
    private class Spend
    {
        public string   productId;
        public string   context;
        public int      amount;
    }
    #endregion

    #region Delegates and Events
    /// <summary>
    /// Raised only after a real-money purchase is credited, with the amount added; the empty
    /// default delegates let them be invoked with no subscribers.
    /// </summary>
    public static event Action<int> onPurchasePermitsSucceeded     = delegate {};
    public static event Action<int> onPurchaseNutsSucceeded        = delegate {};
    public static event Action<int> onPurchaseDollarsSucceeded     = delegate {};
    #endregion

    #region Properties
    public static GameObject go
    {
        get { return m_GameObject; }
    }

    public static Store comp
    {
        get { return m_Component; }
    }

    public bool isOpen
    {
        get { return m_IsOpen; }
    }
    #endregion

    #region Messages
    protected virtual void Start()
    {
        m_GameObject = gameObject;
        m_Component = this;

        // Subscribes to WidgetBarBroadcast so that Listen can open the popup; OnDestroy detaches
        // it.
        m_BroadcastListenerHelper = new BroadcastListenerHelper( BroadcastManager.comp, this, new string[] { "WidgetBarBroadcast" } );
        m_BroadcastListenerHelper.Attach();

        m_GetMorePopupBox.onPermitsButtonPressed += ( int costNuts, int costDollars, string productId, int amount ) =>
        {
            // The first positive price wins: nuts, then dollars, then a real-money product. For
            // example, costNuts 0 with costDollars 50 takes the dollars path.
            bool purchased = false;

            if( costNuts > 0 )
            {
                purchased = BuyPermitsForNuts( costNuts, amount );
                if( purchased )
                {
                    Game.comp.analytics.PermitsPurchasedForNuts( "Permits", amount, costNuts );
                }
            }
            else if( costDollars > 0 )
            {
                purchased = BuyPermitsForDollars( costDollars, amount );
                if( purchased )
                {
                    Game.comp.analytics.PermitsPurchasedForDollars( "Permits", amount, costDollars );
                }
            }
            else if( productId.Length > 0 )
            {
                // The popup closes at once for real money, because the outcome arrives later
                // through the StoreKit handlers while the spinner shows.
                BuyPermitsForRealMoney( productId, amount );
                m_GetMorePopupBox.Close();
            }
            else
            {
                purchased = BuyPermitsForNuts( costNuts, amount );
                if( purchased )
                {
                    Game.comp.analytics.PermitsPurchasedForNuts( "Permits", amount, costNuts );
                }
            }

            // An in-game trade that fails leaves the popup open.
            if( purchased )
            {
                m_GetMorePopupBox.Close();
            }
        };

        m_GetMorePopupBox.onNutsButtonPressed += ( string productId, int amount ) =>
        {
            BuyStigCoinsForRealMoney( productId, amount );
            m_GetMorePopupBox.Close();
        };

        m_GetMorePopupBox.onDollarsButtonPressed += ( string productId, int amount ) =>
        {
            BuyStigDollarsForRealMoney( productId, amount );
            m_GetMorePopupBox.Close();
        };

        m_GetMorePopupBox.onBack += () =>
        {
            m_GetMorePopupBox.Close();
        };

        StoreKitProducts.onPurchaseSucceeded += ( string productId, string receipt ) =>
        {
            // Callbacks for other products, or with nothing pending, are ignored and leave the
            // spinner up.
            if( m_Spend == null || productId != m_Spend.productId )
            {
                return;
            }

            Spinner.Hide();

            StoreKitProduct product      = StoreKitProducts.instance.Find( m_Spend.productId );
            string          price        = product != null ? product.price : null;
            string          currencyCode = product != null ? product.currencyCode : null;
            // The credited amount comes from the pending Spend, since the StoreKit callback
            // supplies only the product ID and receipt.
            int             amount       = m_Spend.amount;

            if( m_Spend.context == "permits" )
            {
                // Analytics are sent only when the product is found, since the price and currency
                // code come from it; the balance is credited either way.
                if( product != null )
                {
                    Game.comp.analytics.RealMoneySpendOnPermits( price, currencyCode, receipt, amount, null );
                }

                PlayerProgress.SetRacePermits( PlayerProgress.GetRacePermits() + amount );
                onPurchasePermitsSucceeded( amount );
                PlayPurchaseSound();
            }
            else if( m_Spend.context == "coins" )
            {
                if( product != null )
                {
                    Game.comp.analytics.RealMoneySpendOnNuts( price, currencyCode, receipt, amount, null );
                }

                PlayerProgress.SetStigCoins( PlayerProgress.GetStigCoins() + amount );
                onPurchaseNutsSucceeded( amount );
                PlayPurchaseSound();
            }
            else if( m_Spend.context == "dollars" )
            {
                if( product != null )
                {
                    Game.comp.analytics.RealMoneySpendOnDollars( price, currencyCode, receipt, amount, null );
                }

                PlayerProgress.SetStigDollars( PlayerProgress.GetStigDollars() + amount );
                onPurchaseDollarsSucceeded( amount );
                PlayPurchaseSound();
            }

            // Clearing the record makes a repeated success callback for the same product do
            // nothing.
            m_Spend = null;
        };

        StoreKitProducts.onPurchaseFailed += () =>
        {
            m_Spend = null;
            Spinner.Hide();
        };

        StoreKitProducts.onPurchaseCancelled += () =>
        {
            m_Spend = null;
            Spinner.Hide();
        };
    }

    protected virtual void OnDestroy()
    {
        m_BroadcastListenerHelper.Detach();
    }
    #endregion

    #region Methods
    public bool BuyStuntForCoins( int stunt, int cost )
    {
        // Needs the full cost in coins and a stunt not yet bought, and marks the stunt before
        // deducting. For example, 100 coins and a cost of 100 leave 0 coins and return true.
        if( cost <= PlayerProgress.GetStigCoins() && PlayerProgress.GetHasPlayerBoughtStunt( (uint)stunt ) == 0 )
        {
            PlayerProgress.SetHasPlayerBoughtStunt( (uint)stunt );
            PlayerProgress.SetStigCoins( PlayerProgress.GetStigCoins() - cost );
            return true;
        }

        return false;
    }

    public bool BuyStuntForDollars( int stunt, int cost )
    {
        if( cost <= PlayerProgress.GetStigDollars() && PlayerProgress.GetHasPlayerBoughtStunt( (uint)stunt ) == 0 )
        {
            PlayerProgress.SetHasPlayerBoughtStunt( (uint)stunt );
            PlayerProgress.SetStigDollars( PlayerProgress.GetStigDollars() - cost );
            return true;
        }

        return false;
    }

    private bool BuyPermitsForNuts( int cost, int amount )
    {
        // Unlike the stunt purchases there is no one-time check, so permits can be bought
        // repeatedly; a cost equal to the balance succeeds.
        if( cost <= PlayerProgress.GetStigCoins() )
        {
            PlayerProgress.SetRacePermits( PlayerProgress.GetRacePermits() + amount );
            PlayerProgress.SetStigCoins( PlayerProgress.GetStigCoins() - cost );
            return true;
        }

        return false;
    }

    private bool BuyPermitsForDollars( int cost, int amount )
    {
        if( cost <= PlayerProgress.GetStigDollars() )
        {
            PlayerProgress.SetRacePermits( PlayerProgress.GetRacePermits() + amount );
            PlayerProgress.SetStigDollars( PlayerProgress.GetStigDollars() - cost );
            return true;
        }

        return false;
    }

    private void AttemptSpend( string productId, string context, int amount )
    {
        StoreKitProducts.PurchaseResult result = StoreKitProducts.instance.Purchase( productId );

        // Any result other than Requested clears the pending record, so no spinner is shown and
        // later callbacks are ignored.
        if( result != StoreKitProducts.PurchaseResult.Requested )
        {
            m_Spend = null;
        }
        else
        {
            m_Spend = new Spend();
            m_Spend.context = context;
            m_Spend.productId = productId;
            m_Spend.amount = amount;

            string message = TextHandler.GetString( "pleasewaitMess" );
            // The spinner stays up until a matching success, a failure or a cancel hides it.
            Spinner.ShowBezeled( message );
        }
    }

    private void BuyPermitsForRealMoney( string productId, int amount )
    {
        AttemptSpend( productId, "permits", amount );
    }

    private void BuyStigCoinsForRealMoney( string productId, int amount )
    {
        AttemptSpend( productId, "coins", amount );
    }

    private void BuyStigDollarsForRealMoney( string productId, int amount )
    {
        AttemptSpend( productId, "dollars", amount );
    }

    /// <summary>
    /// Always returns false. Only the three WidgetBarBroadcast contents open a popup, and the
    /// permits popup is opened with its instructions flag set.
    /// </summary>
    public bool Listen( IBroadcast broadcast )
    {
        if( broadcast.name == "WidgetBarBroadcast" )
        {
            WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content)broadcast.content;

            if( content == WidgetBarBroadcast.Content.GetMoreCoins )
            {
                OpenNutsPopup( false );
            }
            else if( content == WidgetBarBroadcast.Content.GetMoreDollars )
            {
                OpenDollarsPopup( false );
            }
            else if( content == WidgetBarBroadcast.Content.GetMorePermits )
            {
                OpenPermitsPopup( true );
            }
        }

        return false;
    }

    public void OpenNutsPopup( bool shownotenough )
    {
        m_GetMorePopupBox.OpenForNuts( shownotenough );
    }

    public void OpenDollarsPopup( bool shownotenough )
    {
        m_GetMorePopupBox.OpenForDollars( shownotenough );
    }

    public void OpenPermitsPopup( bool withinstructions )
    {
        m_GetMorePopupBox.OpenForPermits( withinstructions );
    }

    private void PlayPurchaseSound()
    {
        SFX.instance.Play( "iap_success" );
    }
    #endregion
}
