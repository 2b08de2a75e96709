/*
 * Shows a reward popup with a title, a subject, a description and an item count, as a single
 * instance created from a Resources prefab on demand. The private Inst accessor instantiates and
 * attaches the prefab when none exists, then returns s_inst, which depends on the new object's
 * OnEnable having registered it. OnDisable unregisters it and unloads unused assets. Callers fill
 * it through SetActive(true, ...), and it is removed by SetActive(false, ...), by the decide
 * button or by the escape handler.
 */
using UnityEngine;

public class UIGetJalsanixPopup : MonoBehaviour {

	private static UIGetJalsanixPopup s_inst;
	private static UIGetJalsanixPopup Inst{
		get{ 
			if(s_inst == null){
				GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIGetJalsanixPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UIGetJalsanixPopup";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

    public GameObject gDecide;


	public static UIGetJalsanixPopup GetInst(){
		return s_inst;
	} 

	void OnEnable(){
        s_inst = this;
	}

	void OnDisable(){
		s_inst = null;
		Resources.UnloadUnusedAssets();
    }

    public static bool GetActive()
    {
        if (s_inst == null)
        {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive(bool bActive, string szTitle, string szSubject, int MobIndex, int JalsanixCnt, string desc, string szDecide="OK")
    {
        UIGetJalsanixPopup objRef = null;
        if (bActive)
        {
            objRef = UIGetJalsanixPopup.Inst;

            objRef.gDecide.gameObject.transform.Find("Label").GetComponent<UILabel>().text = szDecide;

            objRef.transform.FindChild("Label1").GetComponent<UILabel>().text = szTitle;

            objRef.transform.FindChild("Label2").GetComponent<UILabel>().text = szSubject;

            // Reads as the localized text, then " x ", then the count; for example, a count of 3
            // ends in " x 3".
            objRef.transform.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_1109") + " x " + JalsanixCnt.ToString();

            UILabel temp = objRef.transform.FindChild("Desc").GetComponent<UILabel>();

            temp.text = desc;
        }
        else
        {
            // Closing reads s_inst instead of Inst, so it never creates a popup just to destroy
            // it.
            objRef = s_inst;
            if (objRef)
            {
                if (objRef.gameObject.activeSelf)
                {
                    objRef.gameObject.SetActive(false);
                }
                Destroy(objRef.gameObject);
            }
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void OnSubmit(string sz)
    {
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("decide"))
        {
            Destroy(gameObject);
        }
    }
    public void OnEscapekey()
    {        
        Destroy(gameObject);
    }
}
