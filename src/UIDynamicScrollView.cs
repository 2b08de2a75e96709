/*
 * Shows a long vertical list with a fixed pool of row objects that are rebound to data as they
 * scroll out of view. InitTableView rebuilds the pool and binds consecutive data entries, from a
 * start index, to pool slots. It records each binding in dataTracker and schedules RepositionList
 * to stack the rows. While scrolling, each UIDynamicScrollItem reports when it becomes invisible.
 * ItemIsInvisible then moves invisible rows one pool height and rebinds them to the entry poolSize
 * away. Row contents come from ItemSetting on the UIItemList of ParentPanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIDynamicScrollView : MonoBehaviour {
    const string listItemTag = "listItem";
    public Transform ParentPanel;
    public Transform itemPrefab;
    public UITable table;
    public UIScrollView draggablePanel;
    public float cellHeight;
    private int startIndex;
    private int numberOfSections;
    private bool isUpdatingList;

    /// <summary>
    /// RefreshPool replaces this with the visible row count plus extraBuffer. It is also the
    /// distance, in rows, that a recycled row jumps.
    /// </summary>
    private int poolSize = 6;
    private List<Transform> itemsPool = new List<Transform>();
    /// <summary>
    /// These are extra rows beyond what fits in the clip area. Half of this value is the margin
    /// ItemIsInvisible leaves before recycling a row.
    /// </summary>
    private int extraBuffer = 10;

    // Data tracker hashtable keeps track of which item in the pool is showing which data item
    // The key is the Index of the Data Item, The value is the Index for the pool item that is showing it in the scene.
    private Hashtable dataTracker = new Hashtable();

    private ArrayList originalData = new ArrayList();
    /// <summary>
    /// Rows bind to dataList, which may hold null header entries when sections are inserted.
    /// originalData keeps the list as it was passed in.
    /// </summary>
    private ArrayList dataList = new ArrayList();
    private List<int> sectionsIndices = new List<int>();


    public void NoSections()
    {
        InitTableView(originalData, 0);
    }
    
    public void JumpTo30()
    {
        SetStartIndex(30);
        RefreshTableView();
    }
    
    public void ThreeSections()
    {
        InitTableView(originalData, 0);
    }

    /// <summary>
    /// Destroys every child of the table, reloads dataList from UIItemList.TItems in order, and
    /// rebuilds the view starting at entry iPos.
    /// </summary>
    public void StartItemData(int iPos)
    {
        dataList.Clear();

        foreach (Transform tr in table.transform)
        {
            Destroy(tr.gameObject);
        }
        

        for (int i = 0; i < ParentPanel.GetComponent<UIItemList>().TItems.Count; i++)
        {
            dataList.Add(ParentPanel.GetComponent<UIItemList>().TItems[i]);
        }

        InitTableView(dataList, iPos);
    }


    /// <summary>
    /// Matches on the TempItems.Index field rather than list position and skips null entries. It
    /// returns null when nothing matches.
    /// </summary>
    public UIItemList.TempItems GetTempItem(int i)
    {
        for (int j = 0; j < dataList.Count; j++)
        {
            UIItemList.TempItems T_Item = (UIItemList.TempItems)dataList[j];
            if (T_Item != null)
            {
                if (T_Item.Index == i)
                {
                    return T_Item;
                }
            }
        }

        return null;
    }

    // Use this for initialization
    void Start () {
        
    }
    public void SetStartIndex(int inStartIndex)
    {
        startIndex = GetJumpIndexForItem(inStartIndex);
    }
    
    public void SetOriginalData(ArrayList inDataList)
    {
        // The copy keeps later changes to the caller's list from affecting the view.
        originalData = new ArrayList(inDataList);
    }
    
    public void RefreshTableView()
    {
        InitTableView(originalData, startIndex);
    }
    
    public void InitTableView(ArrayList inDataList, int inStartIndex)
    {
        InitTableViewImp(inDataList, inStartIndex);
    }

    private void InitTableViewImp(ArrayList inDataList, int inStartIndex)
    {
        // RefreshPool must come first because it destroys and recreates every row. dataTracker is
        // cleared before rebinding because Hashtable.Add throws on a key that is already present.
        RefreshPool();
        startIndex = inStartIndex;
        dataTracker.Clear();
        originalData = new ArrayList(inDataList);
        dataList = new ArrayList(inDataList);
        numberOfSections = 0;
        sectionsIndices = new List<int>();

        int i = 0;
        // When sections exist, each section index is shifted by the headers already inserted ahead
        // of it, and a null header entry is inserted there. Section indices at or past the end are
        // dropped.
        if (numberOfSections > 0)
        {
            for (i = 0; i < numberOfSections; i++)
            {
                sectionsIndices[i] = sectionsIndices[i]+i;
                if(sectionsIndices[i] < dataList.Count)
                {
                   dataList.Insert(sectionsIndices[i], null);
                }
                else
                {
                    sectionsIndices.RemoveAt(i);
                    numberOfSections--;
                }
            }
        }

        int j = 0;
        // Binds data entries to pool slots in order until either the data or the pool runs out.
        // For example, startIndex 30, poolSize 16 and 100 entries bind entries 30 to 45 to slots 0
        // to 15. Any slots left unbound stay inactive from RefreshPool.
        for (int k = startIndex; k < dataList.Count; k++)
        {
            Transform item = GetItemFromPool(j);
            if(item != null)
            {
                InitListItemWithIndex(item, k, j);
                j++;
            }
            else
            {
                break;
            }
        }

        Invoke("RepositionList", 0.1f);                     //table의 reposition 조금 느리게 처리
    }


    void RepositionList()
    {
        table.Reposition();
        // Scrolls back to the top, then places pool slot j at y = -(cellHeight/2 + j*cellHeight),
        // overriding the table's layout. With cellHeight 100, slot 0 sits at -50 and slot 2 at
        // -250.
        draggablePanel.SetDragAmount(0f, 0f, false);

        for (int j = 0; j < itemsPool.Count; j++)
        {
            Transform tr = itemsPool[j];
            tr.localPosition = new Vector3(tr.localPosition.x, -(cellHeight / 2f + j * cellHeight), tr.localPosition.z);
        }
    }

    private void InitListItemWithIndex (Transform item, int dataIndex, int poolIndex)
    {
        item.GetComponent<UIDynamicScrollItem>().itemDataIndex = dataIndex;
        item.GetComponent<UIDynamicScrollItem>().ScrollView = this;
        item.GetComponent<UIDynamicScrollItem>().panel = draggablePanel.panel;

        UIItemList.TempItems T_Item = (UIItemList.TempItems)dataList[dataIndex];
        ParentPanel.GetComponent<UIItemList>().ItemSetting((UIItemList.TempItems)dataList[dataIndex], item);
        item.name = dataIndex.ToString();
        // Maps the data index to the pool number, so ItemIsInvisible can find which row shows a
        // given entry.
        dataTracker.Add(itemsPool[poolIndex].GetComponent<UIDynamicScrollItem>().itemDataIndex, itemsPool[poolIndex].GetComponent<UIDynamicScrollItem>().itemNumber);
	}

    private void PrepareListItemWithIndex (Transform item, int newIndex, int oldIndex)
    {
        // Rows stack downward with negative y, so binding a lower index moves the row up by a
        // whole pool height. For example, poolSize 16 and cellHeight 100 move it 1600 units.
        if (newIndex < oldIndex)
        {
            item.localPosition += new Vector3(0, poolSize * cellHeight, 0);
        }
        else
        {
            item.localPosition -= new Vector3(0, poolSize * cellHeight, 0);
        }
        
        item.GetComponent<UIDynamicScrollItem>().itemDataIndex = newIndex;
        item.name = newIndex.ToString();

        UIItemList.TempItems T_Item = GetTempItem(newIndex);
        ParentPanel.GetComponent<UIItemList>().ItemSetting(T_Item, item);
        // Add comes before Remove so the old pool number can still be read. The Add throws if
        // newIndex is already tracked.
        dataTracker.Add(newIndex, (int)dataTracker[oldIndex]);
        dataTracker.Remove(oldIndex);
    }
    


    public IEnumerator ItemIsInvisible(int itemNumber)
    {
        // If another pass is running, this waits a single frame and then continues.
        if(isUpdatingList)
        {
            yield return null;
        }

        isUpdatingList = true;
        
        // When there are no more entries than rows, every entry already has a row, so nothing is
        // recycled.
        if(dataList.Count > poolSize)
        {
            Transform tempTransform = itemsPool[itemNumber];
            int tempIndex = 0;
            if(tempTransform.tag.Equals(listItemTag))
            {
                tempIndex = tempTransform.GetComponent<UIDynamicScrollItem>().itemDataIndex;
            }
            int jump = 0;
            UIDynamicScrollItem scrollItem  = null;

            // A visible next entry means the hidden row lies above the view and scrolling is
            // moving toward higher indices. The walk starts extraBuffer/2 rows above it and moves
            // upward through tracked entries. Each invisible row is rebound to index + poolSize
            // while that entry exists, and the walk stops at the first untracked index. For
            // example, tempIndex 12, extraBuffer 10 and poolSize 16 start the walk at 7 and move
            // row 7 to entry 23.
            if(dataTracker.ContainsKey(tempIndex+1))
            {
                scrollItem = itemsPool[(int)dataTracker[tempIndex+1]].GetComponent<UIDynamicScrollItem>();
                if(scrollItem != null && scrollItem.verifyVisibility())
                {
                    jump = tempIndex - (extraBuffer/2);
                    if(dataTracker.ContainsKey(jump))
                    {
                        for(int i = jump; i >= 0; i--)
                        {
                            if(dataTracker.ContainsKey(i))
                            {
                                scrollItem = itemsPool[(int)dataTracker[i]].GetComponent<UIDynamicScrollItem>();
                                if(scrollItem != null && !scrollItem.verifyVisibility())
                                {
                                    tempTransform = itemsPool[(int)dataTracker[i]];
                                    if(i + poolSize < dataList.Count && i > -1)
                                    {
                                        PrepareListItemWithIndex(tempTransform, i+poolSize,i);
                                    }
                                }
                            }
                            else
                            {
                                break; //We exit the loop if the index is not found in the hashtable
                            }
                        }
                    }
                }
            }
            // This is the mirror case: a visible previous entry means the hidden row is below the
            // view. Rows from tempIndex + extraBuffer/2 onward are then rebound to index -
            // poolSize.
            if(dataTracker.ContainsKey(tempIndex-1))
            {
                scrollItem = itemsPool[(int)dataTracker[tempIndex-1]].GetComponent<UIDynamicScrollItem>();
                if(scrollItem != null && scrollItem.verifyVisibility())
                {
                    jump = tempIndex + (extraBuffer/2);
                    if(dataTracker.ContainsKey(jump))
                    {
                        for(int i = jump; i < dataList.Count; i++)
                        {
                            if(dataTracker.ContainsKey(i))
                            {
                                scrollItem = itemsPool[(int)dataTracker[i]].GetComponent<UIDynamicScrollItem>();
                                if(scrollItem != null && !scrollItem.verifyVisibility())
                                {
                                    tempTransform = itemsPool[(int)dataTracker[i]];
                                    if(i - poolSize > -1 && i < dataList.Count)
                                    {
                                        PrepareListItemWithIndex(tempTransform, i-poolSize,i);
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        isUpdatingList = false;   
    }
    
    /// <summary>
    /// Adds one slot per section header whose index is below the item. For example, sectionsIndices
    /// {0, 10} and item 15 give 17, and GetRealIndexForItem maps 17 back to 15. With no sections,
    /// the index is returned unchanged.
    /// </summary>
    private int GetJumpIndexForItem(int itemDataIndex)
    {
        if(numberOfSections > 0)
        {
            if(itemDataIndex > sectionsIndices[0])
            {
                for(int i = numberOfSections - 1; i >= 0; i--)
                {
                    if(itemDataIndex > sectionsIndices[i])
                    {
                        itemDataIndex = itemDataIndex + i + 1;
                        break;
                    }
                }
            }
        }
        return itemDataIndex;
    }
    
    public int GetRealIndexForItem(int itemDataIndex)
    {
        if(numberOfSections > 0)
        {
            if(itemDataIndex > sectionsIndices[0])
            {
                for(int i = numberOfSections - 1; i >= 0; i--)
                {
                    if(itemDataIndex > sectionsIndices[i])
                    {
                        itemDataIndex = itemDataIndex - (i + 1);
                        break;
                    }
                }
            }
        }
        return itemDataIndex;
    }



    /// <summary>
    /// Returns null once i reaches poolSize, which ends the binding loop in InitTableViewImp.
    /// </summary>
    private Transform GetItemFromPool(int i)
    {
        if(i >= 0 && i < poolSize)
        {
            itemsPool[i].gameObject.SetActive(true);
            return itemsPool[i];
        }
        return null;
    }
    
    private void RefreshPool()
    {
        // The cast truncates, so a 650-unit clip height with cellHeight 100 gives 6 + 10 = 16
        // rows.
        poolSize = (int)(draggablePanel.panel.baseClipRegion.w/cellHeight)+extraBuffer;
        for(int i = 0; i < itemsPool.Count; i++)
        {
            Destroy(itemsPool[i].gameObject);
        }
        
        itemsPool.Clear();
        
        for(int i = 0; i < poolSize; i++)
        {
            Transform item = (Transform)Instantiate(itemPrefab);
            item.gameObject.SetActive(false);
            item.GetComponent<UIDynamicScrollItem>().itemNumber = i;
            item.name = i.ToString();
            item.parent = table.transform;
            itemsPool.Add(item);
        }
    }
}
