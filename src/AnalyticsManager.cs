/*
 * Static helpers send gameplay milestones to Tapjoy as named events with integer or string data,
 * and each one also writes a matching line to the Unity log. The instance methods drive the Adbrix
 * plugin. Initialize sets up the plugin and opens a session, and OnApplicationPause closes and
 * reopens that session as the app leaves and returns. SendAdBrixAnalytics maps one AdBrixEvents
 * value to at most one Adbrix call, picking the overload from the event and the strings passed in.
 * The static helpers need no instance, while the Adbrix paths run through this component on a
 * scene object.
 */
using UnityEngine;
using IgaworksUnityAOS; // adbrix aos!!!


public class AnalyticsManager : MonoBehaviour {

	// Analytics

    private string abAppKey = "YOUR_ADBRIX_APP_KEY";
    private string abHashKey = "YOUR_ADBRIX_HASH_KEY";


	/// <summary>
	/// When called with no argument, this reports a login type of 0.
	/// </summary>
	public static void AM_LoginEvent(int loginType = 0){
		TapjoyUnity.Tapjoy.TrackEvent("LoginType",loginType);
		Debug.Log("[TAPJOY]: Sent track event with category: GENERAL_DETAILS name: LoginType Val: "+loginType);
	}

	// Track if skip story
	public static void AM_StoryEvent(int skipped = 0){ 
		TapjoyUnity.Tapjoy.TrackEvent("StorySkipped",skipped);
		Debug.Log("[TAPJOY]: Sent track event with category: GENERAL_DETAILS name: StorySkipped Val: "+skipped);
	}

	public static void AM_Tutorial(int tutorialID){ 
		TapjoyUnity.Tapjoy.TrackEvent("TutorialMap",tutorialID);
		Debug.Log("[TAPJOY]: Sent track event with category: GENERAL_DETAILS name: TutorialMap Val: "+tutorialID);
	}

	//fire if tutorial was skipped
	public static void AM_TutorialSkip(int tutorialID, int skipped = 0){  
		// This uses the long TrackEvent form: four strings come first, followed by three
		// name/value pairs, and the unused third pair is sent as an empty name with 0.
		TapjoyUnity.Tapjoy.TrackEvent("GAME","Tutorial", "TutorialID" ,"tutorial",  "TutorialID", tutorialID, "Skipped", skipped, string.Empty, 0);
		Debug.Log("[TAPJOY]: Sent track event with category: Tutorial id: "+tutorialID + " skipped: "+ skipped);
	}
		
	public static void AM_CharacterSelect(int pNation, int pMaster, string pNickname){
		// Here the nickname travels as a plain string argument, while nation and master are the
		// two named integer values, and the unused third pair is null with 0. The log line leaves
		// out the nickname.
		TapjoyUnity.Tapjoy.TrackEvent("GAME", "CharacterSelect", "Nickname", pNickname, "NationSelected", pNation, "MasterSelected", pMaster, null, 0);
		Debug.Log("[TAPJOY]: Sent track event with category: GAME name:  Nation Val: "+pNation + " Master Val: "+pMaster);
	}

	public static void AM_NationPick(int pNation){
		TapjoyUnity.Tapjoy.TrackEvent("NationPicked", pNation);
		Debug.Log("[TAPJOY]: Sent track event with category: GENERAL_DETAILS name: NationPicked Val: "+pNation);
	}

	public static void AM_MasterPick(int pNation){
		TapjoyUnity.Tapjoy.TrackEvent("NationPicked", pNation);
		Debug.Log("[TAPJOY]: Sent track event with category: GENERAL_DETAILS name: NationPicked Val: "+pNation);
	}

	public static void AM_LevelUp(int level){
		TapjoyUnity.Tapjoy.TrackEvent("LevelUp", level);
		Debug.Log("[TAPJOY]: Sent track event with category: GAME name: LevelUp Val: "+level);
	}

