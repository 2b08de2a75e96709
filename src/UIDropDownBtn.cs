/*
 * Opens and closes a drop-down list for this button from the UICardDropDown prefab, showing up to
 * seven labels from items. Clicking an entry sends its 1-based index to reciever through
 * SendMessage(callFuncName) and closes the list. A second click on the button, or the button
 * losing selection, also closes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDropDownBtn : MonoBehaviour {
    [HideInInspector]
    public GameObject           reciever;

    [HideInInspector]
    public string            callFuncName;

    private GameObject          mDropDown           = null;

    [HideInInspector]
    public List<string>         items               = new List<string>();

    void Start() {
    }

    void Update() {
    
    }

    void OnClick()
    {
        if (mDropDown == null)
        {
            CreateDropDown();
        }
        else
        {
            Close();
        }
    }

    void OnSelect(bool isSelected)
    {
        if (!isSelected)
        {
            Close();
        }
    }

    public void Close()
    {
        if (mDropDown != null)
        {
            Debug.Log("Close");
            Destroy(mDropDown);
            mDropDown = null;
        }
    }

    void CreateDropDown()
    {
        mDropDown = (GameObject)Instantiate(Resources.Load("UI/UICardDropDown", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        CFunc.UIChildAttach(mDropDown);
        mDropDown.transform.localPosition   = Vector3.zero;
        mDropDown.transform.localScale      = Vector3.one;

        Transform   tItems  = mDropDown.transform.FindChild("Items");
        // Entries past the seventh in items are never shown. Each shown row carries its 1-based
        // position as its listener parameter.
        for (int i = 1; i <= 7; i++) {
            Transform item  = tItems.FindChild(string.Format("SortItem{0}", i));
            if (items.Count >= i) {
                item.gameObject.SetActive(true);
                item.FindChild("Label").GetComponent<UILabel>().text    = items[i - 1];

                UIEventListener listner = UIEventListener.Get(item.gameObject);
                listner.parameter   = i;
                listner.onPress     = OnItemClick;

            } else {
                item.gameObject.SetActive(false);
            }
        }

        // With six or seven entries the item block is moved to a fixed lower position.
        if (items.Count == 6) {
            tItems.transform.localPosition  = new Vector3(0f, -240f, 0f);
        }

        if (items.Count == 7) {
            tItems.transform.localPosition  = new Vector3(0f, -208f, 0f);

        }
    }

    /// <summary>
    /// Acts on press-down, not on release, and closes the list even when no reciever is set.
    /// </summary>
    void OnItemClick(GameObject item, bool isPress) {
        if (isPress) {
            UIEventListener listner = item.GetComponent<UIEventListener>();
            if (reciever != null)
                reciever.SendMessage(callFuncName, (int)listner.parameter);

            Close();
        }
    }

}
