/*
 * Defines doubly linked nodes for scroll list entries; SetIndex stores a changed index and points
 * the target's cUIScrollListBase component back at the item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#region UIListItem
public class ListItemBase
{
    public ListItemBase Prev;
    public ListItemBase Next;

    public ListItemBase() { Prev = Next = null; }
};

public class UIListItem : ListItemBase
{
    public int Index;
    public GameObject Target;

    /// <summary>
    /// Starting at -1 makes the first SetIndex with any non-negative index count as a change.
    /// </summary>
    public UIListItem() { Index = -1; Target = null; }
    public void SetIndex(int index)
    {
        if (Index != index)
        {
            Index = index;
            if (Target != null)
            {
                var cmp = Target.GetComponent<cUIScrollListBase>();
                cmp.ListItem = this;
            }
        }
    }
}
#endregion

#region ListBase
public class cUIScrollListBase : MonoBehaviour
{
    public UIListItem ListItem;
}
#endregion
