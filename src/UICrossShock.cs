/*
 * Shows a scrollable list of advertised apps taken from CrossShockManager's ad list, in a panel
 * created on demand from a Resources prefab. Start subscribes to the manager's load event and
 * requests the list; the event then starts SetList, which rebuilds one item per ad. Install clicks
 * pass the item's app key to the web service and the manager.
 */
using UnityEngine;
using System.Collections;

public class UICrossShock : MonoBehaviour
{
    #region Static

    private static UICrossShock s_inst = null;
    /// <summary>
    /// Instantiating the active prefab runs OnEnable immediately, which sets s_inst before the
    /// getter returns it.
    /// </summary>
    private static UICrossShock Inst {
        get {
            if (s_inst == null) 
			{
                GameObject bundle = (GameObject)Instantiate(Resources.Load("UI/UICrossShock", typeof(GameObject)) as GameObject, Vector3.zero, Quaternion.identity);

                bundle.name = "UICrossShock";

                CFunc.UIChildAttach(bundle);
                bundle.gameObject.transform.localPosition = new Vector3(0, 0, 0);//부모의 0,0,0에 addchild가 안됨
                bundle.gameObject.transform.localScale = Vector3.one;//addchild하면 0이된다
            }
            return s_inst;
        }
    }
    public static void SetActive(bool bActive)
    {
        UICrossShock inst = null;

        if (bActive)
            inst = UICrossShock.Inst;
        else
        {
            inst = UICrossShock.s_inst;

            if (inst)
            {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);
                Destroy(inst.gameObject);
            }
        }
    }
    #endregion

    public UIPanel pPanel;

    UIScrollView pView;
    UIGrid _listGrid = null;

    void OnEnable()
    {
        s_inst = this;
    }

    void OnDisable()
    {
        // Unsubscribing here keeps the manager from calling LoadComplete on a panel that is gone.
        SingletonMono<Managers>.I.CrossShockMgr.OnLoadComplite -= LoadComplete;
        
        s_inst = null;

        Resources.UnloadUnusedAssets();
    }

    public static UICrossShock GetInst()
    {
        return s_inst;
    }

    public static bool GetActive()
    {
        if (UICrossShock.s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// Destroy is deferred, so old items still exist while the new ones are added.
    /// </summary>
    void AllDelete()
    {
        if (_listGrid)
        {
            foreach (Transform item in _listGrid.transform) {
                Destroy(item.gameObject);
            }
        }
    }

	void Start () {

        EventDelegate onclick = new EventDelegate();
        onclick.Set(this, "LoadComplete");

        // Subscribing before Get_GetList lets LoadComplete receive the event even if the manager
        // raises it during that call.
        SingletonMono<Managers>.I.CrossShockMgr.OnLoadComplite += LoadComplete;

        _listGrid = pPanel.GetComponentInChildren<UIGrid>();
        pView = pPanel.GetComponent<UIScrollView>();

        SingletonMono<Managers>.I.CrossShockMgr.Get_GetList();

        transform.FindChild("Label1").GetComponent<UILabel>().text = "무료 젬";
        transform.FindChild("closeBtn").FindChild("Label").GetComponent<UILabel>().text = "닫기";
	}
	
	void Update () {
	  
	}
	
    public void LoadComplete()
    {
        StartCoroutine(SetList());
    }

	IEnumerator SetList() 
	{
        AllDelete();

        for (int i = 0; i < SingletonMono<Managers>.I.CrossShockMgr.AdList.Count; i++)
        {
            CrossShockManager.AdItem item = SingletonMono<Managers>.I.CrossShockMgr.AdList[i];

            GameObject obj = Instantiate(Resources.Load("UI/UICrossShockItem")) as GameObject;

            // Naming the item by its app key lets OnInstallBtn read the key back from the button's
            // parent.
            obj.name = item.AppKey;
            obj.transform.parent = _listGrid.transform;
            obj.transform.localScale = Vector3.one;

            obj.GetComponent<UIDragScrollView>().scrollView = pView;

            obj.transform.FindChild("Name").GetComponent<UILabel>().text = item.Name;
            obj.transform.FindChild("Name").GetComponent<UILabel>().color = Color.yellow;
            obj.transform.FindChild("Desc").GetComponent<UILabel>().text = item.Introduce;

            obj.transform.FindChild("InstallBtn").FindChild("Label").GetComponent<UILabel>().text = "설치하기\n(20젬 받기)";

            EventDelegate onclick = new EventDelegate();
            onclick.Set(this, "OnInstallBtn");

            obj.transform.FindChild("InstallBtn").GetComponent<UIButton>().onClick.Add(onclick);

            obj.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = item.Texture;
        }

        // Waiting a frame lets the new children register before the grid lays them out and the
        // scroll view resets.
        yield return new WaitForEndOfFrame();

        _listGrid.Reposition();
        pView.ResetPosition();
        pPanel.Refresh();

        yield return new WaitForEndOfFrame();
	}

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("closeBtn"))
        {
            SetActive(false);
        }
    }

    public void OnInstallBtn(){
        // This relies on InstallBtn being a direct child of the item object named in SetList.
        string appkey = UIButton.current.transform.parent.name;

        SingletonMono<Managers>.I.Web.SendClickCrossShock(appkey);
        SingletonMono<Managers>.I.CrossShockMgr.Get_Click(appkey);
    }

    public void OnApplicationPause(bool pause) {
        // Only resuming acts; it asks the manager for a reward check.
        if (pause) {
        } else {
            Debug.Log("================================= OnApplicationPause ====================");

            SingletonMono<Managers>.I.CrossShockMgr.Get_RewardCheck(1);
        }
    }
}
