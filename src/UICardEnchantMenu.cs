/*
 * Shows the enhancement menu for the card selected in the card manager. Its level up,
 * transcendence, compose, evolution and equipment buttons route to the matching screen through the
 * UI manager. Like the other popups it is a lazily created singleton, registered in OnEnable and
 * cleared in OnDisable. Start labels the buttons and enables each one from the selected card's
 * level, max level, rating and equipment count. It also opens the training tutorial popup while
 * that tutorial is not cleared.
 */
using UnityEngine;

public class UICardEnchantMenu : MonoBehaviour
{
	private static UICardEnchantMenu s_inst = null;

	/// <summary>
	/// Unity creates MonoBehaviour components itself, so setup is done in Start rather than in this
	/// empty constructor.
	/// </summary>
	public UICardEnchantMenu ()
	{
	}
	
	private static UICardEnchantMenu Inst
	{
		get
		{
			// Instantiating the prefab triggers OnEnable, which sets s_inst before the getter
			// returns it.
			if( s_inst == null )
			{
				var resource = Resources.Load("UI/UICardEnchantMenu", typeof(GameObject));
				var obj = (GameObject)Instantiate( resource, Vector3.zero, Quaternion.identity );
				obj.name = "UICardEnchantMenu";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}
	
	public static UICardEnchantMenu GetInst()
	{
		return s_inst;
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
	
	public static void SetActive(bool bActive)
	{
		UICardEnchantMenu inst = null;
		if( bActive == true )
		{
			inst = Inst;
		}
		else
		{
			inst = s_inst;
			if(inst)
			{
				// Deactivating first clears s_inst through OnDisable right away, since Destroy
				// only takes effect later in the frame.
				if(inst.gameObject.activeSelf == true)
					inst.gameObject.SetActive(false);
				Destroy(inst.gameObject);
			}
		}
	}

	void Start()
	{
		InitString ();

		if(Managers.I.Tutorial.GetTutorialClear( (int)EUtil.TutorialIndex.Traning ) == false)
		{
			UITutorialPopup.SetActive(true, EUtil.TutorialIndex.Traning, LangData.Get("Text_87"));
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	void InitString()
	{
		transform.FindChild( "DetailTop" ).FindChild( "topname" ).GetComponent<UILabel>().text = LangData.Get( "Text_88" );
		// 레벨업
		transform.FindChild( "LevelupBtn" ).FindChild("Label").GetComponent<UILabel>().text = LangData.Get( "Text_89" );
		// 초월
		transform.FindChild( "TranscendenceBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get( "Text_90" );
		// 합성
		transform.FindChild( "Combine" ).FindChild("Label").GetComponent<UILabel>().text = LangData.Get( "Text_76" );
		// 진화
		transform.FindChild( "EvolutionBtn" ).FindChild( "Label" ).GetComponent<UILabel>().text = LangData.Get( "Text_92" );
		// 장비
		transform.FindChild( "EquipItemBtn" ).FindChild( "Label" ).GetComponent<UILabel>().text = LangData.Get( "Text_93" );

		// MaxLevel 체크
		if(CFunc.GetUICM().SelectInfo.MobLevel >= CFunc.GetUICM().SelectInfo.MaxLevel)
		{
			// Level up is disabled once the card's level reaches the card's own max level.
			transform.FindChild( "LevelupBtn" ).GetComponent<UIButton>().isEnabled = false;
		}
		else
		{
			transform.FindChild( "LevelupBtn" ).GetComponent<UIButton>().isEnabled = true;
		}

		// 몬스터 합성
		if(CFunc.GetUICM().SelectInfo.Rating <= 3 && CFunc.GetUICM().SelectInfo.MobLevel >= EtcData.MonsterBasicMAXLevel)
		{
			// Compose and evolution share one rule: a rating of 3 or lower and a level of at least
			// the basic max level, so a rating 4 card can do neither.
			transform.FindChild( "Combine" ).GetComponent<UIButton>().isEnabled = true;	
		}
		else
		{
			transform.FindChild( "Combine" ).GetComponent<UIButton>().isEnabled = false;	
		}

		// 몬스터 진화
		if(CFunc.GetUICM().SelectInfo.Rating <= 3 && CFunc.GetUICM().SelectInfo.MobLevel >= EtcData.MonsterBasicMAXLevel)
		{
			transform.FindChild( "EvolutionBtn" ).GetComponent<UIButton>().isEnabled = true;
		}
		else
		{
			transform.FindChild( "EvolutionBtn" ).GetComponent<UIButton>().isEnabled = false;
		}

		// Transcendence is disabled once the card's max level has reached the transcendence cap.
		if(CFunc.GetUICM().SelectInfo.MaxLevel >= EtcData.TranscendenceMAXLevel)
		{
			transform.FindChild( "TranscendenceBtn" ).GetComponent<UIButton>().isEnabled = false;
		}
		else
		{
			transform.FindChild( "TranscendenceBtn" ).GetComponent<UIButton>().isEnabled = true;
		}

		MobData.MobInfo pMonsterInfo = MobData.I.GetMobInfo(CFunc.GetUICM().SelectInfo.MobIndex).Value;
		
		// 아이템 확인 용
		if( pMonsterInfo.EquipItemCount <= 0 )
		{
			// The equipment button is enabled only when the mob info gives a positive equipment
			// item count.
			transform.FindChild( "EquipItemBtn" ).GetComponent<UIButton>().isEnabled = false; 			
		}
		else
		{
			transform.FindChild( "EquipItemBtn" ).GetComponent<UIButton>().isEnabled = true;
		}
	}

	public void OnButtonClick()
	{
		// Buttons are told apart by their GameObject name; a name matching none of these branches
		// does nothing.
		if( UIButton.current.name.Equals( "LevelupBtn" ) )
		{
			CFunc.GetUICM().SetUICommand( UIManager.UICommand.CardLevelup, EUtil.MainUIMode.TopMenu );			
		}

		if( UIButton.current.name.Equals( "Combine" ) )
		{		
			CFunc.GetUICM().SetUICommand( UIManager.UICommand.CardCompose, EUtil.MainUIMode.TopMenu );
		}

		if( UIButton.current.name.Equals( "EvolutionBtn" ) )
		{
			CFunc.GetUICM().SetUICommand( UIManager.UICommand.CardEvolution, EUtil.MainUIMode.TopMenu );
		}

		if( UIButton.current.name.Equals( "TranscendenceBtn" ) )
		{
			CFunc.GetUICM().SetUICommand( UIManager.UICommand.CardTranscendence, EUtil.MainUIMode.TopMenu );
		}

		// 장비 리스트로 가기
		if( UIButton.current.name.Equals( "EquipItemBtn" ) )
		{
			CFunc.GetUICM().SetUICommand( UIManager.UICommand.ItemList, EUtil.MainUIMode.TopMenu );
		}
		
		if( UIButton.current.name.Equals( "HelpBtn" ) )
		{
			UIQuestionPopup.SetActive(true);
		}
	}

	/// <summary>
	/// Open does nothing; all setup of the menu happens in Start.
	/// </summary>
	public void Open()
	{
	}	
}
