// Stand-in for the iTween tweening library as shipped in namespace StansAssets.Animation: a tween jumps to its
// end value at once (position, scale, material alpha) and then sends its "oncomplete" message by name to
// "oncompletetarget" (or the tweened object). Nothing is left running, so Stop has nothing to stop.
using System.Collections;
using UnityEngine;

namespace StansAssets.Animation
{
	public class iTween
	{
		public static Hashtable Hash(params object[] args)
		{
			var hash = new Hashtable();
			for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
			return hash;
		}

		public static void MoveTo(GameObject target, Hashtable args)
		{
			if (args.ContainsKey("position")) target.transform.position = (Vector3)args["position"];
			Complete(target, args);
		}

		public static void ScaleTo(GameObject target, Hashtable args)
		{
			if (args.ContainsKey("scale")) target.transform.localScale = (Vector3)args["scale"];
			Complete(target, args);
		}

		public static void FadeTo(GameObject target, Hashtable args)
		{
			if (args.ContainsKey("alpha"))
			{
				float alpha = (float)args["alpha"];
				foreach (Renderer r in target.GetComponentsInChildren<Renderer>())
				{
					if (r.material == null) continue;
					Color c = r.material.color;
					c.a = alpha;
					r.material.color = c;
				}
			}
			Complete(target, args);
		}

		public static void Stop()
		{
		}

		public static void Stop(GameObject target)
		{
		}

		static void Complete(GameObject target, Hashtable args)
		{
			string method = args["oncomplete"] as string;
			if (string.IsNullOrEmpty(method)) return;
			GameObject receiver = args["oncompletetarget"] as GameObject;
			if (receiver == null) receiver = target;
			receiver.SendMessage(method);
		}
	}
}
