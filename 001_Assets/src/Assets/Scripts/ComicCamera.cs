/*
 * Runs the main comic camera's shake and overlay helpers. Timed shakes and a continuous jitter
 * move a child ShakeObject's local position around zero. A second camera can be locked so that its
 * image is pinned to a world point on screen. Timed shakes and the jitter both write
 * ShakeObject.localPosition every frame, and Unity resumes yield-return-null coroutines after
 * Update, so during a timed shake the coroutine's offset is the one rendered. LateUpdate
 * recomputes the locked camera's rect and projection every frame until UnlockCamera clears
 * LockedCamera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ComicCamera : InstancedMonoBehaviour<ComicCamera>
{
    public Vector3 TargetPoint;

    /// <summary>
    /// Camera whose rect and projection UpdateCameraLock rewrites every frame; null means no lock
    /// is active.
    /// </summary>
    public Camera LockedCamera;
    public Vector3 LockedPoint;
    public GameObject CombatChallengeLoadingScreen;
    public DamageNumbers DamageNumbers;
    /// <summary>
    /// Jitter amplitude in local units that Update applies every frame while it is above zero; it
    /// is set through CameraShakeContinuous.
    /// </summary>
    private float continousCameraShake;

    public GameObject ShakeObject;

    public ComicRestartChallengeButton RestartButton;

    void Awake()
    {
        TargetPoint = transform.position;
    }

    public void MoveTo(Vector3 targetPoint)
    {
        TargetPoint = targetPoint;
    }

    public void LockCameraToPoint(Camera pcam, Vector3 point)
    {
        LockedCamera = pcam;
        LockedPoint = point;
    }

    public void UnlockCamera()
    {
        LockedCamera = null;
    }

    void LateUpdate()
    {
        UpdateCameraLock();
    }

    void Update()
    {
        // Debug keys: B runs a half-second shake and C stops the continuous jitter.
        if (Input.GetKeyDown(KeyCode.B))
        {
            StartCoroutine(Shake(0.5f, 0.1f));
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            CameraShakeContinuous(0f);
        }
        // Each axis gets its own random offset in [-amplitude, amplitude] while z stays 0, so an
        // amplitude of 0.2 keeps the object within a 0.4-unit square around its parent.
        if (continousCameraShake > 0f)
        {
            float x = Random.value*2 - 1;
            float y = Random.value*2 - 1;
            x *= continousCameraShake;
            y *= continousCameraShake;
            ShakeObject.transform.localPosition = new Vector3(x, y, 0);
        }
    }

    /// <summary>
    /// Jitters ShakeObject around local zero for the given duration, then sets it back to exactly
    /// zero.
    /// </summary>
    private IEnumerator Shake (float duration, float magnitude) {
 
        float elapsed = 0.0f;
 
        Vector3 originalCamPos = Vector3.zero;
 
        while (elapsed < duration) {
 
            elapsed += Time.deltaTime; 
 
            float percentComplete = elapsed / duration;         
            // Full strength for the first 75% of the shake, then a linear fade: at 87.5% complete,
            // 4*0.875-3 = 0.5 gives a damper of 0.5, and from 100% on it is 0.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
 
            // map value to [-1, 1]
            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;
 
            ShakeObject.transform.localPosition = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);
 
            yield return null;
        }

        ShakeObject.transform.localPosition = originalCamPos;
    }

    /// <summary>
    /// The same shake applied to another camera's world position; the position captured at the
    /// start is restored at the end, so any movement of that camera during the shake is
    /// overwritten.
    /// </summary>
    private IEnumerator ShakeOther(Camera cam, float duration, float magnitude)
    {

        float elapsed = 0.0f;

        Vector3 originalCamPos = cam.transform.position;

        while (elapsed < duration)
        {

            elapsed += Time.deltaTime;

            float percentComplete = elapsed/duration;
            float damper = 1.0f - Mathf.Clamp(4.0f*percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float x = Random.value*2.0f - 1.0f;
            float y = Random.value*2.0f - 1.0f;
            x *= magnitude*damper;
            y *= magnitude*damper;

            cam.transform.position=new Vector3(originalCamPos.x + x, originalCamPos.y + y,
                originalCamPos.z);

            yield return null;
        }

        cam.transform.position = originalCamPos;
    }

    private void UpdateCameraLock()
    {
        //Calculate place on screen
        if (LockedCamera == null)
        {
            return;
        }

        // LockedPoint's viewport position through this object's own camera, where (0,0) is
        // bottom-left and (1,1) top-right; the locked camera's view gets its top-left corner
        // pinned here.
        Vector3 viewportpos = this.camera.WorldToViewportPoint(LockedPoint);
        // delta is how far that corner sits to the left of the left edge and below the top edge;
        // its signs pick which side of the screen the cropped rect touches.
        Vector2 delta = new Vector2(-viewportpos.x, 1 - viewportpos.y);
        
        // typed as rect because it's easier to work with x, y, width, height that way,
        // but it's really a viewport rect and all values are [0, 1]
        Rect newCameraRect = new Rect(0, 0, 1, 1);

        Vector2 offsetMultiplier = Vector2.one;

        // Example: a point at (0.25, 0.6) gives delta (-0.25, 0.4), so the rect becomes y 0,
        // height 0.6 and x 0.25, width 0.75, covering everything right of and below the point. A
        // point above the screen, such as y 1.2, takes the else branch: rect y 0.2, height 0.8.
        if (delta.y >= 0)
        {
            newCameraRect.height = 1 - delta.y;
            offsetMultiplier.y = 1;
        }
        else
        {
            newCameraRect.y = -delta.y;
            newCameraRect.height = 1 + delta.y;
            offsetMultiplier.y = -1;
        }

        if (delta.x >= 0)
        {
            newCameraRect.width = 1 - delta.x;
            offsetMultiplier.x = 1;
        }
        else
        {
            newCameraRect.x = -delta.x;
            newCameraRect.width = 1 + delta.x;
            offsetMultiplier.x = -1;
        }

        // can't have 0 width or height
        if (newCameraRect.width == 0)
        {
            newCameraRect.width = 0.001f;
        }
        if (newCameraRect.height == 0)
        {
            newCameraRect.height = 0.001f;
        }

        // set fullscreen so that we have base to work from
        LockedCamera.rect = new Rect(0, 0, 1, 1);
        LockedCamera.ResetProjectionMatrix();
        Matrix4x4 cullingMatrix = LockedCamera.projectionMatrix;
        LockedCamera.rect = newCameraRect;

        // Scales clip space by 1/width and 1/height so that the cropped rect shows the image at
        // full-screen size instead of squeezing it. It also shifts the image so the view's
        // top-left corner stays at the pinned corner. For width 0.75, height 0.6 and multipliers
        // (-1, 1) this gives scale (1.33, 1.67) and translation (0.33, -0.67).
        Matrix4x4 offsetMatrix =
            Matrix4x4.TRS(
                new Vector3(
                    offsetMultiplier.x*(-1/newCameraRect.width + 1),
                    offsetMultiplier.y*(-1/newCameraRect.height + 1),
                    0), 
                Quaternion.identity,
                new Vector3(1/newCameraRect.width, 1/newCameraRect.height, 1)
                );

        // replace matrix
        LockedCamera.projectionMatrix = offsetMatrix*cullingMatrix;
    }

    public void DisplayRestartButton(Action handler)
    {
        RestartButton.gameObject.SetActive(true);
        // Replaces any earlier handler rather than adding to it.
        RestartButton.RestartClicked = handler;
    }

    public void HideRestartButton()
    {
        RestartButton.gameObject.SetActive(false);
    }

    public void EnterChallengeFinish(float yPos, Action actionDone)
    {
        ChallengeFinishedScreen finishedScreen = this.GetComponentInChildren<ChallengeFinishedScreen>();
        // Places the finish screen at twice yPos and moves it 1 unit further along z on every
        // call; actionDone runs right away, not after any animation.
        finishedScreen.transform.localPosition = new Vector3(finishedScreen.transform.localPosition.x, yPos*2,
            finishedScreen.transform.localPosition.z + 1);
        if (actionDone != null)
        {
            actionDone();
        }
    }

    public void DisplayDamageText(string value, Vector3 viewportPos, float scale, Color color,
        GameObject parentObj = null)
    {
    }

    public void CameraShake(float duration = 0.5f, float magnitude = 0.1f)
    {
        // When a combat challenge is active, its camera shakes too, alongside ShakeObject.
        if (UpdatedCombatChallenge.ActiveChallenge != null)
        {
            StartCoroutine(ShakeOther(UpdatedCombatChallenge.ActiveChallenge.Camera, duration, magnitude));
        }

        StartCoroutine(Shake(duration, magnitude));
    }

    public void CameraShakeContinuous(float magnitude)
    {
        // Zeroing here is needed because Update stops writing the offset once the amplitude is 0,
        // which would otherwise leave the last jitter in place.
        if (magnitude == 0)
        {
            ShakeObject.transform.localPosition = Vector3.zero;
        }
        continousCameraShake = magnitude;
    }

    public Vector3 GetScreenPosition(TaltarenDebug taltarenDebug)
    {
        // Returns viewport coordinates, in [0, 1] for points on screen, not pixels.
        return camera.WorldToViewportPoint(taltarenDebug.transform.position);
    }
}