	public static void AM_Explore(string pFinished, int p_chap, int p_exploreInd, int p_dungeonInd){
		// All three name/value pairs are filled here (chapter total, explore index and dungeon
		// index). pFinished is sent as a string argument rather than a named value.
		TapjoyUnity.Tapjoy.TrackEvent("GAME", "Exploration", "FinishedGame", pFinished, "ChapterTotal", p_chap, "ExploreID", p_exploreInd, "DungeonID", p_dungeonInd);
		Debug.Log("[TAPJOY]: Sent track event with category: GAME name:  FinishedGame: "+pFinished + " ChapterTotal: "+p_chap +" ExploreID:"+p_exploreInd+" DungeonID:"+p_dungeonInd);
	}

	public static void AM_MapVisited(EUtil.MapAnalyticsVisit mapVisit){
		// The enum is sent as its underlying integer, while the log prints the member name, so
		// whoever reads the events has to map the numbers back through EUtil.MapAnalyticsVisit.
		TapjoyUnity.Tapjoy.TrackEvent("MapVisited", (int)mapVisit);
		Debug.Log("[TAPJOY]: Sent track event with category: GENERAL_DETAILS name: MapVisited Val: "+ mapVisit.ToString());
	}

	public static void AM_QUICKBattle(){
		// The value is always 0, so this event only records that a quick battle happened.
		TapjoyUnity.Tapjoy.TrackEvent("QuickBattle",0);
		Debug.Log("[TAPJOY]: Sent track event with category: Quickbattle");
	}

	public static void AM_RateNow(int rating){
		TapjoyUnity.Tapjoy.TrackEvent("RateGame",rating);
		Debug.Log("[TAPJOY]: Sent track event with category: RateGame: "+rating);
	}
	
	public static void AM_SurrenderGame( int value){
		TapjoyUnity.Tapjoy.TrackEvent("Surrender", value);
		Debug.Log("[TAPJOY]: Sent track event with category: Surrender: "+value);
	}

	public static void AM_PurchaseItem( string  itemName, long itemPrice){
		// Only the first name/value pair is used, and the long price is passed on unchanged, in
		// whatever unit the caller supplies.
		TapjoyUnity.Tapjoy.TrackEvent("GENERAL", "Purchase", "ItemID", itemName, "ItemPrice", itemPrice, null, 0, null, 0);
		Debug.Log("[TAPJOY]: Sent track event with category: GAME name:  ItemID: "+itemName + " Price: " + itemPrice);
	}
		


	/// <summary>
	/// Track purchase in Apple App Store
	/// </summary>
	/// <param name="productId"></param>
	/// <param name="currencyCode"></param>
	/// <param name="productPrice"></param>
	/// <param name="transactionId"></param>
	/// <param name="campaignId"></param>
	public void TrackPurchaseInAppleAppStore(string productId, string currencyCode, double productPrice, string transactionId, string campaignId = null)
	{
	}

	/// <summary>
	/// Track purchase in Google Play Store
	/// </summary>
	/// <param name="productId"></param>
	/// <param name="currencyCode"></param>
	/// <param name="productPrice"></param>
	/// <param name="transactionId"></param>
	/// <param name="campaignId"></param>
	public void TrackPurchaseInGooglePlayStore(string productId, string currencyCode, double productPrice, string transactionId, string campaignId = null)
	{
		
		// campaignId stays null when the caller leaves it out.
		TapjoyUnity.Tapjoy.TrackPurchase(productId, "USD", productPrice, campaignId);
	}


	public void Initialize()
	{
		// The plugin is initialised before startSession, so the first session opens only after
		// setup.
		IgaworksUnityPluginAOS.InitPlugin();
		
		IgaworksUnityPluginAOS.Common.startSession();
	}

