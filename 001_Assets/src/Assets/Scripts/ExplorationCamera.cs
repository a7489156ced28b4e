/*
 * Drives a secondary camera that looks into an exploration scene and is shown on a surface inside
 * the comic view. Each physics step, FixedUpdate switches the camera on or off and eases the
 * shared material tint between ACTIVE_COLOR and INACTIVE_COLOR, depending on whether the comic's
 * current or target waypoint is listed in RenderActiveAtWaypoints. Update turns a left click on
 * that surface into a second ray through this camera and fires any TriggerBase it hits, gated by
 * InputActiveAtWaypoints and several UI and lock checks. Both waypoint checks cache their answer
 * for a short time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplorationCamera : MonoBehaviour 
{
	public readonly static Color ACTIVE_COLOR = Color.white;

	public readonly static Color INACTIVE_COLOR = new Color(0.5f, 0.5f, 0.5f);
	
	public float PanSpeed;
	
	public float LimitX;
	
	public float LimitY;
	
	public Collider CameraCollider;
	
	public Renderer Renderer;
	
	[System.NonSerialized]
	public Color CurrentColor = Color.white;
	
	public List<ComicWaypoint> RenderActiveAtWaypoints;

	public List<ComicWaypoint> InputActiveAtWaypoints;

	/// <summary>
	/// While true, the camera stays off, and both waypoint checks return false without consulting
	/// any list.
	/// </summary>
	public bool ForceDisabled = true;

	void Start()
	{
		if (Renderer)
		{
			CurrentColor = Color.white;
			// The color is written to sharedMaterial, so every renderer using that material shows
			// the same tint.
			Renderer.sharedMaterial.color = CurrentColor;
		}
	}
	
	void FixedUpdate()
	{
		if (ForceDisabled)
		{
			camera.enabled = false;
			return;
		}

		// Without a comic input handler, the camera is simply turned on after the first second and
		// no tint is applied.
		if (!InstancedMonoBehaviour<ComicInputHandler>.Instance)
		{
			if(Time.timeSinceLevelLoad > 1f)
			{
				camera.enabled = true;
			}
			return;
		}
		
		if (InstancedMonoBehaviour<LevelScript>.Instance.IsAdventureChallengePlaying)
		{
			camera.enabled = false;
			return;
		}
		
		// During the first second after level load the camera is forced on, whatever the waypoint
		// lists say.
		if (Time.timeSinceLevelLoad > 1)
		{
			if (IsRenderActive())
			{
				camera.enabled = true;
				
				// With a fixed step of 0.02 s, the blend factor is 0.1, so each step closes 10% of
				// the remaining gap to the target color.
				CurrentColor = Color.Lerp(CurrentColor, ACTIVE_COLOR, Time.deltaTime * 5);
			}
			else
			{
				camera.enabled = false;

				CurrentColor = Color.Lerp(CurrentColor, INACTIVE_COLOR, Time.deltaTime * 5);
			}
			if (Renderer)
			{
				Renderer.sharedMaterial.color = CurrentColor;
			}
		}
		else
		{
			camera.enabled = true;
		}
	}

	/// <summary>
	/// Time of the last real check, starting at -1 so the first call always evaluates the list.
	/// </summary>
	float lastRenderActiveCheck = -1;
	bool lastRenderActiveCheckValue;
	public bool IsRenderActive()
	{
		if (ForceDisabled)
		{
			return false;
		}

		if(Time.time < lastRenderActiveCheck + .5f)
		{
			return lastRenderActiveCheckValue;
		}

		// The stamp is back-dated by up to 0.2 s, so the cached value lasts between 0.3 and 0.5 s,
		// which spreads re-checks of different cameras over different frames.
		lastRenderActiveCheck = Time.time - Random.value * 0.2f;

		foreach(ComicWaypoint v in RenderActiveAtWaypoints)
		{
			// Empty list slots are ignored rather than matched.
			if(v == null)
			{
				continue;
			}
			
			// A waypoint matches if the comic is either standing at it or moving towards it.
			if(v == InstancedMonoBehaviour<ComicInputHandler>.Instance.CurrentWaypoint || v == InstancedMonoBehaviour<ComicInputHandler>.Instance.ToWaypoint)
			{	
				lastRenderActiveCheckValue = true;
				
				return true;
			}
		}
		
		lastRenderActiveCheckValue = false;
		
		return false;
		
	}

	float lastInputActiveCheck = -1;
	bool lastInputActiveCheckValue;
	public bool IsInputActive()
	{
		if (ForceDisabled)
		{
			return false;
		}
		
		if(Time.time < lastInputActiveCheck + .5f)
		{
			return lastInputActiveCheckValue;
		}
		
		lastInputActiveCheck = Time.time - Random.value * 0.2f;

		foreach(ComicWaypoint v in InputActiveAtWaypoints)
		{
			if(v == InstancedMonoBehaviour<ComicInputHandler>.Instance.CurrentWaypoint || v == InstancedMonoBehaviour<ComicInputHandler>.Instance.ToWaypoint)
			{	
				lastInputActiveCheckValue = true;
				
				return true;
			}
		}

		lastInputActiveCheckValue = false;
		
		return false;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0) && CameraCollider)
		{
			if (!IsInputActive())
			{
				return;
			}

			if (InstancedMonoBehaviour<DialogSystem>.Instance != null && InstancedMonoBehaviour<DialogSystem>.Instance.IsShown)
			{
				return;
			}

			// Clicks that land on an NGUI widget belong to the UI, so they don't reach the scene.
			if (UICamera.selectedObject != null || UICamera.hoveredObject != null)
			{
				return;
			}

			if (!InstancedMonoBehaviour<ComicInputHandler>.Instance)
			{
				return;
			}

			if (InstancedMonoBehaviour<ComicInputHandler>.Instance.IsLocked(ComicInputHandler.LockType.ADVENTURE))
			{
				return;
			}
			
			Ray ray = InstancedMonoBehaviour<ComicCamera>.Instance.camera.ScreenPointToRay(Input.mousePosition);

			RaycastHit hit;
			
			if (CameraCollider.Raycast(ray, out hit, 100))
			{
				// Assumes the collider's object is a unit quad centered at its origin, so local x
				// and y in -0.5..0.5 become viewport 0..1; for example, local (0.25, -0.1) gives
				// viewport (0.75, 0.4).
				Vector3 local = hit.collider.transform.InverseTransformPoint(hit.point) + Vector3.one * 0.5f;
				
				Ray adventureRay = camera.ViewportPointToRay(local);
				
				Debug.DrawRay(adventureRay.origin, adventureRay.direction * 100, Color.yellow, 10);
				
				// The second ray is cast through this camera with the same 100-unit reach, and
				// only a TriggerBase on the collider's own GameObject is fired.
				if (Physics.Raycast(adventureRay, out hit, 100))
				{
					TriggerBase trigger = hit.collider.gameObject.GetComponent<TriggerBase>();
					
					if (trigger)
					{
						trigger.Trigger();
					}
				}
			}
		}
	}
}
