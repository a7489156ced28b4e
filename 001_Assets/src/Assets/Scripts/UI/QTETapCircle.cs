/*
 * Runs one timed tap prompt that follows a combat entity on screen. Initialize must be called
 * first to set speed and Target. While Target is set, Update advances MyTime, shrinks the white
 * ring and checks for a mouse press. The circle resolves once, by click or timeout: Target is
 * cleared, OnTap gets the result, and FinishedJuice fades and grows the ring, then destroys the
 * object.
 */
using System.Collections;
using UnityEngine;

public class QTETapCircle : MonoBehaviour
{
    public QTEHandler QTEHandler;

    public UpdatedCombatChallengeEntity Target;

    public float LifeTime = 2;
    public float OuterPercent = 0.4f;
    public float InnerPercent = 0.27f;

    public GameObject WhiteRing;

    public TapCircleTapped OnTap;

    public float MyTime;
    public UILabel OutcomeLabel;

    private float speed;

	// Update is called once per frame
	void Update () 
    {
        if (Target != null)
        {
            // MyTime grows at twice speed per second, so with the default LifeTime 2 and speed 1
            // the circle times out after 1 second.
            MyTime += 2f * Time.deltaTime * speed;

            var pct = MyTime / LifeTime;

            //timeout
            if (pct >= 1)
            {
                Target = null;
                if (OnTap != null)
                    OnTap(this, TapCircleResult.FAILED);
                StartCoroutine(FinishedJuice(TapCircleResult.FAILED));
                return;
            }

            //update position
            GetComponent<UIAnchor>().relativeOffset =
                ChallengeGUI.Instance.GetCenterAnchorPosition(Target.Center.transform);

            //update size
            WhiteRing.transform.localScale = Vector3.Lerp(Vector3.one * 3, Vector3.zero, pct);

            // Any left mouse press, anywhere on screen, counts as a tap on this circle.
            if (Input.GetMouseButtonDown(0))
            {
                HandleClick();
            }

        }
	}

    private void HandleClick()
    {


        var result = TapCircleResult.FAILED;
        // pct is the fraction of life remaining, and a hit needs 0.27 to 0.4 of it left by
        // default; e.g. with LifeTime 2 that is MyTime between 1.2 and 1.46.
        float pct = 1 - (MyTime/LifeTime);

        if (pct <= OuterPercent  && pct >= InnerPercent)
        {
            result = TapCircleResult.INNER;
        }
        if(result == TapCircleResult.FAILED)
        {
            OutcomeLabel.text = LocalizationData.GetRandomIndexData("QTE_Circle_Failed");
            OutcomeLabel.color = Color.red;
            OutcomeLabel.gameObject.SetActive(true);
            OutcomeLabel.GetComponent<TweenAlpha>().PlayForward();
            OutcomeLabel.GetComponent<TweenPosition>().PlayForward();
        }
        else
        {
            OutcomeLabel.text = LocalizationData.GetRandomIndexData("QTE_Circle_Success");
            OutcomeLabel.color = Color.green;
            OutcomeLabel.gameObject.SetActive(true);
            OutcomeLabel.GetComponent<TweenAlpha>().PlayForward();
            OutcomeLabel.GetComponent<TweenPosition>().PlayForward();
        }
        // Clearing Target stops Update from handling this circle again.
        Target = null;
        if (OnTap != null)
            OnTap(this, result);
        
        StartCoroutine(FinishedJuice(result));
    }

    IEnumerator FinishedJuice(TapCircleResult result)
    {
        TweenAlpha.Begin(gameObject, 0.5f, 0);

        if (result != TapCircleResult.FAILED)
        {
            WhiteRing.GetComponentInChildren<UISprite>().color = Color.green;
            for (int i = 0; i < 25; i++)
            {
                // Each of the 25 frames adds a shrinking step to the ring scale, from 0.625 down
                // to 0.025 times deltaTime.
                WhiteRing.transform.localScale += Time.deltaTime * Vector3.one * ((0.025f) * (25 - i));
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            WhiteRing.GetComponentInChildren<UISprite>().color = Color.red;
            for (int i = 0; i < 25; i++)
            {
                WhiteRing.transform.localScale += Time.deltaTime * Vector3.one * ((0.025f) * (25 - i));
                yield return new WaitForEndOfFrame();
            }
        }
        Destroy(gameObject);
    }

    public void Initialize(UpdatedCombatChallengeEntity target, int critChance, string id, TapCircleTapped onTap, int soundNum, float speed)
    {
        this.speed = speed;
        Target = target;
        GetComponent<UIAnchor>().relativeOffset =
        ChallengeGUI.Instance.GetCenterAnchorPosition(Target.Center.transform);
        OnTap = onTap;
    }
}
