/*
 * Shows queued toast messages one at a time. Each queue entry is the speed, an underscore, then
 * the text. Update takes the first entry whenever nothing is displaying. The panel opens by
 * tweening its clip width, then fades and shrinks after 2/speed seconds, and the box is free for
 * the next message at 2.5/speed seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoBox : InstancedMonoBehaviour<InfoBox>
{
    public UIPanel Panel;
    public UILabel Label;

    public bool IsDisplaying = false;

    public List<string> MessageQueue = new List<string>();

	// Use this for initialization
	void Start () 
    {
        Panel.alpha = 0;
        Panel.mClipRange.z = 0.3f;
        Panel.mClipRange.w = 0.3f;
	}
	
    void Update()
    {
        if (IsDisplaying)
            return;


        if (MessageQueue.Count > 0)
            DisplayAndRemoveFirstMessage();

    }

    private void DisplayAndRemoveFirstMessage()
    {
        IsDisplaying = true;
        // Splitting into at most 2 parts keeps underscores inside the text, e.g. "1.5_a_b" gives
        // speed 1.5 and message "a_b".
        var splits = MessageQueue[0].Split(new[] { '_' }, 2);
        float speed = System.Convert.ToSingle(splits[0]);
        string message = splits[1];
        MessageQueue.RemoveAt(0);
        Label.text = message;

        TweenAlpha.Begin(Panel.gameObject, 0.25f / speed, 1);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 700, "onupdate", "UpdateWidth", "time", 0.2f/speed));
        UpdateHeight(100);

        // At speed 2 the fade-out starts at 1 second and IsDisplaying clears at 1.25 seconds.
        LAHelpers.ExecuteIn(2f/speed, delegate
        {
            //fade out
            TweenAlpha.Begin(Panel.gameObject, 0.1f/speed, 0);
            UpdateWidth(700);
            iTween.ValueTo(gameObject, iTween.Hash("from", 100, "to", 0, "onupdate", "UpdateHeight", "time", 0.1f/speed));
        });

        LAHelpers.ExecuteIn(2.5f / speed, delegate
        {
            IsDisplaying = false;
        });
    }

    public void AddMessageToQueue(string message, bool putInFront = false, float speed = 1)
    {
        message = speed + "_" + message;
        // A message equal to the last queued entry, speed included, is dropped, so the same
        // message does not stack up.
        if(MessageQueue.Count > 0 && MessageQueue[MessageQueue.Count - 1].Equals(message))
            return;
        if(putInFront)
        {
            if (MessageQueue.Count > 0 && MessageQueue[0] == message)
                return;
            
            MessageQueue.Insert(0, message);
        }
        else
        {
            MessageQueue.Add(message);
        }
    }

    /// <summary>
    /// Same queueing and duplicate rules as AddMessageToQueue, but the text comes from
    /// LocalizationData for the given id.
    /// </summary>
    public void AddLocalizedMessageToQueue(string id, bool putInFront = false, float speed = 1)
    {
        var data = speed + "_" + LocalizationData.GetData(id);
        if (MessageQueue.Count > 0 && MessageQueue[MessageQueue.Count - 1].Equals(data))
            return;
        if (putInFront)
        {
            if (MessageQueue.Count > 0 && MessageQueue[0] == data)
                return;

            MessageQueue.Insert(0,  data);
        }
        else
        {
            MessageQueue.Add(data);
        }
    }

    void UpdateWidth(float value)
    {
        Panel.mClipRange.z = value;
    }

    void UpdateHeight(float value)
    {
        Panel.mClipRange.w = value;
    }
}
