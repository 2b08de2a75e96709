// Stand-in for the NGUI plug-in: UIGrid, UITable, UIScrollView, UIDragScrollView, UICenterOnClick
// and SpringPanel. Grids keep their children in sibling order; nothing scrolls by itself.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;
	public bool repositionNow;

	// The callers' lists are columns: the active children, in sibling order, one cellHeight apart.
	public void Reposition()
	{
		repositionNow = false;
		int i = 0;
		foreach (Transform t in UITable.Children(transform, true))
			t.localPosition = new Vector3(0f, -cellHeight * i++, t.localPosition.z);
	}

	protected void Update() { if (repositionNow) Reposition(); }
}

public class UITable : MonoBehaviour
{
	public bool hideInactive = true;
	public bool keepWithinPanel;

	// Rows have no measured size here: the table keeps its children where they are, in order.
	public void Reposition() { }

	internal static List<Transform> Children(Transform parent, bool activeOnly)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (!activeOnly || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public Vector3 currentMomentum = Vector3.zero;

	Vector3 mMoved = Vector3.zero;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// Moves the content; ResetPosition (and a drag amount, which has no extent here) undoes the moves.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		mMoved += relative;
	}

	public void ResetPosition()
	{
		transform.localPosition -= mMoved;
		mMoved = Vector3.zero;
		currentMomentum = Vector3.zero;
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars) { ResetPosition(); }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UICenterOnClick : MonoBehaviour { }

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength;

	// The spring arrives at once.
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		go.transform.localPosition = pos;
		return sp;
	}
}
