// Stand-in for the NGUI plug-in: NGUITools, the helpers the callers use.
using UnityEngine;

public static class NGUITools
{
	// One camera draws everything here: the main camera (or none).
	public static Camera FindCameraForLayer(int layer) { return Camera.main; }

	public static void DestroyImmediate(Object obj) { if (obj != null) Object.DestroyImmediate(obj); }
}
