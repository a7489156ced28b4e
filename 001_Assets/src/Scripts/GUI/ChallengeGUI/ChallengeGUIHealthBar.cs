/*
 * Shows one combatant's health as an NGUI bar that follows its entity every frame. Panel fade, bar
 * width and colour all ease toward their targets rather than jumping. The name fades once the
 * entity has no actions left. Pressing a bar opens the action wheel for a player-team unit that
 * can still act. Setting TargetEntity to null, as ChallengeGUI.End does, fades the bar out.
 */
using UnityEngine;

public class ChallengeGUIHealthBar : MonoBehaviour
{
	public UISprite HealthBar;

	public UILabel Name;
	public UILabel CurHealth;
	public UILabel MaxHealth;

    public UIPanel Panel;
	
	private static readonly Color HealthyColor = new Color(0,.671F,.114F);
	
	private static readonly Color MedColor = new Color(.671F,.671F,0);
	
	private static Color HurtColor = new Color(.671F,0,0);
	
	public UpdatedCombatChallengeEntity TargetEntity;
	
	void Update()
	{
		if(TargetEntity == null)
		{
			Panel.alpha = Mathf.Lerp(Panel.alpha, 0, Time.deltaTime * 10);
			return;
		}
		
		Panel.alpha = Mathf.Lerp(Panel.alpha, 1, Time.deltaTime * 2);
		
		CurHealth.text = TargetEntity.Health.ToString();
		MaxHealth.text = TargetEntity.MaxHealth.ToString();
		
		Name.text = TargetEntity.LocalizedName;
		
		// 165 is the full bar width in pixels; at 50% health the width eases toward 82 and is
		// truncated to an int each frame.
		HealthBar.width = (int)Mathf.Lerp(HealthBar.width, TargetEntity.HealthPercent * 165, Time.deltaTime * 10);
		// Thresholds: 15% or less eases to red, 40% or less to yellow, and anything above to
		// green.
		if (TargetEntity.HealthPercent <= .15f)
		{
			HealthBar.color = Color.Lerp(HealthBar.color, HurtColor, Time.deltaTime * 2);
		}
		else if (TargetEntity.HealthPercent <= .40f)
		{
			HealthBar.color = Color.Lerp(HealthBar.color, MedColor, Time.deltaTime * 2);
		}
		else
		{
			HealthBar.color = Color.Lerp(HealthBar.color, HealthyColor, Time.deltaTime * 2);
		}
		
		if(TargetEntity.ActionsLeft > 0)
		{
			Name.alpha = Mathf.Lerp(Name.alpha, 1, Time.deltaTime);
		}
		else
		{
			Name.alpha = Mathf.Lerp(Name.alpha, .25f, Time.deltaTime * 2);
		}
	}
	
	private void OnPressUp()
	{
		// Enemy bars and exhausted units ignore the press.
		if (TargetEntity != null && TargetEntity.ActionsLeft > 0 && TargetEntity.OnPlayerTeam)
		{
				//if we're on player team we can target them
				InstancedMonoBehaviour<ActionWheel>.Instance.InitializeOnUnitAndDisplayIfNew(TargetEntity, InstancedMonoBehaviour<ActionWheel>.Instance.Challenge);			
		}
	}

	public void Initialize(UpdatedCombatChallengeEntity updatedCombatChallengeEntity)
	{
		// Resets the colour so a reused bar does not ease from the previous target's colour.
		HealthBar.color = HealthyColor;
		TargetEntity = updatedCombatChallengeEntity;
	}
}
