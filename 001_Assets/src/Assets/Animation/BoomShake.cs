/*
 * Waits BoomDelay seconds, then plays the legacy "BoomShake" animation clip at BoomSpeed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoomShake : MonoBehaviour
{
    public float BoomDelay;
    public float BoomSpeed;
    public ComicWaypoint ActiveAtPoint;

    private bool Updated = false;
    private bool AnimationPlayed = false;
    private GameObject NewComicInputHandler;
	
    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Runs only when passed to StartCoroutine; a direct call just builds the iterator and plays
    /// nothing.
    /// </summary>
    public IEnumerator BoomShakeAnim()
    {
        yield return new WaitForSeconds(BoomDelay);
        animation["BoomShake"].speed = BoomSpeed;
        animation.Play("BoomShake");
        Debug.Log("Animation Succes!");
        yield return null;
    }
}
