/*
 * Drives the on-screen challenge HUD: player and enemy health bars, the spirit bar, the
 * player-turn banner, and conversion of world positions to screen anchor offsets. Initialize picks
 * one of two layouts. If the viewport camera's parent has a CameraLock, anchors follow its
 * TopLeftLock. Otherwise the challenge counts as adventure mode, and anchors follow the "Adventure
 * GUILock" object. Either way the player health bars are bound in order to the entities that have
 * no CombatChallengeAI. EnabledFeatures flags choose which anchors are set. End unbinds everything
 * and hides the action wheel. The file also holds small helper types, including TapCircleCreator,
 * which spawns tap circles at an anchor offset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChallengeGUI : InstancedMonoBehaviour<ChallengeGUI>
{
    public Camera ChallengeCamera;
    public Camera ViewportCamera;
	/// <summary>
	/// Bit flags so features can be combined; ALL sets every bit, so any feature test on it passes.
	/// </summary>
	[System.Flags]
	public enum CombatChallengeGUIEnabledFeatures
	{
		PLAYER_HEALTH = 1,
		ENEMY_HEALTH = 1<<1,
		SPIRIT =  1<<2,
		ATTACK = 1<<3,
		DEFEND = 1<<4,
		SKILLS = 1<<5,
		ITEMS = 1<<6,
		ALL = int.MaxValue,
	}
    public AnchorLock SpiritBarAnchor;
    public ChallengeGUISpiritBar SpiritBar;
    public QTEHandler QTEHandler;
    public QTETapCircle TestCircle;
	public UIPanel PlayerTurnPanel;

    public AnchorLock FriendlyHealthbarAnchor;
	public List<ChallengeGUIHealthBar> PlayerHealthBars;
	public AnchorLock EnemyHealthbarAnchor;
	public ChallengeGUIHealthBar EnemyHealthbar;
	
	[NonSerialized]
	public CombatChallengeGUIEnabledFeatures EnabledFeatures;
	public bool IsAdventureModeChallenge;
	
	/// <summary>
	/// The challenge must be an UpdatedCombatChallenge, because of the cast below. There must also
	/// be at least as many PlayerHealthBars as it has entities without AI, or the indexing below
	/// goes out of range.
	/// </summary>
	public void Initialize(Challenge challenge, CombatChallengeGUIEnabledFeatures enabledFeatures = CombatChallengeGUIEnabledFeatures.ALL)
	{
		IsAdventureModeChallenge = false;
		EnabledFeatures = enabledFeatures;
		ChallengeCamera = challenge.Camera;
		ViewportCamera = challenge.ViewportCamera;

		// Whether this component exists is what separates the comic-panel layout from adventure
		// mode; GetCenterAnchorPosition branches on the flag set here.
		CameraLock cameraLock = ViewportCamera.transform.parent.GetComponent<CameraLock>();
		
		if (cameraLock)
		{
			SpiritBar.SetSpirit(InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit, true);
			
			if (LAHelpers.Contains(enabledFeatures, CombatChallengeGUIEnabledFeatures.PLAYER_HEALTH))
			{
				FriendlyHealthbarAnchor.Target = cameraLock.TopLeftLock.HealthLock.transform;

				foreach (var bar in PlayerHealthBars)
				{
					bar.TargetEntity = null;
				}
				int h = 0;
                // Bars are first all unbound, so surplus bars fade out. Then entities without AI,
                // taken in GetEntities order, fill bars from index 0 upward.
                foreach (UpdatedCombatChallengeEntity e in ((UpdatedCombatChallenge)challenge).GetEntities(true, true))
                {
                    if (e.CombatChallengeAI != null)
                    {
                        continue;
                    }
                    PlayerHealthBars[h].Initialize(e);
					h++;
				}
			}

			if (LAHelpers.Contains(enabledFeatures, CombatChallengeGUIEnabledFeatures.ENEMY_HEALTH))
				EnemyHealthbarAnchor.Target = cameraLock.TopLeftLock.EnemyHealthLock.transform;
			
			if (LAHelpers.Contains(enabledFeatures, CombatChallengeGUIEnabledFeatures.SPIRIT))
				SpiritBarAnchor.Target = cameraLock.TopLeftLock.EnemyHealthLock.transform;
		}
		else
		{
			// Also read by the static anchor methods through the shared instance.
			IsAdventureModeChallenge = true;
			GameObject adventureLock = GameObject.Find("Adventure GUILock");
			CameraLockObject adventureCameraLock = adventureLock.GetComponent<CameraLockObject>();
			SpiritBar.SetSpirit(InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit, true);
			
			if (LAHelpers.Contains(enabledFeatures, CombatChallengeGUIEnabledFeatures.PLAYER_HEALTH))
			{
				FriendlyHealthbarAnchor.Target = adventureCameraLock.HealthLock.transform;

				foreach (var bar in PlayerHealthBars)
				{
					bar.TargetEntity = null;
				}

				int h = 0;
				foreach (UpdatedCombatChallengeEntity e in ((UpdatedCombatChallenge)challenge).GetEntities(true, true))
				{
					if (e.CombatChallengeAI != null)
					{
						continue;
					}
					PlayerHealthBars[h].Initialize(e);
					h++;
				}
			}
			
			if (LAHelpers.Contains(enabledFeatures, CombatChallengeGUIEnabledFeatures.ENEMY_HEALTH))
				EnemyHealthbarAnchor.Target = adventureCameraLock.EnemyHealthLock.transform;
			
			if (LAHelpers.Contains(enabledFeatures, CombatChallengeGUIEnabledFeatures.SPIRIT))
				SpiritBarAnchor.Target = adventureCameraLock.EnemyHealthLock.transform;
			
			Debug.Log("CHALLENGE GUI");
		}
	}
		
	public void UpdateEnemyHealthBar(UpdatedCombatChallengeEntity e)
	{
		EnemyHealthbar.TargetEntity = e;
	}
	
	public void DisplayPlayerTurnPanel()
	{
		// In NGUI clip ranges, z is the width and w is the height; the panel starts as a narrow
		// sliver that widens.
		PlayerTurnPanel.mClipRange.z = 1;
		PlayerTurnPanel.mClipRange.w = 200;
		PlayerTurnPanel.alpha = 1;
        // iTween calls "OnUpdate" and "OnUpdateHeight" on this object by name, so renaming those
        // methods would silently stop the animation.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.3f, "to", 350,
            "onupdate", "OnUpdate",
			"time", .25f));

		// After 0.75s the banner fades out over 0.25s while its clip height shrinks from 300 to
		// about 0.
		LAHelpers.ExecuteIn(.75f, delegate
		                          {
			TweenAlpha.Begin(PlayerTurnPanel.gameObject,0.25f,0);

            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 300, "to", .31f,
                "onupdate", "OnUpdateHeight",
			    "time", .25f));
		});
	}

    void OnUpdate(float value)
    {        
        PlayerTurnPanel.mClipRange.z = value;
    }


    void OnUpdateHeight(float value)
    {
        PlayerTurnPanel.mClipRange.w = value;
    }

	public void ChallengeEnded(Challenge combatChallenge, ChallengeOutcome outcome)
	{
	}

	/// <summary>
	/// Returns an offset from the screen centre in viewport units, clamped so labels stay on
	/// screen. Adventure example: viewport (0.9, 0.1) becomes (0.4, -0.4) and is clamped to (0.32,
	/// -0.282).
	/// </summary>
	public Vector2 GetCenterAnchorPosition(Transform target)
	{
        if (InstancedMonoBehaviour<ChallengeGUI>.Instance.IsAdventureModeChallenge)
        {
            Vector3 pos = ChallengeCamera.WorldToViewportPoint(target.position);
			pos.z = 0;

			pos = (pos - new Vector3(0.5f, 0.5f));

			pos.x = Mathf.Clamp(pos.x, -0.32f, 0.32f);
			pos.y = Mathf.Clamp(pos.y, -0.282f, 0.23f);

            return pos;
        }

		CameraLock cameraLock = ViewportCamera.transform.parent.GetComponent<CameraLock>();
		
		// widthAdjustIfNeeded compares the 4:3 layout with the screen's aspect. On 16:9 it is
		// 1.333/1.778 = 0.75, so the top-left lock is shifted left by (1 - 0.75)/2 = 0.125.
		float oRatio = ((float)4/3);
		float aRatio = ((float)Screen.width / (float)Screen.height);

		float widthAdjustIfNeeded = oRatio/aRatio;
		
		Vector3 topLeftPos = ((ComicCamera.Instance.camera.WorldToViewportPoint(cameraLock.TopLeftLock.transform.position)) + new Vector3(-(1-widthAdjustIfNeeded)/2,0,0));
		
		Vector3 vNonComp = ChallengeCamera.WorldToViewportPoint(target.position);
		Vector3 vComp = ViewportCamera.WorldToViewportPoint(target.position);
		
		// Adds the panel's top-left offset to the target's position in the viewport camera, to map
		// a point inside the comic panel onto the full screen.
		Vector2 diff = new Vector2(vComp.x + topLeftPos.x, vComp.y - (1-topLeftPos.y)) - new Vector2(0.5f, 0.5f);
		diff.x = Mathf.Clamp(diff.x, -0.36f, 0.36f);
		diff.y = Mathf.Clamp(diff.y, -0.25f, 0.1f);
		return diff;
	}

    /// <summary>
    /// Static counterpart with no clamping. It uses the camera on the "AdvCam" object in adventure
    /// mode and ComicCamera otherwise, and both return the viewport position minus 0.5.
    /// </summary>
    public static Vector2 GetCenterAnchorPositionFromLock(Transform target)
    {
        if (InstancedMonoBehaviour<ChallengeGUI>.Instance.IsAdventureModeChallenge)
        {
            float advORatio = ((float)4 / 3);
			float advARatio = ((float)Screen.width / (float)Screen.height);

			float advWidthAdjustIfNeeded = advORatio/advARatio;
			Camera adventureCamera = GameObject.Find("AdvCam").camera;
            Vector3 advViewportPos = adventureCamera.WorldToViewportPoint(target.position);
			Vector2 advDiff = new Vector2(advViewportPos.x, advViewportPos.y) - new Vector2(0.5f, 0.5f);
            
            return advDiff;
        }

		float oRatio = ((float)4 / 3);
		float aRatio = ((float)Screen.width / (float)Screen.height);

		float widthAdjustIfNeeded = oRatio / aRatio;

		Vector3 viewportPos = (ComicCamera.Instance.camera.WorldToViewportPoint(target.position));
		Vector2 diff = new Vector2(viewportPos.x, viewportPos.y) - new Vector2(0.5f, 0.5f);
        
		return diff;
    }
	/// <summary>
	/// Unbinding the targets lets the health bars fade themselves out in their Update.
	/// </summary>
	public void End(UpdatedCombatChallenge updatedCombatChallenge)
	{
		ChallengeCamera = null;
		ViewportCamera = null;
		
		FriendlyHealthbarAnchor.Target = null;
		EnemyHealthbarAnchor.Target = null;
		EnemyHealthbar.TargetEntity = null;
		SpiritBarAnchor.Target = null;
		foreach (var bar in PlayerHealthBars)
		{
			bar.TargetEntity = null;
		}
		
		InstancedMonoBehaviour<ActionWheel>.Instance.HideInstant();
	}
}

public class NewTapCircle : QTETapCircle
{
    
}

public class TapCircleCreator : QTEHandler
{
    /// <summary>
    /// The prefab's QTETapCircle must actually be a NewTapCircle, or the cast fails. The point
    /// becomes the circle's UIAnchor relative offset.
    /// </summary>
    public NewTapCircle StartNewTapFeature(float lifeTime, Vector3 point, string id, TapCircleTapped onTap, int soundNum, float speed)
    {
        var circle = (NewTapCircle)LAHelpers.Instantiate<QTETapCircle>(this, TapCirclePrefab, gameObject, Vector3.zero);
        circle.LifeTime = lifeTime;
        circle.OnTap = onTap;
        circle.GetComponent<UIAnchor>().relativeOffset = point;
        return circle;
    }
}

public class DamageNumbers : MonoBehaviour
{

}
