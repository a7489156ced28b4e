// Stand-in for iTween (Bob Berkebile): MoveTo/MoveBy/ValueTo/PunchPosition/PunchScale/Stop, each an iTween component on the target run over "time" seconds in its Update.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only two of iTween's many ease types exist in this stub.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeOutExpo
	}

	private enum Kind
	{
		MoveTo,
		MoveBy,
		ValueTo,
		PunchPosition,
		PunchScale
	}

	private Kind mKind;
	private Hashtable mArgs;
	private float mTime = 1f;
	private float mDelay;
	private float mElapsed;
	private EaseType mEase = EaseType.easeOutExpo;
	private bool mLocal;
	private bool mStarted;
	private bool mDone;
	private Vector3 mFrom;
	private Vector3 mTo;
	private float mFromValue;
	private float mToValue;
	private bool mVectorValue;

	// Key/value pairs into a Hashtable: Hash("time", 1f, "islocal", true, ...).
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// To "position" (a Vector3) or to the given "x"/"y"/"z"; "islocal" moves localPosition.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.MoveTo, args);
	}

	// By "amount" (a Vector3) and/or the given "x"/"y"/"z".
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, Kind.MoveBy, args);
	}

	// From "from" to "to" (numbers or Vector3s), sending "onupdate" with the current value each frame.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.ValueTo, args);
	}

	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.PunchPosition, Hash("amount", amount, "time", time));
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.PunchScale, Hash("amount", amount, "time", time));
	}

	// Ends every tween on target where it stands.
	public static void Stop(GameObject target)
	{
		if (target == null)
		{
			return;
		}
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.End();
		}
	}

	private static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null)
		{
			return;
		}
		// A new tween of a kind replaces the running one of that kind on the object.
		if (kind != Kind.ValueTo)
		{
			foreach (iTween running in target.GetComponents<iTween>())
			{
				if (running.mKind == kind && !running.mDone)
				{
					running.End();
				}
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.mKind = kind;
		tween.mArgs = args ?? new Hashtable();
		// Only time, delay, islocal and easetype shape the tween here; iTween keys such as speed
		// and looptype are ignored, so a looping tween runs once.
		tween.mTime = Number(tween.mArgs, "time", 1f);
		tween.mDelay = Number(tween.mArgs, "delay", 0f);
		tween.mLocal = tween.mArgs["islocal"] is bool local && local;
		object ease = tween.mArgs["easetype"];
		if (ease is EaseType easeType)
		{
			tween.mEase = easeType;
		}
		else if (kind == Kind.PunchPosition || kind == Kind.PunchScale)
		{
			tween.mEase = EaseType.linear;
		}
	}

	private void End()
	{
		mDone = true;
		enabled = false;
		Destroy(this);
	}

	private void Update()
	{
		if (mDone)
		{
			return;
		}
		if (mDelay > 0f)
		{
			mDelay -= Time.deltaTime;
			return;
		}
		if (!mStarted)
		{
			Begin();
			mStarted = true;
		}
		mElapsed += Time.deltaTime;
		float t = mTime > 0f ? Math.Clamp(mElapsed / mTime, 0f, 1f) : 1f;
		Apply(t);
		if (t >= 1f && !mDone)
		{
			End();
			string oncomplete = mArgs["oncomplete"] as string;
			if (!string.IsNullOrEmpty(oncomplete))
			{
				GameObject receiver = mArgs["oncompletetarget"] as GameObject;
				if (receiver == null)
				{
					receiver = gameObject;
				}
				// Sent without an argument: oncompleteparams is ignored, unlike iTween, which
				// passes it with the message.
				receiver.SendMessage(oncomplete, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// Start values are taken when the tween starts running (after its delay), as iTween does.
	private void Begin()
	{
		switch (mKind)
		{
			case Kind.MoveTo:
				mFrom = mLocal ? transform.localPosition : transform.position;
				mTo = mArgs["position"] is Vector3 position ? position : mFrom;
				mTo = new Vector3(Number(mArgs, "x", mTo.x), Number(mArgs, "y", mTo.y), Number(mArgs, "z", mTo.z));
				break;
			case Kind.MoveBy:
				mFrom = mLocal ? transform.localPosition : transform.position;
				Vector3 by = mArgs["amount"] is Vector3 amount ? amount : new Vector3(0f, 0f, 0f);
				mTo = new Vector3(
					mFrom.x + by.x + Number(mArgs, "x", 0f),
					mFrom.y + by.y + Number(mArgs, "y", 0f),
					mFrom.z + by.z + Number(mArgs, "z", 0f));
				break;
			case Kind.ValueTo:
				object from = mArgs["from"];
				object to = mArgs["to"];
				mVectorValue = from is Vector3 || to is Vector3;
				if (mVectorValue)
				{
					mFrom = from is Vector3 fromVector ? fromVector : new Vector3(0f, 0f, 0f);
					mTo = to is Vector3 toVector ? toVector : new Vector3(0f, 0f, 0f);
				}
				else
				{
					mFromValue = Number(mArgs, "from", 0f);
					mToValue = Number(mArgs, "to", 0f);
				}
				break;
			case Kind.PunchPosition:
				mFrom = transform.localPosition;
				mTo = mArgs["amount"] is Vector3 punch ? punch : new Vector3(0f, 0f, 0f);
				break;
			case Kind.PunchScale:
				mFrom = transform.localScale;
				mTo = mArgs["amount"] is Vector3 grow ? grow : new Vector3(0f, 0f, 0f);
				break;
		}
	}

	private void Apply(float t)
	{
		float e = Ease(mEase, t);
		switch (mKind)
		{
			case Kind.MoveTo:
			case Kind.MoveBy:
				if (mLocal)
				{
					transform.localPosition = Lerp(mFrom, mTo, e);
				}
				else
				{
					transform.position = Lerp(mFrom, mTo, e);
				}
				break;
			case Kind.ValueTo:
				string onupdate = mArgs["onupdate"] as string;
				if (!string.IsNullOrEmpty(onupdate))
				{
					object current = mVectorValue ? Lerp(mFrom, mTo, e) : (object)(mFromValue + (mToValue - mFromValue) * e);
					// Always sent to this object; onupdatetarget is ignored, unlike iTween, which
					// sends the update there when it is given.
					gameObject.SendMessage(onupdate, current, SendMessageOptions.DontRequireReceiver);
				}
				break;
			case Kind.PunchPosition:
				transform.localPosition = Offset(mFrom, mTo, Punch(t));
				break;
			case Kind.PunchScale:
				transform.localScale = Offset(mFrom, mTo, Punch(t));
				break;
		}
	}

	// Out to the full amount at half time and back to the start.
	private static float Punch(float t)
	{
		// One sine hump out and back, where iTween's punch shakes back and forth with a decaying
		// swing.
		return t >= 1f ? 0f : MathF.Sin(t * MathF.PI);
	}

	private static float Ease(EaseType ease, float t)
	{
		if (ease == EaseType.easeOutExpo)
		{
			return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
		}
		return t;
	}

	private static float Number(Hashtable args, string key, float fallback)
	{
		object value = args[key];
		if (value == null || value is Vector3 || value is bool)
		{
			return fallback;
		}
		return Convert.ToSingle(value);
	}

	private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	private static Vector3 Offset(Vector3 start, Vector3 amount, float k)
	{
		return new Vector3(start.x + amount.x * k, start.y + amount.y * k, start.z + amount.z * k);
	}
}
