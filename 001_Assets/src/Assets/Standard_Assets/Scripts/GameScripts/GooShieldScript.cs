/*
 * Plays the Exist animation 0.85 seconds after wake, and fades the alpha of the material's
 * _TintColor in or out through per-frame coroutines.
 */
using System.Collections;
using UnityEngine;

public class GooShieldScript : MonoBehaviour
{
	public Renderer Renderer;
	
	public Animation Animation;

	private void Awake()
	{
		this.ExecuteIn(0.85f, () => {
			Animation.Play("Exist");
		});
	}
	
	public void FadeIn()
	{
		StartCoroutine(fadeIn());
	}
	
	public void FadeOut()
	{
		StartCoroutine(fadeOut());
	}

	private IEnumerator fadeOut()
	{
		while(true)
		{
			Material mat = Renderer.material;
			
			Color col = mat.GetColor("_TintColor");
			// Alpha moves five units per second, so a full fade from 1 to 0 takes about 0.2
			// seconds; the clamp makes it end at exactly zero.
			col.a -= Time.deltaTime*5;
			
			if(col.a <= 0)
			{
				col.a = 0;
			}
			
			mat.SetColor("_TintColor", col);
			
			if (col.a <= 0)
				break;
			
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator fadeIn()
	{
		while (true)
		{
			Material mat = Renderer.material;
			
			Color col = mat.GetColor("_TintColor");
			// Works like the fade out, but stops once alpha is clamped at 1.
			col.a += Time.deltaTime*5;
			
			if (col.a >= 1)
			{
				col.a = 1;
			}
			
			mat.SetColor("_TintColor", col);
			
			if (col.a >= 1)
				break;
			
			yield return new WaitForEndOfFrame();
		}
	}
}
