/*
 * Shows a purchase popup listing six store products, each with its localized name, shop icon,
 * market currency and price, and sends a tapped product to the shop manager as a buy request. The
 * popup is a lazily created singleton. When none is registered, asking for it loads the prefab and
 * instantiates it under the UI root, and OnEnable stores the new instance in the static field that
 * the accessor returns. Start fills the title and close labels, then runs SetZemItem, which binds
 * each Item child to one productID entry by position. Closing deactivates and destroys the object,
 * and OnDisable then clears the static reference and unloads unused assets.
 */
using UnityEngine;
using System.Collections;

public class UIBuyZemPopup : MonoBehaviour
{
	private static UIBuyZemPopup s_inst = null;
	/// <summary>
	/// Entries are matched to the children Item0 through Item5 by index, so the array order decides
	/// which slot shows which product, and SetZemItem reads exactly six entries.
	/// </summary>
	private string[] productID = new string[]{ "jalsanix_100_01", "jalsanix_200_01", "jalsanix_500_01", "jalsanix_1000_01", "jalsanix_30000_01", "jalsanix_50000_01" };
	private static UIBuyZemPopup Inst
	{
		get
		{
			// Instantiate activates the prefab, which runs OnEnable and assigns s_inst before this
			// getter returns it; without that step the first call would return null.
			if( s_inst == null )
			{
				var resource = Resources.Load("UI/UIBuyZemPopup", typeof(GameObject));
				var obj = (GameObject)Instantiate( resource, Vector3.zero, Quaternion.identity );
				obj.name = "UIBuyZemPopup";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}
	
	public static void SetActive(bool bActive)
	{
		UIBuyZemPopup inst = null;
		if( bActive == true )
		{
			inst = UIBuyZemPopup.Inst;
		}
		else
		{
			inst = UIBuyZemPopup.s_inst;
			// Unity's object bool conversion also treats an already destroyed instance that is
			// still referenced as absent.
			if(inst)
			{
				// Deactivating first runs OnDisable at once, clearing s_inst and unloading assets
				// before the deferred Destroy takes effect.
				if(inst.gameObject.activeSelf == true)
					inst.gameObject.SetActive(false);
				Destroy(inst.gameObject);
			}
		}
	}

	void OnEnable()
	{
		s_inst = this;
	}
	
	void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}
	
	public static bool GetActive()
	{
		if ( s_inst == null )
			return false;
		
		return s_inst.gameObject.activeSelf;
	}
	
	public static UIBuyZemPopup GetInst()
	{
		return s_inst;
	}

	// Use this for initialization
	void Start () {
	
		UILabel title = this.transform.FindChild( "Title" ).GetComponent<UILabel>();
		title.text = LangData.Get( "Text_1109" );

		UILabel closebtn = this.transform.FindChild( "CloseBtn" ).FindChild( "Label" ).GetComponent<UILabel>();
		closebtn.text = LangData.Get( "Text_490" );

		StartCoroutine( SetZemItem() );
	}
	
	IEnumerator SetZemItem()
	{
		for(int i = 0; i < 6; i++)
		{
			Transform itemTrans = this.transform.FindChild( string.Format( "Item{0}", i ) );
			ProductData.ProductDataInfo info = ProductData.GetProduct( productID[i] ).Value;
			ProductData.ProductPriceInfo priceInfo = ProductData.GetProductPrice( info.ProductIndex, EUtil.MarketType.PlayStore ).Value;

			string name = LangData.Get( info.Name );
			string desc = LangData.Get( info.Desc0 );
			itemTrans.FindChild( "Label" ).GetComponent<UILabel>().text = name;

			Texture t = Managers.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.shopimage, info.Icon );
			itemTrans.FindChild( "Texture" ).GetComponent<UITexture>().mainTexture = t;
			itemTrans.FindChild( "Texture" ).GetComponent<UITexture>().MakePixelPerfect();
			itemTrans.FindChild( "Texture" ).GetComponent<UITexture>().transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);

			UIButton button = itemTrans.FindChild( "Button" ).GetComponent<UIButton>();
			UILabel icontext = button.transform.FindChild( "IconLabel" ).GetComponent<UILabel>();
			UILabel price = button.transform.FindChild( "Label" ).GetComponent<UILabel>();
			// The button is renamed to the product index so SetItemClick can tell from
			// UIButton.current which product was tapped; a product with index 3 gives a button
			// named "3".
			button.gameObject.name = info.ProductIndex.ToString();

			EventDelegate ed = new EventDelegate();
			// Clearing before adding keeps exactly one SetItemClick handler per button, even if
			// the list is bound again.
			button.onClick.Clear();
			ed.Set( this, "SetItemClick");
			button.onClick.Add(ed);

			Soomla.Store.MarketItem item = Managers.I.ShopMgr.GetMarketItem( info.Product_ID );
			if(item != null)
			{
				// An empty or "NONE" currency code falls back to the generic "BUY" label.
				if(item.MarketCurrencyCode.Equals(string.Empty) || item.MarketCurrencyCode.Equals("NONE"))
				{
					icontext.text = "BUY";
				}
				else
				{
					icontext.text = item.MarketCurrencyCode;
				}
			}
			else
			{
				icontext.GetComponent<UILabel>().text = "BUY";
			}

			// Without market data from the shop manager, the price slot shows a placeholder text
			// instead of a price.
			if(item != null)
			{
				price.text = item.MarketPriceAndCurrency;
			}
			else
			{
				price.text = "NULL DATA";
			}
		}
		yield break ;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnBtnClick()
	{
		if( UIButton.current.name.Equals( "CloseBtn" ) )
		{
			SetActive( false );
		}
	}

	public void SetItemClick()
	{
		// The button name set in SetZemItem is the product index; it is parsed back here and
		// passed on as a string.
		int index = int.Parse( UIButton.current.gameObject.name );
		
		SingletonMono<Managers>.I.ShopMgr.RequestBuy( index.ToString() );		
	}
}
