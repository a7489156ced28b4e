/*
 * Each frame, sets the named color's alpha on every renderer material from a curve sampled at the
 * accumulated elapsed time.
 */
using UnityEngine;

public class MaterialFader : MonoBehaviour
{
	public string ColorName = "_MainColor";
	public AnimationCurve AlphaCurve;
	public Renderer Renderer;

	private float time;

	private void Update()
	{
		time += Time.deltaTime;
		foreach (Material material in Renderer.materials)
		{
			Color value = material.GetColor(ColorName);
			value.a = AlphaCurve.Evaluate(time);
			material.SetColor(ColorName, value);
		}
	}
}
