/*
 * Holds a string-to-int Choices dictionary, empty at creation, on an InstancedMonoBehaviour
 * component.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChoiceData : InstancedMonoBehaviour<ChoiceData>
{
    public Dictionary<string, int> Choices = new Dictionary<string, int>();
}
