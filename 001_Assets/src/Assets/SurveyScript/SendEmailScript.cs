/*
 * Collects survey answers from NGUI buttons and sends them as feedback when clicked. The selection
 * coroutines store a rating, a yes/no flag, a one-hot price choice and answer strings in
 * SelectedFormats by index; SendEmail reads fixed slots of that array and plays the Submit
 * animation.
 */
using UnityEngine;
using System.Collections;

public class SendEmailScript : MonoBehaviour 
{
	public UILabel Comment;
	public UILabel TabletModels;
	public UILabel PhoneModels;
	public bool ChoseYes;

	public bool[] Price;

	/// <summary>
	/// NGUI sends OnClick to this object when it is clicked.
	/// </summary>
	private void OnClick()
	{
		SendEmail();
	}

	public string[] SelectedFormats;
	public float StarRating;
	public bool Tablets;

	public void SendEmail()
	{

        // SelectedFormats needs at least 11 entries; slots 6 and 7 are joined with a comma, and
        // slots 8 and 10 are sent on their own.
        FeedbackHandler.SendFeedback(StarRating + "", TabletModels.text, PhoneModels.text,
            SelectedFormats[6].ToString() + "," + SelectedFormats[7].ToString(), SelectedFormats[8].ToString(), SelectedFormats[10].ToString(), Comment.text);

        animation["Submit"].speed = 1;
		animation.Play("Submit");

	}

	

	/// <summary>
	/// Like the other selection methods, this is an iterator, so nothing happens unless it is run,
	/// e.g. through StartCoroutine.
	/// </summary>
	public IEnumerator SetStarRating(float Rating)
	{
		StarRating = Rating;
		Debug.Log ("Rating is set to");
		Debug.Log (Rating);
		yield return null;
	}
	
	public IEnumerator SelectFormats(string format, int index)
	{
		SelectedFormats [index] = format;
		yield return null;
	}

	public IEnumerator SelectFormatsYes(string format, int index)
	{
		ChoseYes = true;
		SelectedFormats[index] = format;
		yield return null;
	}

	public IEnumerator SelectFormatsNo(string format, int index)
	{
		ChoseYes = false;
		SelectedFormats[index] = format;
		yield return null;
	}

    public IEnumerator SelectFormatsPrice0(string format, int index)
    {
        Price[0] = true;
        Price[1] = false;
        Price[2] = false;
        Price[3] = false;
        Price[4] = false;
        SelectedFormats[index] = format;
        yield return null;
    }

    public IEnumerator SelectFormatsPrice1(string format, int index)
    {
        Price[1] = true;
        Price[0] = false;
        Price[2] = false;
        Price[3] = false;
        Price[4] = false;
        SelectedFormats[index] = format;
        yield return null;
    }

    /// <summary>
    /// Keeps Price one-hot and needs at least 5 entries; e.g. SelectFormatsPrice2("x", 9) leaves
    /// Price as false, false, true, false, false and SelectedFormats[9] = "x".
    /// </summary>
    public IEnumerator SelectFormatsPrice2(string format, int index)
    {
        Price[2] = true;
        Price[0] = false;
        Price[1] = false;
        Price[3] = false;
        Price[4] = false;
        SelectedFormats[index] = format;
        yield return null;
    }

    public IEnumerator SelectFormatsPrice3(string format, int index)
    {
        Price[3] = true;
        Price[0] = false;
        Price[1] = false;
        Price[2] = false;
        Price[4] = false;
        SelectedFormats[index] = format;
        yield return null;
    }

    public IEnumerator SelectFormatsPrice4(string format, int index)
    {
        Price[4] = true;
        Price[0] = false;
        Price[1] = false;
        Price[2] = false;
        Price[3] = false;
        SelectedFormats[index] = format;
        yield return null;
    }

}
