/*
 * Builds and shows a popup listing weekly duel rewards, creating it from a Resources prefab on
 * demand and tracking the live instance in a static field. SetActive(true) goes through Inst,
 * which instantiates the prefab; OnEnable stores the instance, and Start then plays a sound, fills
 * the player's previous-season summary in InitString and fills the reward scroll list in
 * SetScrollView. SetActive(false) or the close button deactivates and destroys the object, and
 * OnDisable clears the static reference.
 */
using UnityEngine;

public class UIPvpRewardPopup : MonoBehaviour 
{ 
	private static UIPvpRewardPopup	s_inst = null;
	private static UIPvpRewardPopup Inst
	{
		get
		{
			if( s_inst == null )
			{
				// Instantiating the active prefab runs OnEnable immediately, which assigns s_inst,
				// so the getter can return it right after; the local obj is only used to name,
				// parent and reset the transform.
				GameObject obj = (GameObject)Object.Instantiate( Resources.Load("UI/UIPvpRewardPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity ); 
				obj.name = "UIPvpRewardPopup";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}
	
	private void OnEnable()
	{
		s_inst = this;
	}
	private void OnDisable()
	{
		s_inst = null;
		// Clearing here means GetActive and GetInst report nothing as soon as the object is
		// disabled, even though Destroy finishes later.
		Resources.UnloadUnusedAssets();
	}
	
	public static bool GetActive()
	{
		if( null == s_inst )
		{
			return false;
		}
		
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive( bool bActive )
	{
		UIPvpRewardPopup kObject = null;
		if( bActive )
		{
			// Called only for its side effect; if an instance already exists it is returned
			// unchanged and nothing new is created or reactivated.
			kObject = UIPvpRewardPopup.Inst;
		}
		else
		{
			kObject = s_inst;
			if( kObject )
			{
				// Deactivating first triggers OnDisable right away, so s_inst is cleared before
				// the deferred Destroy and a following SetActive(true) builds a fresh popup.
				if( kObject.gameObject.activeSelf )
				{
					kObject.gameObject.SetActive( false );
				}
				GameObject.Destroy( kObject.gameObject );
			}
		}
	}
	
	public static UIPvpRewardPopup GetInst()
	{
		return s_inst;
	}
	
	void Start () 
	{
		SingletonMono<Managers>.I.Sound.EffectSoundPlay( CM_SOUND.SFX_Popup );
		InitString();
		SetScrollView();
	}
	
	void Update () 
	{

	}
	
	void InitString()
	{
		Transform widgetTransform;
		widgetTransform = transform.FindChild("Title");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_628");
		widgetTransform = transform.FindChild("MyRankTitle");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_629");
		widgetTransform = transform.FindChild("CloseBtn").FindChild("Label");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_48");
		
		Transform current = transform.FindChild("BeforeSeason");
		
		// IsBeforeDuelJoin picks between the filled BeforeSeason block and the EmptyBefore
		// message; one of the two is left active and the other hidden.
		if(SingletonMono<Managers>.I.UserInfo.IsBeforeDuelJoin)
		{
			widgetTransform = transform.FindChild("EmptyBefore");
			widgetTransform.gameObject.SetActive(false);
			current.gameObject.SetActive(true);
			
			widgetTransform = current.FindChild("Ranking").FindChild("Text");
			widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_382");
			widgetTransform = current.FindChild("Ranking").FindChild("Value");
			widgetTransform.GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.BeforeDuelRanking.ToString();
			widgetTransform = current.FindChild("Point").FindChild("Value");
			widgetTransform.GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.BeforeDuelScore.ToString();
			
			// The reward for the previous grade is found in two steps, grade to weekly reward row
			// and then its RewardIndex to the prize list; both nullable results are read with
			// .Value, so the grade and its RewardIndex must have entries.
			DuelWeeklyRewardData.DuelWeeklyRewardInfo? DWRData = DuelWeeklyRewardData.I.GetDuelWeeklyRewardInfo(SingletonMono<Managers>.I.UserInfo.BeforeDuelGrade);
			RewardData.RewardInfo? rewardInfo = RewardData.I.GetRewardInfo(DWRData.Value.RewardIndex);
			
			widgetTransform = current.FindChild("MyRank").FindChild("Jalsanix").FindChild("Label");
			// PrizeDatas must hold at least two entries: index 0 fills the Jalsanix label and index 1
			// the Fame label.
			widgetTransform.GetComponent<UILabel>().text = rewardInfo.Value.PrizeDatas[0].Value.ToString();
			widgetTransform = current.FindChild("MyRank").FindChild("Fame").FindChild("Label");
			widgetTransform.GetComponent<UILabel>().text = rewardInfo.Value.PrizeDatas[1].Value.ToString();
			widgetTransform = current.FindChild("MyRank").FindChild("Label");
			widgetTransform.GetComponent<UILabel>().text = string.Format("{0} {1}",LangData.Get("Text_1089"),SingletonMono<Managers>.I.UserInfo.BeforeDuelRanking);
		}
		else
		{
			current.gameObject.SetActive(false);
			widgetTransform = transform.FindChild("EmptyBefore");
			widgetTransform.gameObject.SetActive(true);
			widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_630");
		}
	}
	
	void SetScrollView()
	{
		UIPanel scroll_panel = transform.FindChild("ScrollViewPanel").GetComponent<UIPanel>();
		UIScrollView scroll_view = scroll_panel.GetComponent<UIScrollView>();
		UIGrid scroll_grid = scroll_panel.transform.FindChild("Grid").GetComponent<UIGrid>();
		
		int i = 0;
		// One row per fixed rank band in rankData, then one per percentage band; each row is a
		// fresh copy of UIPvpRewardItem parented under the grid.
		for( i = 0; i < DuelWeeklyRewardData.I.rankData.Count; ++i)
		{
			GameObject item = Instantiate(Resources.Load ("UI/UIPvpRewardItem")) as GameObject;
			item.name = i.ToString();
			item.transform.parent = scroll_grid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;						
			
			DuelWeeklyRewardData.DuelWeeklyRewardInfo slotData = DuelWeeklyRewardData.I.rankData[i];
			string str = string.Empty;
			// Range2 above zero marks a span: Range1 4 and Range2 10 give the Text_1089 text, 4, a
			// tilde, the Text_1089 text again and 10; zero or less shows only Range1.
			if(slotData.Range2 > 0)
			{
				str = string.Format("{0} {1} ~ {0} {2}",LangData.Get("Text_1089"),slotData.Range1,slotData.Range2);
			}
			else
			{
				str = string.Format("{0} {1}",LangData.Get("Text_1089"),slotData.Range1);
			}
			item.transform.FindChild("Label").GetComponent<UILabel>().text = str;
			
			RewardData.RewardInfo? rewardInfo = RewardData.I.GetRewardInfo(slotData.RewardIndex);
			
			item.transform.FindChild("Jalsanix").FindChild("Label").GetComponent<UILabel>().text = rewardInfo.Value.PrizeDatas[0].Value.ToString();
			item.transform.FindChild("Fame").FindChild("Label").GetComponent<UILabel>().text = rewardInfo.Value.PrizeDatas[1].Value.ToString();
		}
		
		for( i = 0; i < DuelWeeklyRewardData.I.percentRankData.Count; ++i)
		{
			GameObject item = Instantiate(Resources.Load ("UI/UIPvpRewardItem")) as GameObject;
			// Names continue the count from the first loop, so with 3 rankData rows the percent
			// rows are named 3, 4 and so on, keeping one running sequence of names.
			item.name = (DuelWeeklyRewardData.I.rankData.Count + i).ToString();
			item.transform.parent = scroll_grid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;						
			
			DuelWeeklyRewardData.DuelWeeklyRewardInfo slotData = DuelWeeklyRewardData.I.percentRankData[i];
			// Percent rows show only Range1 with a percent sign, e.g. 10 becomes 10%.
			string str = string.Format("{0}%",slotData.Range1);
			item.transform.FindChild("Label").GetComponent<UILabel>().text = str;
			
			RewardData.RewardInfo? rewardInfo = RewardData.I.GetRewardInfo(slotData.RewardIndex);
			
			item.transform.FindChild("Jalsanix").FindChild("Label").GetComponent<UILabel>().text = rewardInfo.Value.PrizeDatas[0].Value.ToString();
			item.transform.FindChild("Fame").FindChild("Label").GetComponent<UILabel>().text = rewardInfo.Value.PrizeDatas[1].Value.ToString();
		}
		
		// Reposition lays out the newly added children, then ResetPosition moves the scroll view
		// back to its start and the panel is refreshed.
		scroll_grid.Reposition();
		
		scroll_view.ResetPosition();
		scroll_panel.Refresh();		
	}
	
	public void OnBtnClick()
	{
		// Only the button named CloseBtn closes the popup; other buttons routed here do nothing.
		if(UIButton.current.name.Equals("CloseBtn"))
		{
			SetActive(false);
		}
	}
}
