// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenRotation,
// TweenHeight, TweenWidth, TweenColor): not NGUI's code. An enabled tween moves its value from
// 'from' to 'to' over duration seconds after delay, then runs onFinished with current set to it
// and disables itself. Begin with a duration of 0 sets the value at once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>The tween whose onFinished is running.</summary>
	public static UITweener current;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float elapsed;

	protected abstract void OnUpdate(float factor);

	/// <summary>
	/// The forward flag is ignored and the tween always runs from 'from' to 'to', unlike NGUI,
	/// where Play(false) plays the tween backwards.
	/// </summary>
	public void Play(bool forward) { enabled = true; }

	public void ResetToBeginning()
	{
		elapsed = 0f;
		OnUpdate(0f);
	}

	internal override void EngineUpdate()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		float factor = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
		OnUpdate(factor);
		if (factor < 1f) return;
		enabled = false;
		UITweener before = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = before; }
	}

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		tween.duration = duration;
		tween.delay = 0f;
		tween.elapsed = 0f;
		tween.enabled = duration > 0f;
		return tween;
	}

	/// <summary>Sets the final value when Begin was given no time.</summary>
	protected void Finish(float duration) { if (duration <= 0f) OnUpdate(1f); }

	internal override Component CloneFor(GameObject go)
	{
		UITweener c = (UITweener)base.CloneFor(go);
		c.onFinished = new List<EventDelegate>();
		return c;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>The alpha of the object's panel or widgets (a panel is added when it has none).</summary>
	public float value
	{
		get { UIRect rect = gameObject.components.OfType<UIRect>().FirstOrDefault(); return rect == null ? 1f : rect.alpha; }
		set
		{
			List<UIRect> rects = gameObject.components.OfType<UIRect>().ToList();
			if (rects.Count == 0) rects.Add(gameObject.GetComponent<UIPanel>());
			foreach (UIRect r in rects) r.alpha = value;
		}
	}

	protected override void OnUpdate(float factor) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		tween.Finish(duration);
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.Finish(duration);
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = new Vector3(1, 1, 1);
	public Vector3 to = new Vector3(1, 1, 1);

	protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.Finish(duration);
		return tween;
	}
}

public class TweenRotation : UITweener
{
	public Quaternion from = Quaternion.identity;
	public Quaternion to = Quaternion.identity;

	protected override void OnUpdate(float factor)
	{
		float t = Mathf.Clamp01(factor);
		// This stub blends the quaternion components in a straight line and then normalizes them,
		// which is not the interpolation NGUI's TweenRotation uses, so the turn's pace can vary
		// between rotations far apart.
		Quaternion q = new Quaternion(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t, from.w + (to.w - from.w) * t);
		float length = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
		transform.localRotation = length > 0 ? new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length) : to;
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tween = Begin<TweenRotation>(go, duration);
		tween.from = go.transform.localRotation;
		tween.to = rot;
		tween.Finish(duration);
		return tween;
	}
}

public class TweenHeight : UITweener
{
	public int from;
	public int to;

	protected override void OnUpdate(float factor) { GetComponent<UIWidget>().height = (int)System.Math.Round(Mathf.Lerp(from, to, factor)); }

	public static TweenHeight Begin(UIWidget widget, float duration, int height)
	{
		TweenHeight tween = Begin<TweenHeight>(widget.gameObject, duration);
		tween.from = widget.height;
		tween.to = height;
		tween.Finish(duration);
		return tween;
	}
}

public class TweenWidth : UITweener
{
	public int from;
	public int to;

	protected override void OnUpdate(float factor) { GetComponent<UIWidget>().width = (int)System.Math.Round(Mathf.Lerp(from, to, factor)); }

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth tween = Begin<TweenWidth>(widget.gameObject, duration);
		tween.from = widget.width;
		tween.to = width;
		tween.Finish(duration);
		return tween;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor) { GetComponent<UIWidget>().color = Color.Lerp(from, to, factor); }
}