	void OnApplicationPause(bool pause)
	{
		// Unity passes true when the app goes to the background, so the session ends there and a
		// new one starts on resume. Each stretch in the foreground therefore gets its own session.
		if(pause) {
			Debug.Log ("go to Background");
			IgaworksUnityPluginAOS.Common.endSession();
		} else {
			Debug.Log ("go to Foreground");
			IgaworksUnityPluginAOS.Common.startSession();
		}
	}

	void SetupListener()
	{
		
	}

	void OnDisable() 
	{
		
	}
	
	public void HandleDidReceiveDeeplink(string deepLink)
	{
		Debug.Log("IgaworksSample : HandleDidReceiveDeeplink " + deepLink);
	}

	/// <summary>
	/// The explicit numbers keep each member's integer value fixed. None makes SendAdBrixAnalytics
	/// stop right after logging.
	/// </summary>
	public enum AdBrixEvents {
		None = 0,
		FirstTimeExperience = 1,
		FirstTimeExperienceWParam = 2,
		Retention = 3,
		RetentionWParam = 4,
		Buy = 5,
		BuyWithParam = 6,
		CrossPromotionShowAD = 7,
		ShowViralCPINotice = 8,
		COMM_DeeplinkOpen = 9,
		COMM_Login = 10,
		COMM_CategoryView = 11

	};
	
	public void AdBrixPurchase(string _productID, double _price, string _currency, string _paymentMethod){
		// The product, price, currency and payment method are passed straight to the Adbrix
		// purchase call with no checks.
		IgaworksUnityPluginAOS.Adbrix.purchase(_productID, _price, _currency, _paymentMethod);
	}

	
	
	//sz and sz2 are optional pass in string.Empty if you don't need or want to 
	public void SendAdBrixAnalytics(AdBrixEvents _event, string sz = "", string sz2 = ""){
		// The log is written before the None check, so every call leaves a trace, including None.
		Debug.Log(_event.ToString() + " SZ1: " + sz + " SZ2: " + sz2);
		if(_event == AdBrixEvents.None)
			return;


		// The plain variants pass only sz, and the WParam or WithParam variants add sz2. For
		// example, Retention with sz "a" and sz2 "b" calls retention("a") and drops "b", while
		// RetentionWParam calls retention("a", "b").
		switch(_event){
		case AdBrixEvents.FirstTimeExperience:
			{
				IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(sz);
				break;
			}
		case AdBrixEvents.FirstTimeExperienceWParam:
			{
				IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(sz, sz2);
				break;
			}

		case AdBrixEvents.Retention:
			{
				IgaworksUnityPluginAOS.Adbrix.retention(sz);
				break;
			}

		case AdBrixEvents.RetentionWParam:
			{
				IgaworksUnityPluginAOS.Adbrix.retention(sz, sz2);
				break;
			}
		case AdBrixEvents.Buy:
			{
				IgaworksUnityPluginAOS.Adbrix.buy(sz);
				break;
			}

		case AdBrixEvents.BuyWithParam:
			{
				IgaworksUnityPluginAOS.Adbrix.buy(sz, sz2);
				break;
			}
		// These two members are accepted but send nothing; they only produce the log line above.
		case AdBrixEvents.CrossPromotionShowAD:
			{
				break;
			}
		
		case AdBrixEvents.ShowViralCPINotice:
			{
				break;
			}
		case AdBrixEvents.COMM_DeeplinkOpen:
			{
				IgaworksUnityPluginAOS.Adbrix.Commerce.deeplinkOpen(sz);
				break;
			}
		case AdBrixEvents.COMM_Login:
			{
				IgaworksUnityPluginAOS.Adbrix.Commerce.login(sz);
				break;
			}
		case AdBrixEvents.COMM_CategoryView:
			{
				// This case ignores sz and sz2 and always sends the same five fixed category
				// names.
				IgaworksUnityPluginAOS.Adbrix.Commerce.categoryView(IgaworksUnityPluginAOS.Adbrix.IgawCommerceProductCategoryModel.create("Cat1", "Cat2", "Cat3", "Cat4", "Cat5"));
				break;
			}
		
		}
	}



}
