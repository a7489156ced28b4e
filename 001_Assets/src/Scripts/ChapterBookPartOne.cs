/*
 * Chapter book that only forwards clicks to the base ChapterBook behaviour.
 */
using UnityEngine;

public class ChapterBookPartOne : ChapterBook
{
	public override void OnMouseUpAsButton()
	{
		base.OnMouseUpAsButton();
	}
}
