/*
 * Shows a one-off popup with a piece image, its count, a title, a subject and the piece name,
 * looked up by mob index. SetActive(true) creates the popup if needed and fills all labels. The
 * decide button, the escape key or SetActive(false) then destroys the object, and its OnDisable
 * clears the shared instance.
 */
using UnityEngine;

public class UIPopupPiece : MonoBehaviour {
	
	private static UIPopupPiece s_inst;
	
	public GameObject gDecide;
	
	private static UIPopupPiece Inst
	{
		get
		{
			if (s_inst == null) {
				string name = "UI/UIPopupPiece";
				GameObject o = (GameObject)GameObject.Instantiate(Resources.Load(name, typeof(GameObject)), Vector3.zero, Quaternion.identity);
				o.name = "UIPopupPiece";
				
				CFunc.UIChildAttach(o);
				// It is placed at -200 on z, where the other popups use 0.
				o.gameObject.transform.localPosition = new Vector3(0, 0, -200);
				o.gameObject.transform.localScale = Vector3.one;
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
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}
	
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	public void OnSubmit( string sz )
	{
	}
	
	public void OnBtnClick()
	{
		if( UIButton.current.name.Equals("decide") )
		{
			Destroy( gameObject );
		}
	}

	public static UIPopupPiece GetInst()
	{
		return s_inst;		
	}
	
	public static bool GetActive()
	{
		if (s_inst == null) {
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive( bool bActive, string szTitle, string szSubject, int MobIndex, int PieceCnt, string szDecide = "OK")
	{
		UIPopupPiece ui = null;
		if( bActive )
		{
			ui = Inst;
			// The button caption defaults to "OK" when no text is given.
			ui.gDecide.gameObject.transform.Find("Label").GetComponent<UILabel>().text = szDecide;
			
			ui.transform.FindChild("Label1").GetComponent<UILabel>().text = szTitle;
			ui.transform.FindChild("Label2").GetComponent<UILabel>().text = szSubject;
			ui.transform.FindChild("Label3").GetComponent<UILabel>().text = PieceCnt.ToString();
			
			Texture UImage = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_" + MobIndex);
			ui.transform.FindChild("Piece").GetComponent<UITexture>().mainTexture = UImage;
			
			// Calling Value on the nullable lookup throws when MobIndex has no training production
			// entry.
			TrainingProductionData.TrainingProductionInfo TInfo = TrainingProductionData.I.GetTrainingProductionInfo(MobIndex).Value;
			ui.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(TInfo.szPieceName);
		}
		else
		{
			ui = s_inst;
			if ( ui )
			{
				if( ui.gameObject.activeSelf )
					ui.gameObject.SetActive(false);
				
				Destroy(ui.gameObject);
			}
		}
	}
	
	public void OnEscapekey()
	{
		// Destroying the object fires OnDisable, which clears s_inst, so the next SetActive(true)
		// builds a fresh popup.
		Destroy( gameObject );
	}
	
}
