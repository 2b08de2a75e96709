/*
 * Shows a help popup for one dungeon chapter's rotating rewards. The popup is created from a
 * Resources prefab on demand and tracked in a static instance. SetActive(true) creates it and
 * stores the chapter and the highlighted slot. Start then plays the popup sound and fills the
 * labels and slots. SetActive(false) or the close button destroys it.
 */
using UnityEngine;

public class UIDungeonRotateHelpPopup : MonoBehaviour
{
	private static UIDungeonRotateHelpPopup s_inst;

	public int Index;
	public int ChapterIndex;


	private static UIDungeonRotateHelpPopup Inst
	{
		get
		{
			if (s_inst == null)
			{
				// Instantiating an active prefab runs its OnEnable, which assigns s_inst, and the
				// getter then returns that new instance.
				GameObject prefab = (GameObject)Instantiate(Resources.Load("UI/UIDungeonRotateHelpPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				prefab.name = "UIDungeonRotateHelpPopup";
				CFunc.UIChildAttach(prefab);

				prefab.gameObject.transform.localPosition = Vector3.zero;
				prefab.gameObject.transform.localScale = Vector3.one;
			}

			return s_inst;
		}
	}

	public static UIDungeonRotateHelpPopup GetInst()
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
		if (s_inst == null)
			return false;

		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// Start runs after this returns and before the first frame update, so InitString sees these
	/// fields. On a popup that is already open, the fields change but the slots are not redrawn.
	/// </summary>
	public static void SetActive(bool bActive, int ChapterIndex = 0, int Index = 0)
	{
		UIDungeonRotateHelpPopup inst = null;

		if( bActive == true )
		{
			inst = Inst;
			inst.Index = Index;
			inst.ChapterIndex = ChapterIndex;
		}
		else
		{
			inst = s_inst;
			if( (bool)inst )
			{
				if( inst.gameObject.activeSelf == true )
				{
					inst.gameObject.SetActive(false);
				}
				Destroy(inst.gameObject);
			}
		}
	}

	void Start()
	{
		SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
		InitString();
	}

	void Update()
	{
	}


	void InitString()
	{
		transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_578");
		transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_579");
		transform.FindChild("CloseBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");

		DungeonData.ChapterInfo chapterInfo = DungeonData.I.GetChapter(ChapterIndex).Value;

		// The loop runs once per RotateRewards entry, and each entry needs a child named Slot0,
		// Slot1 and so on. Only slot Index gets the slot_touch background.
		for (int i = 0; i < chapterInfo.RotateRewards.Length; i++)
		{
			Transform parent = transform.FindChild(string.Format("Slot{0}", i));
			Transform texture = parent.FindChild("Texture");
			UISprite sprite = parent.FindChild("Back").GetComponent<UISprite>();

			if (i == Index)
			{
				sprite.spriteName = "slot_touch";
			}
			else
			{
				sprite.spriteName = "slot";
			}

			RewardData.RewardInfo rewardInfo;
			rewardInfo = RewardData.I.GetRewardInfo(chapterInfo.RotateRewards[i]).Value;

			string rewardString = string.Empty;

			// Only the first prize is shown. A Value of 500 gives "500 " before the reward text,
			// and a Value of zero or less shows the text alone.
			if (rewardInfo.PrizeDatas[0].Value > 0)
			{
				rewardString = string.Format("{0} {1}", rewardInfo.PrizeDatas[0].Value, CFunc.GetRewardText(rewardInfo.PrizeDatas[0].Type));
			}
			else
			{
				rewardString = CFunc.GetRewardText(rewardInfo.PrizeDatas[0].Type);
			}

			parent.FindChild("Label").GetComponent<UILabel>().text = rewardString;
			texture.gameObject.SetActive(true);

			string IconName = string.Format("Image/RewardIcon/{0}", (int)rewardInfo.PrizeDatas[0].Type);
			// The icon comes from the reward icon bundle, keyed by the numeric prize type.
			Texture icon_tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)rewardInfo.PrizeDatas[0].Type).ToString());

			texture.GetComponent<UITexture>().mainTexture = icon_tex;
			texture.GetComponent<UITexture>().MakePixelPerfect();
		}
	}

	public void OnBtnClick()
	{
		if(UIButton.current.gameObject.name.Equals("CloseBtn"))
		{
			SetActive(false);
		}
	}
}
