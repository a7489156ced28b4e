/*
 * Fades the child renderer of a GameObject in or out over time by changing only the material's
 * alpha. The work runs as a coroutine hosted by a MonoBehaviour, which is the LevelScript instance
 * unless another one is given. An optional callback runs once the fade completes. The file also
 * holds helpers that return a Vector3 with one or both of x and y replaced.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class Extensions
{
	public static void FadeIn(this GameObject gameObject, Action finished = null, float speed = 1f)
	{
		// The coroutine lives on the host, so disabling or destroying the host stops the fade and
		// its callback never runs.
		InstancedMonoBehaviour<LevelScript>.Instance.StartCoroutine(fadeInOverlay(gameObject, finished, speed));
	}

	public static void FadeIn(this GameObject gameObject, MonoBehaviour on, Action finished = null, float speed = 1f)
	{
		on.StartCoroutine(fadeInOverlay(gameObject, finished, speed));
	}

	public static UnityEngine.Vector3 UpdateX(this UnityEngine.Vector3 vector, float x)
	{
		// Vector3 is a struct, so the caller's value is untouched and the changed copy is
		// returned.
		vector.x = x;
		return vector;
	}

	public static UnityEngine.Vector3 UpdateY(this UnityEngine.Vector3 vector, float y)
	{
		vector.y = y;
		return vector;
	}

	public static UnityEngine.Vector3 UpdateXY(this UnityEngine.Vector3 vector, float x, float y)
	{
		vector.x = x;
		vector.y = y;
		return vector;
	}

	private static IEnumerator fadeInOverlay(GameObject Overlay, Action finished, float speed = 1)
	{
		Debug.Log(Overlay);
		Renderer r = Overlay.GetComponentInChildren<Renderer>();
		// When there is no renderer, the fade ends at once and the finished callback is not
		// called.
		if (r == null)
		{
			yield break;
		}
		while (true)
		{
			// Alpha grows by deltaTime × speed each frame; for example, speed 2 at 60 fps adds
			// about 0.033, reaching 1 from 0 in roughly 30 frames.
			r.material.color += new Color(0, 0, 0, 1) * Time.deltaTime * speed;
			if (r.material.color.a >= 1)
			{
				// Overshoot is clamped to exactly 1 before the callback runs.
				r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, 1);
				if (finished != null)
				{
					finished();
				}
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	public static void FadeOut(this GameObject gameObject, Action finished = null, float speed = 1f, MonoBehaviour from = null)
	{
		if (from == null)
		{
			from = InstancedMonoBehaviour<LevelScript>.Instance;
		}
		from.StartCoroutine(fadeOutOverlay(gameObject, finished, speed));
	}

	private static IEnumerator fadeOutOverlay(GameObject Overlay, Action finished, float speed = 1)
	{
		Renderer r = Overlay.GetComponentInChildren<Renderer>();
		if (r == null)
		{
			yield break;
		}
		while (true)
		{
			r.material.color -= new Color(0, 0, 0, 1) * Time.deltaTime * speed;
			// The fade stops at alpha 0.01 or below and snaps to 0, so that rounding can't leave a
			// faint remainder.
			if (r.material.color.a <= 0.01f)
			{
				r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, 0);
				if (finished != null)
				{
					finished();
				}
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
