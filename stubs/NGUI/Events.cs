// Stand-in for NGUI's events and helpers (UIEventListener, EventDelegate, NGUITools, NGUIMath):
// not NGUI's code. The start and the tests click through UIEventListener (EngineHost.Click).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	public static UIEventListener Get(GameObject go) { return go.GetComponent<UIEventListener>(); }

	internal override Component CloneFor(GameObject go)
	{
		UIEventListener c = (UIEventListener)base.CloneFor(go);
		c.onClick = null;
		c.onPress = null;
		return c;
	}
}

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback callback;

	public EventDelegate(Callback call) { callback = call; }

	/// <summary>Adds the callback unless the list holds it already.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate existing = list.FirstOrDefault(d => d.callback == callback);
		if (existing != null) return existing;
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToList()) d.callback();
	}
}

public class NGUITools
{
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

	/// <summary>A copy of the prefab, its children and components, under parent, keeping the prefab's name.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return prefab.Clone(parent == null ? null : parent.transform);
	}

	/// <summary>Takes the object out of its parent at once and destroys it at the end of the frame.</summary>
	public static void Destroy(Object obj)
	{
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void PlaySound(AudioClip clip, float volume, float pitch)
	{
		Debug.Log("PlaySound " + (clip == null ? "none" : clip.name));
	}
}

public class NGUIMath
{
}
