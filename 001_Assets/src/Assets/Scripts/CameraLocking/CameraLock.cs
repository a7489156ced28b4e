/*
 * In each LateUpdate this crops the object's camera so its viewport begins where a lock object
 * appears in the comic camera's view. It shrinks the camera rect and rescales the projection so
 * the picture is cut off rather than squashed. The comic camera comes from the override or,
 * failing that, from the ComicCamera instance, which is fetched lazily.
 */
using UnityEngine;

public class CameraLock : MonoBehaviour 
{
	public CameraLockObject TopLeftLock;

	[HideInInspector]
	[System.NonSerialized]
	public Camera ComicCamera;
	
	public bool DisableCameraIfNoLock;

	public Camera OverrideCamera;
	
	void Start()
	{
		if (OverrideCamera != null)
		{
			ComicCamera = OverrideCamera;
		}
	}
	
	void LateUpdate()
	{
		if (TopLeftLock == null && DisableCameraIfNoLock)
		{
			camera.enabled = false;
		}
		
		if (TopLeftLock && !camera.enabled && DisableCameraIfNoLock)
		{
			camera.enabled = true;
		}
		
		UpdateCameraLock();
	}

	void UpdateCameraLock()
	{
		if (ComicCamera == null)
		{
			if (InstancedMonoBehaviour<ComicCamera>.Instance)
			{
				// The instance is stored, but the method returns, so locking takes effect on the
				// next frame.
				ComicCamera = InstancedMonoBehaviour<ComicCamera>.Instance.camera;
			}
			return;
		}

		if (TopLeftLock == null)
		{
			return;
		}

		if (!camera.enabled)
		{
			return;
		}

		// calculate normalized target scale
		float targetAspect = 4f / 3f;
		float windowaspect = (float)Screen.width / (float)Screen.height;
		// This corrects for a 4:3 target. On a 16:9 screen, scaleheight = 1.333 / 1.778 = 0.75,
		// which shifts the viewport x by -0.125.
		float scaleheight = targetAspect / windowaspect;


		// get point is center
		Vector3 c = ComicCamera.WorldToViewportPoint( TopLeftLock.transform.position ) + new Vector3( -(1 - scaleheight)/2, 0, 0 );
		Vector2 cs = c;
		cs.y = 1 - cs.y;
		cs.x = -cs.x;

		Rect r = new Rect(0, 0, 1, 1);

		// calc used rect and move center
		Vector2 offset = Vector2.one;
		// The rect edge follows the lock. For example, a lock at viewport (0.3, 0.8) gives r =
		// (0.3, 0, 0.7, 0.8).
		if (cs.y >= 0)
		{
			r.height = 1 - cs.y;
			offset.y = 1;
		}
		else
		{
			r.y = -cs.y;
			r.height = 1 + cs.y;
			offset.y = -1;
		}

		if (cs.x >= 0)
		{
			r.width = 1 - cs.x;
			offset.x = 1;
		}
		else
		{
			r.x = -cs.x;
			r.width = 1 + cs.x;
			offset.x = -1;
		}
		
		// A zero size would divide by zero in the 1/width and 1/height scale below.
		if (r.width == 0)
		{
			r.width = 0.001f;
		}
		
		if (r.height == 0)
		{
			r.height = 0.001f;
		}
		
		// The projection is reset at full rect first, so each frame builds on the undistorted
		// projection and not on last frame's modified one.
		camera.rect = new Rect(0, 0, 1, 1);
		camera.ResetProjectionMatrix();
		Matrix4x4 proj = camera.projectionMatrix;
		camera.rect = r;

		// Scaling by 1/size, with a matching shift, keeps the scene at full-screen size inside the
		// smaller rect. For example, width 0.7 gives scale 1.43 and an x shift of -0.43.
		var translationMatrix = Matrix4x4.TRS( new Vector3( offset.x * ((-1/r.width)+1), offset.y * ((-1/r.height)+1), 0 ), Quaternion.identity, new Vector3( 1/r.width, 1/r.height, 1 ) );

		camera.projectionMatrix = translationMatrix * proj;
	}
}
