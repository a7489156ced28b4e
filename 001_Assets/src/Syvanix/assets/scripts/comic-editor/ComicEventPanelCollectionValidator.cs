/*
 * Stores string validation ids alongside integer validation values, with no logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComicEventPanelCollectionValidator : MonoBehaviour {

    public List<string> ValidationIds;
    public List<int> ValidationValues;

}
