/*
 * On wake, waits 0.2 seconds, fades out the swirl object, then destroys this whole object five
 * seconds later.
 */
using UnityEngine;
using System.Collections;

public class HealEffect : MonoBehaviour {

    public GameObject Swirl;

    void Awake()
    {
        StartCoroutine(Handle());
    }

    private IEnumerator Handle()
    {
        yield return new WaitForSeconds(0.2f);

        Swirl.FadeOut();

        yield return new WaitForSeconds(5f);

        UnityEngine.Object.Destroy(gameObject);
    }
}
