/*
 * Drives one survey checkbox label, showing "(X )" when checked and "(-)" when not. Update finds
 * the submit button object once, then each frame reads ChoseYes and the Price flags from its
 * SendEmailScript. For single-answer boxes it makes the label follow those values. OnClick passes
 * this box's Format and Number to the matching SendEmailScript coroutine. Single-answer boxes are
 * only ever switched on by a click, and their switching off comes from Update. Other boxes toggle
 * on each click.
 */
using UnityEngine;

public class CheckBoxScript : MonoBehaviour
{
	
	/// <summary>
	/// Mirrors the label: true shows "(X )" and false shows "(-)".
	/// </summary>
	public bool Checked;
	/// <summary>
	/// Value sent to SendEmailScript when this box is checked.
	/// </summary>
	public string Format;
	/// <summary>
	/// Value sent instead when a multi-choice box is unchecked.
	/// </summary>
	public string None;
	public int Number;
	/// <summary>
	/// Set after the one-time lookup of the submit button object.
	/// </summary>
	bool Updated;
	GameObject EmailSender;
	public bool YesNo;
    /// <summary>
    /// Marks a box in a single-answer group, whose checked state is set each frame from
    /// SendEmailScript rather than toggled locally.
    /// </summary>
    public bool OnlyOne;
	public bool Yes;
	public bool No;
	public bool ChoseYes;

    public bool priceObject;
	/// <summary>
	/// Which price answer, slots 0 to 4, this box stands for; only the first true slot counts.
	/// </summary>
	public bool[] Price;
	/// <summary>
	/// Local copy of SendEmailScript's Price flag for this box's slot.
	/// </summary>
	public bool[] PriceChosen;



    public void Update()
	{
		if (!Updated) {

			EmailSender = GameObject.Find ("SubmitButton");
			Updated = true;
				
		}

		// Read every frame, even for boxes outside a single-answer group; this throws if no active
		// object named SubmitButton with a SendEmailScript exists.
		ChoseYes = EmailSender.GetComponent<SendEmailScript> ().ChoseYes;

        if (OnlyOne)
        {
            // Copies only the first true Price slot. A single-answer box with no true slot reads
            // indexes 0 to 4, so Price needs at least five entries for such boxes.
            if (Price[0])
            {
                PriceChosen[0] = EmailSender.GetComponent<SendEmailScript>().Price[0];
            }
            else if (Price[1])
            {
                PriceChosen[1] = EmailSender.GetComponent<SendEmailScript>().Price[1];
            }
            else if (Price[2])
            {
                PriceChosen[2] = EmailSender.GetComponent<SendEmailScript>().Price[2];
            }
            else if (Price[3])
            {
                PriceChosen[3] = EmailSender.GetComponent<SendEmailScript>().Price[3];
            }
            else if (Price[4])
            {
                PriceChosen[4] = EmailSender.GetComponent<SendEmailScript>().Price[4];
            }

            // The Yes box is checked exactly when ChoseYes is true and the No box exactly when it
            // is false, so both follow SendEmailScript's ChoseYes.
            if (YesNo)
            {
                if (Yes)
                {
                    if (!ChoseYes)
                    {
                        UILabel label = gameObject.GetComponent<UILabel>();
                        label.text = "(-)";
                        Checked = false;
                    }
                    else
                    {
                        UILabel label = gameObject.GetComponent<UILabel>();
                        label.text = "(X )";
                        Checked = true;
                    }
                }
                else if (No)
                {
                    if (ChoseYes)
                    {
                        UILabel label = gameObject.GetComponent<UILabel>();
                        label.text = "(-)";
                        Checked = false;
                    }
                    else
                    {
                        UILabel label = gameObject.GetComponent<UILabel>();
                        label.text = "(X )";
                        Checked = true;
                    }
                }
            }
            else if (Price[0])
            {
                if (!PriceChosen[0])
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(-)";
                    Checked = false;
                }
                else
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                }
            }
            else if (Price[1])
            {
                if (!PriceChosen[1])
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(-)";
                    Checked = false;
                }
                else
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                }
            }
            else if (Price[2])
            {
                if (!PriceChosen[2])
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(-)";
                    Checked = false;
                }
                else
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                }
            }
            else if (Price[3])
            {
                if (!PriceChosen[3])
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(-)";
                    Checked = false;
                }
                else
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                }
            }
            else if (Price[4])
            {
                if (!PriceChosen[4])
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(-)";
                    Checked = false;
                }
                else
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                }
            }
        }
	}

	/// <summary>
	/// Uses EmailSender, which Update sets, so a click before the first Update has no object to
	/// call.
	/// </summary>
	public void OnClick()
	{
        if (OnlyOne)
        {
            if (YesNo)
            {
                if (Yes)
                {
                    // Clicking a checked single-answer box does nothing; it is only unchecked by
                    // Update.
                    if (!Checked)
                    {
                        UILabel label = gameObject.GetComponent<UILabel>();
                        label.text = "(X )";
                        Checked = true;
                        StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormatsYes(Format, Number));
                    }
                }
                else
                {
                    // Any YesNo box that is not marked Yes is sent as a No answer here.
                    if (!Checked)
                    {
                        UILabel label = gameObject.GetComponent<UILabel>();
                        label.text = "(X )";
                        Checked = true;
                        StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormatsNo(Format, Number));
                    }
                }
                
            }
            else if (Price[0])
            {
                if (!Checked)
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                    StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormatsPrice0(Format, Number));
                }
            }
            else if (Price[1])
            {
                if (!Checked)
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                    StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormatsPrice1(Format, Number));
                }
            }
            else if (Price[2])
            {
                if (!Checked)
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                    StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormatsPrice2(Format, Number));
                }
            }
            else if (Price[3])
            {
                if (!Checked)
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                    StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormatsPrice3(Format, Number));
                }
            }
            else if (Price[4])
            {
                if (!Checked)
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    label.text = "(X )";
                    Checked = true;
                    StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormatsPrice4(Format, Number));
                }
            }
        }
        else
        {
            // Checking sends Format, and unchecking sends None with the same Number.
            if (!Checked)
            {
                UILabel label = gameObject.GetComponent<UILabel>();
                label.text = "(X )";
                Checked = true;
                StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormats(Format, Number));
            }
            else
            {
                StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SelectFormats(None, Number));
                UILabel label = gameObject.GetComponent<UILabel>();
                label.text = "(-)";
                Checked = false;
            }
        }
	}
}
