// Stand-in for NGUI's widgets and controls (UIRect, UIWidget, UILabel, UISprite, UITexture,
// UIPanel, UIButton, UIInput, UIProgressBar, UISlider, UIToggle, UIGrid, UITable): not NGUI's code.
// Nothing is drawn: each holds the state the game sets and reads, and the start prints it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}

public class UIPanel : UIRect
{
	/// <summary>Sets the panel's clipping; nothing is drawn here, so nothing changes.</summary>
	public void SetRect(float x, float y, float width, float height) { }
}

public class UIButton : MonoBehaviour
{
	/// <summary>A disabled button ignores clicks.</summary>
	public bool isEnabled = true;
}

public class UIInput : MonoBehaviour
{
	public string value = string.Empty;
}

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange is running.</summary>
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float barValue;

	/// <summary>Setting the value runs onChange with current set to this bar.</summary>
	public float value
	{
		get { return barValue; }
		set
		{
			barValue = Mathf.Clamp01(value);
			UIProgressBar before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}

	internal override Component CloneFor(GameObject go)
	{
		UIProgressBar c = (UIProgressBar)base.CloneFor(go);
		c.onChange = new List<EventDelegate>();
		return c;
	}
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool state;

	/// <summary>Setting the value runs onChange.</summary>
	public bool value
	{
		get { return state; }
		set { state = value; EventDelegate.Execute(onChange); }
	}

	internal override Component CloneFor(GameObject go)
	{
		UIToggle c = (UIToggle)base.CloneFor(go);
		c.onChange = new List<EventDelegate>();
		return c;
	}
}

public class UIGrid : MonoBehaviour
{
	public List<Transform> GetChildList() { return transform.children.Where(t => !t.gameObject.destroyed).ToList(); }
	/// <summary>Lays the children out; nothing is drawn here, so there is nothing to move.</summary>
	public void Reposition() { }
}

public class UITable : MonoBehaviour
{
	public List<Transform> GetChildList() { return transform.children.Where(t => !t.gameObject.destroyed).ToList(); }
	/// <summary>Lays the children out; nothing is drawn here, so there is nothing to move.</summary>
	public void Reposition() { }
}
