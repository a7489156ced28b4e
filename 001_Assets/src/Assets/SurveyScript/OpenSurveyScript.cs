/*
 * Opens a survey preview page in the system browser when the object starts; OpenSurvey only logs a
 * message and yields for one frame.
 */
using UnityEngine;
using System.Collections;

public class OpenSurveyScript : MonoBehaviour 
{
	void Start()
	{
		Application.OpenURL ("https://system.enalyzer.com/root/surveymanagement/survey/preview/?mode=0&projectID={YOUR-PROJECT-ID}");

	}

	void Update()
	{

	}

	public IEnumerator OpenSurvey()
	{
		Debug.Log ("Something Happened");

		yield return null;
	}

}
