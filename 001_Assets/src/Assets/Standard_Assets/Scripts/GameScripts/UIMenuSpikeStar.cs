/*
 * Holds only an inspector-assigned list of spike sprites and has no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMenuSpikeStar : MonoBehaviour
{
	public List<UISprite> Spikes;
}
