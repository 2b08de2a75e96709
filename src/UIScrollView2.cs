using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Own list view on a scroll panel: Init makes one copy of the item prefab per index under this
/// object, named "UIScrollView2ItemIndex:" + index (UIPvpRanking and UICardList read the index back
/// from that name), and calls the fill callback for it. Rows stack down by cellHeight.
/// </summary>
public class UIScrollView2 : MonoBehaviour {
    const string itemName = "UIScrollView2ItemIndex:";
    public float cellWidth = 100f;
    public float cellHeight = 100f;

    List<UIListItem> items = new List<UIListItem>();

    public void Init(int count, Action<UIListItem, int> onItem, GameObject prefab)
    {
        RemoveAll();
        for (int i = 0; i < count; i++)
        {
            GameObject go = (GameObject)Instantiate(prefab);
            go.name = itemName + i.ToString();
            go.transform.parent = transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0f, -(i * cellHeight), 0f);
            if (go.GetComponent<cUIScrollListBase>() == null)
                go.AddComponent<cUIScrollListBase>();

            UIListItem item = new UIListItem();
            item.Target = go;
            item.SetIndex(i);
            if (items.Count > 0)
            {
                item.Prev = items[items.Count - 1];
                items[items.Count - 1].Next = item;
            }
            items.Add(item);

            onItem(item, i);
        }
    }

    /// <summary>
    /// Destroys every row (at the end of the frame, as Destroy does).
    /// </summary>
    public void RemoveAll()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Target != null)
                Destroy(items[i].Target);
        }
        items.Clear();
    }

    /// <summary>
    /// RemoveAll, then waits past the end of the frame so the old rows are really gone before the
    /// caller builds new ones.
    /// </summary>
    public IEnumerator RemoveAllBW()
    {
        RemoveAll();
        yield return new WaitForEndOfFrame();
        yield return null;
    }

    /// <summary>
    /// Puts the rows back in index order from the top.
    /// </summary>
    public void ResetPosition()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Target != null)
                items[i].Target.transform.localPosition = new Vector3(0f, -(i * cellHeight), 0f);
        }
    }
}
