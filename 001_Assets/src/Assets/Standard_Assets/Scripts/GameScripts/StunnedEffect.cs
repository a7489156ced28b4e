/*
 * Spins the object around its up axis at 125 degrees per second while active, and End hides it.
 */
using UnityEngine;

public class StunnedEffect : MonoBehaviour
{

	public void Start()
	{
        gameObject.SetActive(true);
    }

    void Update()
    {
        transform.Rotate(Vector3.up, 125 * Time.deltaTime);
    }

    public void End()
    {
        gameObject.SetActive(false);
    }
}
