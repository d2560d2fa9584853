/*
 * Holds the store catalogue of groups and items, deserialised from JSON with Prime31 into the
 * nested Root, Group and Item classes. Load must run before groups or items are read, since both
 * properties read m_Root, which starts null. Load falls back to a Resources asset and replaces
 * each item's ProductId with its Android ID when one is present. In Pro builds it then keeps only
 * Pro items. Awake publishes the last created component as instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Prime31;


public class StigStore : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Set only by Load; the groups and items properties read through it.
    /// </summary>
    Root                        m_Root              = null;
        
    static StigStore            m_Instance          = null;
    #endregion

    #region Types
    public enum ItemCategory
    {
        Unknown = 0,
        Utility = 1,
        ComboPack = 2, // Only in app store item list
        GoldNutPack = 3,
        StigDollarPack = 4,
        PermitPack = 5
    }

    public enum VirtualCurrency
    {
        Unknown = 0,
        Nuts = 1,
        Dollars = 2,
        Permits = 3
    }

    public class Root
    {
        /// <summary>
        /// The attribute names are the JSON keys that the Prime31 deserialiser maps onto each
        /// field.
        /// </summary>
        [P31DeserializeableField("groups", typeof( Group ), true)]
        public List<Group> Groups;

        [P31DeserializeableField("items", typeof( Item ), true)]
        public List<Item> Items;
    }

    public class Group
    {
        [P31DeserializeableField("Category")]
        public int Category;
        
        [P31DeserializeableField("Title")]
        public string Title;

        public override string ToString()
        {
            return string.Format( "[StigStore.Group] Category={0} Title={1}", Category, Title );
        }
    }

    public class Item
    {
        [P31DeserializeableField("Id")]
        public string Id;

        [P31DeserializeableField("IAP", typeof( bool ))]
        public bool IAP;

        [P31DeserializeableField("Category")]
        public int Category;

        [P31DeserializeableField("Permanent", typeof( bool ))]
        public bool Permanent;

        [P31DeserializeableField("Title")]
        public string Title;

        [P31DeserializeableField("Description")]
        public string Description;

        [P31DeserializeableField("ProductId")]
        public string ProductId;
        
        [P31DeserializeableField("AndroidProductId")]
        public string AndroidProductId;
        
        [P31DeserializeableField("VC")]
        public int VC;

        [P31DeserializeableField("Cost")]
        public int Cost;

        [P31DeserializeableField("Quantity")]
        public int Quantity;

        [P31DeserializeableField("Permits")]
        public int Permits;

        [P31DeserializeableField("GoldNuts")]
        public int GoldNuts;

        [P31DeserializeableField("StigDollars")]
        public int StigDollars;

        [P31DeserializeableField("MostPopular", typeof( bool ))]
        public bool MostPopular;

        [P31DeserializeableField("BestValue", typeof( bool ))]
        public bool BestValue;

        [P31DeserializeableField("ExcellentValue", typeof( bool ))]
        public bool ExcellentValue;

        [P31DeserializeableField("CrazyNotTo", typeof( bool ))]
        public bool CrazyNotTo;

        /// <summary>
        /// In Pro builds Load keeps only items with Pro set, while other builds keep every item.
        /// </summary>
        [P31DeserializeableField("Pro", typeof( bool ))]
        public bool Pro = true;
        
        public override string ToString()
        {
            return string.Format( "[StigStore.Item]" +
                                  "Id={0} IAP={1} Category={2} Title={3} Description={4}" +
                                  "ProductId={5} VC={6} Cost={7} Permanent={8}" +
                                  "Quantity={9} Permits={10} GoldNuts={11} StigDollars={12} "+
                                  "MostPopular={13} BestValue={14} ExcellentValue={15} CrazyNotTo={16} Pro={17}",
                                  Id, IAP, Category, Title, Description,
                                  ProductId, VC, Cost, Permanent,
                                  Quantity, Permits, GoldNuts, StigDollars,
                                  MostPopular, BestValue, ExcellentValue, CrazyNotTo, Pro );
        }
    }
    #endregion

    #region Properties
    public List<Group> groups
    {
        get { return m_Root.Groups; }
    }

    public List<Item> items
    {
        get { return m_Root.Items; }
    }

    public static StigStore instance
    {
        get { return m_Instance; }
    }
    #endregion

    #region Messages
    void Awake()
    {
        m_Instance = this;
    }

    void Start()
    {
    }
    #endregion

    #region Methods
    public void Load( TextAsset textAsset )
    {
        // A null asset falls back to the StigStoreJson text asset under Resources.
        if( textAsset == null )
        {
            string textAssetName = "StigStoreJson";

            textAsset = (TextAsset)Resources.Load( textAssetName, typeof( TextAsset ) );
        }

        m_Root = LoadFromText( textAsset.text );

        // Every item with an AndroidProductId has its ProductId overwritten, with no platform
        // check here, so later lookups by ProductId use the Android value.
        foreach( Item item in items )
        {
            if( item.AndroidProductId != null )
            {
                item.ProductId = item.AndroidProductId;
            }
        }
        
        bool isPro = Game.isPro;
        
        if( isPro )
        {
            // The filtered list replaces m_Root.Items, so the items property returns only Pro
            // items afterwards; groups are not filtered.
            m_Root.Items = m_Root.Items.Where( item => item.Pro == true ).ToList();
        }
    }
    
    Root LoadFromText( string text )
    {
        // Parses the text into a dictionary, then maps it onto Root through the field attributes.
        Dictionary<string, object>  dict    = text.dictionaryFromJson();
        Dev.Assert( dict );
        
        Root                        root    = DeserializationExtensions.toClass<Root>( dict );
        
        return root;
    }
    #endregion
}
