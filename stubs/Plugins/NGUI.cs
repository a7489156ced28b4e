// Stand-in for NGUI (Tasharen): widgets, panel, anchor, buttons, toggle, camera state, drag-drop, atlas and the NGUIMath/NGUIText/NGUITools helpers the game calls.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	[SerializeField] private Color mColor = new Color(1f, 1f, 1f, 1f);
	[SerializeField] private int mDepth;
	[SerializeField] private int mWidth = 100;
	[SerializeField] private int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}

	// NGUI copies the label's font settings into NGUIText here; the stand-in's NGUIText uses fixed metrics.
	public void UpdateNGUIText()
	{
	}
}

public class UIBasicSprite : UIWidget
{
	[SerializeField] private float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Math.Clamp(value, 0f, 1f); }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] private string mSpriteName;
	[SerializeField] private UIAtlas mAtlas;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] private Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}

public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : UIRect
{
	[SerializeField] private float mAlpha = 1f;

	public Vector4 mClipRange;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Math.Clamp(value, 0f, 1f); }
	}
}

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset;

	public void UpdateRelativeIfNeeded(Vector2 relativeOffset)
	{
		if (this.relativeOffset.x != relativeOffset.x || this.relativeOffset.y != relativeOffset.y)
		{
			this.relativeOffset = relativeOffset;
		}
	}
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	// As in NGUI, a button is enabled while its collider is; switching it switches the collider.
	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null)
			{
				c.enabled = value;
			}
			else
			{
				enabled = value;
			}
		}
	}
}

public class UIButton : UIButtonColor
{
	// The inspector's On Click list, run when the enabled button is clicked.
	public System.Collections.Generic.List<EventDelegate> onClick = new System.Collections.Generic.List<EventDelegate>();

	private void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}

// NGUI's inspector call: a method of a target with the parameter values set in the inspector.
public class EventDelegate
{
	public class Parameter
	{
		public object value;
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		parameters = new Parameter[Method.GetParameters().Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			parameters[i] = new Parameter();
		}
	}

	private System.Reflection.MethodInfo Method
	{
		get { return target.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic); }
	}

	public void Execute()
	{
		try
		{
			Method.Invoke(target, Array.ConvertAll(parameters, p => p.value));
		}
		catch (System.Reflection.TargetInvocationException e)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	public static void Execute(System.Collections.Generic.List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			del.Execute();
		}
	}
}

// A click flips the value and makes this toggle UIToggle.current, which the handlers of the same click
// on the object (added after the toggle, as NGUI's inspector wiring runs after it) read.
public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	public bool value;

	private void OnClick()
	{
		if (enabled)
		{
			value = !value;
			current = this;
		}
	}
}

// NGUI's inspector wiring of a button: a click sends functionName to target (default: this object),
// with the clicked object as the argument.
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	private void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
		{
			(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIDragDropItem : MonoBehaviour
{
	private bool mDragging;

	// Called by the host when a drag on this item begins.
	public void StartDragging()
	{
		if (mDragging)
		{
			return;
		}
		mDragging = true;
		OnDragDropStart();
	}

	// Called by the host when the dragged item is let go over surface (null: over nothing).
	public void Drop(GameObject surface)
	{
		if (!mDragging)
		{
			return;
		}
		mDragging = false;
		OnDragDropRelease(surface);
	}

	protected virtual void OnDragDropStart()
	{
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
	public static GameObject selectedObject;
	// -1: left mouse button or the first touch (NGUI: -2 right, -3 middle button).
	public static int currentTouchID = -1;

#pragma warning disable CA2255
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void RegisterWithEngine()
	{
		Engine.IsUIObject = IsUIObject;
		Engine.UIHover = Hover;
	}
#pragma warning restore CA2255

	private static bool IsUIObject(GameObject go)
	{
		if (go == null)
		{
			return false;
		}
		// a widget lives under a panel, or carries an NGUI component itself
		return go.GetComponentInParent<UIPanel>() != null
			|| go.GetComponent<UIWidget>() != null
			|| go.GetComponent<UIButtonColor>() != null
			|| go.GetComponent<UIWidgetContainer>() != null
			|| go.GetComponent<UIDragDropItem>() != null;
	}

	// A touch on a UI object hovers and selects it; a touch on anything else leaves no UI object
	// hovered or selected.
	private static void Hover(GameObject go)
	{
		hoveredObject = go;
		selectedObject = go;
		currentTouchID = -1;
	}
}

public static class NGUIMath
{
	// Bounds of every widget under trans (trans included), in trans's local space; each widget is a
	// width x height rectangle centred on its own position. Rotations are not taken into account.
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
		{
			return new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
		}

		float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
		float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
		foreach (UIWidget w in widgets)
		{
			float hw = w.width * 0.5f;
			float hh = w.height * 0.5f;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = new Vector3((i & 1) == 0 ? -hw : hw, (i & 2) == 0 ? -hh : hh, 0f);
				for (Transform t = w.transform; t != null && t != trans; t = t.parent)
				{
					Vector3 s = t.localScale;
					Vector3 o = t.localPosition;
					p = new Vector3(p.x * s.x + o.x, p.y * s.y + o.y, p.z * s.z + o.z);
				}
				minX = Math.Min(minX, p.x);
				minY = Math.Min(minY, p.y);
				minZ = Math.Min(minZ, p.z);
				maxX = Math.Max(maxX, p.x);
				maxY = Math.Max(maxY, p.y);
				maxZ = Math.Max(maxZ, p.z);
			}
		}
		Vector3 center = new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f);
		Vector3 size = new Vector3(maxX - minX, maxY - minY, maxZ - minZ);
		return new Bounds(center, size);
	}

	// 0xRRGGBBAA
	public static Color HexToColor(uint val)
	{
		float r = ((val >> 24) & 0xFF) / 255f;
		float g = ((val >> 16) & 0xFF) / 255f;
		float b = ((val >> 8) & 0xFF) / 255f;
		float a = (val & 0xFF) / 255f;
		return new Color(r, g, b, a);
	}
}

public static class NGUIText
{
	private const float CharWidth = 10f;
	private const float LineHeight = 20f;

	// Fixed metrics: every character is CharWidth wide, every '\n'-separated line LineHeight high.
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return new Vector2(0f, 0f);
		}
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Math.Max(longest, line.Length);
		}
		return new Vector2(longest * CharWidth, lines.Length * LineHeight);
	}
}

public static class NGUITools
{
	private static AudioSource mSource;

	// Plays clip through one shared AudioSource (created on first use) and returns it.
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		if (clip == null)
		{
			return null;
		}
		if (mSource == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			mSource = go.AddComponent<AudioSource>();
		}
		mSource.clip = clip;
		mSource.volume = volume;
		mSource.Play();
		return mSource;
	}
}
