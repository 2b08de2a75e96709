/*
 * Shows an evolution chain as 3D models of each stage placed side by side under the shared UI 3D
 * anchor, with a matching row of info panels, and lets the user step between stages with buttons
 * or drags. SetActive creates the prefab through Inst, which relies on OnEnable setting s_inst,
 * and stores the mob index that Start then passes to CreateHero. CreateHero fills the panels,
 * spawns the models and positions both for curIndex. MoveChar tweens them to a neighbouring index
 * within minIndex to 3, and OnDisable destroys the spawned models.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIEvolutionInfo : MonoBehaviour
{
	/// <summary>
	/// Accumulated horizontal drag, in the units NGUI passes to OnDrag, needed to move one stage.
	/// </summary>
	private const int MoveNext = 150;
	private float tempMoveX = 0f;
	/// <summary>
	/// Stage currently centered, set by GetEvolutionInfo's out parameter and kept between minIndex
	/// and 3 by MoveChar.
	/// </summary>
	private int curIndex = 0;
	/// <summary>
	/// Counts stages whose mob info is missing, anywhere in the chain, and serves as the lowest
	/// index the view can move to.
	/// </summary>
	private int minIndex = 0;
	private int SelectMobIndex = -1;
	static UIEvolutionInfo s_inst = null;
	
	private List<GameObject> pHeros = null;
	private Transform InfoScroll = null;
	private Camera worldCamera = null;
    private Camera guiCamera = null;

    public static UIEvolutionInfo GetInst()
    {
        return s_inst;
    }
	
	private static UIEvolutionInfo Inst
	{
		get
		{
			if(s_inst == null)
			{
				GameObject obj = (GameObject)Instantiate(Resources.Load ("UI/UIEvolutionInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UIEvolutionInfo";
                CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = Vector3.zero;
				obj.gameObject.transform.localScale = Vector3.one;
			}
			
			return s_inst;
		}
	}

	void OnEnable()
	{
		s_inst = this;
	}

	void OnDisable()
	{
		if(pHeros != null)
		{
			for(int i = 0; i < pHeros.Count; i++)
			{
				// The models are parented to the shared 3D anchor, not to this popup, so they have
				// to be destroyed explicitly when it closes.
				DestroyImmediate(pHeros[i]);
			}
		}
		
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	public static bool GetActive()
	{
		if(s_inst == null)
		{
			return false;
		}
		
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive(bool bActive, int SelectMobIndex)
	{
		UIEvolutionInfo m_pInst = null;
		if(bActive)
		{
			m_pInst = UIEvolutionInfo.Inst;
			m_pInst.SelectMobIndex = SelectMobIndex;
		}
		else
		{
			m_pInst = s_inst;
			if(m_pInst)
			{
				if(m_pInst.gameObject.activeSelf)
				{
					m_pInst.gameObject.SetActive(false);
				}
				
				Destroy(m_pInst.gameObject);
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
		pHeros = new List<GameObject>();
		
		Transform ui3dPoint = CFunc.GetUI3DPoint();
		worldCamera = NGUITools.FindCameraForLayer(ui3dPoint.gameObject.layer);
		guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		
		InitString();
		CreateHero();
	}

	void Update()
	{
    }
	
	void LateUpdate()
	{
		
	}

	void InitString()
	{
		Transform DetailTop = transform.FindChild("DetailTop");
		DetailTop.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_421");
		DetailTop.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_687");
		
		InfoScroll = transform.FindChild("EvolutionScroll");
	}
	
	void CreateHero()
	{
		TrainingEvolutionData.EvolutionInfo? info = TrainingEvolutionData.I.GetEvolutionInfo(SelectMobIndex, out curIndex);
		if(info == null)
		{
			return;
		}
		
		Transform ui3dPoint = CFunc.GetUI3DPoint();
		// y starts at 2 and rises for every stage, skipped ones included, so stage i reads config
		// row i + 2.
		int y = 2;
		for(int i=0; i<info.Value.MobIndexs.Length; ++i)
		{
			Transform InfoObj = InfoScroll.FindChild(string.Format("Info{0}", i));
			
			MobData.MobInfo? mobInfo = MobData.I.GetMobInfo(info.Value.MobIndexs[i]);
			if(mobInfo == null)
			{
				InfoObj.gameObject.SetActive(false);
				++minIndex;
			}
			else
			{
				GameObject obj = SingletonMono<Managers>.I.Mob.CreateHUDHero(mobInfo.Value.Index);
				ui3dPoint.transform.localPosition = new Vector3(0f, -5.14f, -4.0f);
				obj.transform.parent = ui3dPoint;
				// Models are spaced 4 units apart, e.g. stage 2 sits at x = 8.
				obj.transform.localPosition = new Vector3(i * 4, 0f, 0f);
				
				CapsuleCollider heroCollider = obj.GetComponent<CapsuleCollider>();
				heroCollider.radius = 0f;
				heroCollider.height = 0f;
				obj.transform.localScale = new Vector3(1f, 1f, 1f);
				
				pHeros.Add(obj);
				
				string name = LangData.Get(mobInfo.Value.Name);
				InfoObj.FindChild("Name").GetComponent<UILabel>().text = name;
				
				string textureName = CFunc.GetRatingTexture(mobInfo.Value.Rating);
				InfoObj.FindChild("star").GetComponent<UISprite>().spriteName = textureName;
				InfoObj.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();
				
				// Only the first three panels show the material count and icon from the config;
				// later panels hide those parts.
				if(i<3)
				{
					Nullable<TrainingEvolutionData.EvolutionConfigInfo> configInfo = TrainingEvolutionData.I.GetEvolutionConfigInfo(y, mobInfo.Value.eProperty);
					
					InfoObj.FindChild("Label").GetComponent<UILabel>().text = configInfo.Value.Material1_Quantity.ToString();
					Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.AB_UI_Image_002, configInfo.Value.Material1_Type.ToString());
					
					InfoObj.FindChild("Texture").GetComponent<UITexture>().mainTexture = texture;
				}
				else
				{
					InfoObj.FindChild("Sprite").gameObject.SetActive(false);
					InfoObj.FindChild("Label").gameObject.SetActive(false);
					InfoObj.FindChild("Texture").gameObject.SetActive(false);
				}
			}
			
			y++;
		}
		
		// Panels shift 0.75 units and the models 8 units per stage, e.g. curIndex 2 puts the
		// panels at x = -1.5 and the anchor at x = -16.
		Vector3 pos = InfoScroll.position;
		pos.x = curIndex * -0.75f;
		InfoScroll.position = pos;
		
		pos = ui3dPoint.transform.localPosition;
		pos.x = curIndex * -8f;
		ui3dPoint.position = pos;
		
		transform.FindChild("RightSlotBtn").gameObject.SetActive(true);
		transform.FindChild("LeftSlotBtn").gameObject.SetActive(true);
		
		// The right button hides on the last stage, 3, and the left button on minIndex.
		if (curIndex == 3)
		{
			transform.FindChild("RightSlotBtn").gameObject.SetActive(false);
		}
		else if (curIndex == minIndex)
		{
			transform.FindChild("LeftSlotBtn").gameObject.SetActive(false);
		}
	}
	
	public void OnBtnClick()
	{
		if(UIButton.current.name.Equals ("RightSlotBtn"))
		{
			MoveChar(true);
		}
		else if(UIButton.current.name.Equals("LeftSlotBtn"))
		{
			MoveChar(false);
		}
	}
	
	private void MoveChar(bool isLeft)
	{
		// isLeft means the content slides left toward a higher index; the right button passes
		// true.
		if(isLeft && curIndex == 3)
		{
			return;
		}
		
		if(!isLeft && curIndex == minIndex)
		{
			return;
		}
		
		curIndex = isLeft ? ++curIndex : --curIndex;
		
		Vector3 pos = InfoScroll.position;
		pos.x = curIndex * -0.75f;
		StansAssets.Animation.iTween.MoveTo(InfoScroll.gameObject, StansAssets.Animation.iTween.Hash("position", pos, "time", 0.5f));
		
		Transform ui3dPoint = CFunc.GetUI3DPoint();
		pos = ui3dPoint.transform.localPosition;
		pos.x = curIndex * -8f;
		StansAssets.Animation.iTween.MoveTo(ui3dPoint.gameObject, StansAssets.Animation.iTween.Hash("position", pos, "time", 0.5f));
		
		transform.FindChild("RightSlotBtn").gameObject.SetActive(true);
		transform.FindChild("LeftSlotBtn").gameObject.SetActive(true);
		
		if (curIndex == 3)
		{
			transform.FindChild("RightSlotBtn").gameObject.SetActive(false);
		}
		else if (curIndex == minIndex)
		{
			transform.FindChild("LeftSlotBtn").gameObject.SetActive(false);
		}
	}
	
	public void OnDrag(Vector2 delta)
	{
		// Drag direction comes from the latest delta, so a leftward total such as -80 then -80
		// reaches 160, passes 150 and steps one stage forward, then the total resets.
		tempMoveX += delta.x;
		bool isLeft = false;
		if(delta.x < 0)
		{
			isLeft = true;
		}
		
		if(Mathf.Abs(tempMoveX) > MoveNext)
		{
			MoveChar(isLeft);
			tempMoveX = 0;
		}
	}
	
	public void OnDragEnd()
	{
		// Releasing clears the partial drag so it does not carry over to the next drag.
		tempMoveX = 0f;
	}
}
