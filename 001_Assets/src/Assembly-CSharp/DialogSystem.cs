/*
 * Runs scripted conversations in one on-screen box. DialogTree objects hold ordered DialogAction
 * steps, and the DialogSystem singleton runs them one at a time. Text steps wrap and type out
 * their line in a coroutine, then wait for a click or Space; other steps do their work and advance
 * at once, so control chains through DoNextAction until the next text or choice step. Trees with a
 * non-empty KeyLock are added to usedLocks on first play; after that the name-based start plays
 * the tree named by BackupKey instead. When a tree runs out, the box hides and the optional
 * onFinished callback fires. The file also holds the dialog content, three small message buses and
 * a lazily found singleton base.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class DialogSystem : InstancedMonoBehaviour<DialogSystem>
{
    /// <summary>
    /// Named trees for the string overload of StartDialogTree; lookups use these keys, so
    /// "Igor_IfAttacked" reaches Dialogs.Igor_IfAttack. Several entries point at shared static
    /// DialogTree objects, so every DialogSystem uses the same instances.
    /// </summary>
    public Dictionary<string, DialogTree> DialogTrees = new Dictionary<string, DialogTree>()
    {
		{"Debug", Dialogs.CrystalDialog01},
		{"Igor_AttackIntro", Dialogs.Igor_AttackIntro},
		{"Igor_AvoidIntro", Dialogs.Igor_AvoidIntro},
		{"Igor_TapIntro", Dialogs.Igor_TapIntro},
		{"Igor_AvoidIntro2", Dialogs.Igor_AvoidIntro2},
		{"Igor_StunFleeIntro", Dialogs.Igor_StunFleeIntro},
		{"Igor_IfAttacked", Dialogs.Igor_IfAttack},
		
		
		{"Door01Locked", new DialogTree("Door01Locked", "Door01LockedAgain", 
			new DialogActionText(DialogIcons.TLOB_SAD, "I think the door is locked.", IconPos.LEFT, 0.03f),
			new DialogActionText(DialogIcons.TALTAREN_DETERMINED_ANGRY, "Locked? What do you mean locked?", IconPos.RIGHT, 0.03f),
			new DialogActionText(DialogIcons.TLOB_LAUGH, "I think we need to find a key for\nthat keypad, Taltaren", IconPos.LEFT, 0.03f),
			new DialogActionText(DialogIcons.TALTAREN_SMUG, "What? No, step back, let me\nhandle this.", IconPos.RIGHT, 0.03f),
			new DialogActionClearSpeaker(true, true),
				
			new DialogCustomAction(() => { 
				
				LAHelpers.ExecuteIn(1.0f, () => { InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(0.5f, 0.1f); });
				}),
			new DialogActionText(DialogIcons.TALTAREN_CHARGE, "Arrrrrrrrrrhh!!!!\n<Taltaren slams into the door>", IconPos.LEFT, 0.03f),
			
			new DialogActionText(DialogIcons.TALTAREN_DETERMINED_POSITIVE, "Uhmf!", IconPos.LEFT, 0.03f),
			new DialogActionText(DialogIcons.TLOB_LAUGH, "Taltaren, lets find the key", IconPos.RIGHT, 0.03f)
			)},
		
		{"Door01LockedAgain", new DialogTree(string.Empty,
			new DialogActionText(DialogIcons.TLOB_SAD, "Taltaren, we need to find the key", IconPos.LEFT, 0.03f)
			)},
		
		{"KeypadLockedNoKey", new DialogTree(string.Empty,
			new DialogActionText(DialogIcons.TLOB_SAD, "I think we need a key for this", IconPos.LEFT, 0.03f)
			)},
		
		{"Adv1_Lizard_Block", new DialogTree("Adv1_Lizard_Block",
			new DialogActionText(DialogIcons.TLOB_SAD, "Uh, Taltaren, that lizard is in our\nway", IconPos.LEFT, 0.03f),
			new DialogActionText(DialogIcons.TALTAREN_SMUG, "Well, yeah! Obviously!", IconPos.RIGHT, 0.03f)
			)},
		
		{"AttackIntroduction", new DialogTree("AttackIntroduction",
			new DialogActionText(DialogIcons.TALTAREN_DETERMINED_POSITIVE, "Dont worry Tlob, I've got\nthis under control!", IconPos.LEFT, 0.03f),
			new DialogActionText(DialogIcons.TLOB_BLUSHNG, "Sure thing!", IconPos.RIGHT, 0.03f)
			)},
		
		{"DefendIntroduction", new DialogTree("DefendIntroduction",
			new DialogActionText(DialogIcons.TLOB_SAD, "Uhh, Taltaren, I think you should be careful.", IconPos.RIGHT, 0.03f),
			new DialogActionText(DialogIcons.TALTAREN_AGREE, "Gotcha!", IconPos.LEFT, 0.03f),
			new DialogActionClearSpeaker(true, false),
			new DialogActionText(DialogIcons.TLOB_SAD, "Taltaren, I'm serious, dont let nit hit you!\nIts dangerous!", IconPos.RIGHT, 0.03f),
			new DialogActionText(DialogIcons.TLOB_HAPPY, "I think if you do it right, you can stun\nit and we can get outta here!", IconPos.RIGHT, 0.03f)
			)},
		
		{"FleeIntroduction", new DialogTree("FleeIntroduction",
			new DialogActionText(DialogIcons.TLOB_HAPPY, "Yes! Exactly! This is our chance.\nLets go, Taltaren!", IconPos.LEFT, 0.03f),
			new DialogActionText(DialogIcons.TALTAREN_SMUG, "Told you i could do it, Tlob", IconPos.LEFT, 0.03f),
			new DialogActionClearSpeaker(false, true),
			new DialogActionText(DialogIcons.TLOB_SAD, "...", IconPos.LEFT, 0.03f),
			new DialogActionText(DialogIcons.TLOB_HAPPY, "Lets just get out of here", IconPos.LEFT, 0.03f)
			)},
	};
    
    public UILabel TextLabel;
    public UISprite Background;
    public UISprite TalkerLeft;
    public UISprite TalkerRight;

	/// <summary>
	/// KeyLock strings of trees already played; StartDialogTree(DialogTree, Action) refuses any
	/// tree whose lock is listed here.
	/// </summary>
	public List<string> usedLocks = new List<string>();
    public UISprite SpeechMarkerLeft;
    public UISprite SpeechMarkerRight;
    /// <summary>
    /// Set by a click or Space in Update. While text is typing it makes displayText show the whole
    /// line; once WaitingForInput is true it makes Update advance the tree.
    /// </summary>
    public bool GoNext;
	public bool IsShown = false;
	private float currentStartTime;
	/// <summary>
	/// True only after displayText has finished a line; DoNextAction clears it, so a step that
	/// never types text must advance the tree itself.
	/// </summary>
	public bool WaitingForInput;
	/// <summary>
	/// Index of the running step; it starts at -1 so the first DoNextAction runs step 0.
	/// </summary>
	private int currentActionIndex = 0;


	private DialogTree currentTree;
	private System.Action onFinished;
	
	void Awake()
    {
        // The box starts hidden until a tree is started.
        Hide();
	
    }
	
	#region DIALOG_LOGIC
	private void Update()
	{
		// No tree running means input is ignored, so clicks outside dialogs do not queue a GoNext.
		if (currentTree == null)
			return;
		//If we are at the end of a text dialog, show next text and continue parsing the tree
		if(WaitingForInput && GoNext)
		{
			// The advance is checked before this frame's input, so a click is acted on the next
			// frame. One click finishes the typing and a second click moves on.
			DoNextAction();
	
		}
		
		if(Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0) ) 
        {
			// currentStartTime is set only when a tree starts, so this 0.1 second guard only drops
			// a click in the moment a dialog opens, e.g. the same click that triggered it.
			if(Time.time >= currentStartTime + 0.1f)
			{
	            GoNext = true;
	        }
        }
	}
	
	/// <summary>
    /// Shows the interface box and text
    /// </summary>
    public void Show()
    {
        Background.enabled = true;
        TextLabel.enabled = true;
        TalkerLeft.enabled = true;
        TalkerRight.enabled = true;
    	
		SpeechMarkerLeft.enabled = false;
		SpeechMarkerRight.enabled = false;
        // Both portraits are blanked on every Show, so after a choice menu the next text step must
        // set its speaker again.
        TalkerRight.spriteName = "empty";
        TalkerLeft.spriteName = "empty";
        IsShown = true;
        collider.enabled = true;
    }
	
	
	/// <summary>
	/// Hides the same parts as Hide but leaves IsShown and currentTree alone, so the tree stays
	/// paused in place while another menu is on screen.
	/// </summary>
	public void TemporaryHide()
	{
        TalkerLeft.enabled = false;
        Background.enabled = false;
        TextLabel.enabled = false;
        TalkerRight.enabled = false;
		SpeechMarkerLeft.enabled = false;
		SpeechMarkerRight.enabled = false;
		
		collider.enabled = false;		
	}
	
	
	/// <summary>
    /// Hides the interface box and text
    /// </summary>
    public void Hide()
    {
        TalkerLeft.enabled = false;
        Background.enabled = false;
        TextLabel.enabled = false;
        TalkerRight.enabled = false;
        SpeechMarkerLeft.enabled = false;
		SpeechMarkerRight.enabled = false;
		IsShown = false;
		
		collider.enabled = false;			
	}
	
	/// <summary>
	/// Starts the dialog tree. OnFinished is invoked when tree is exhausted. If the tree has been used before, 
	/// then the backup dialog tree is used instead.
	/// </summary>
	/// <param name="treeName">Tree name.</param>
	/// <param name="onFinished">On finished.</param>
	public void StartDialogTree(string treeName, System.Action onFinished = null)
	{
		// Reset before the lookup, so an unknown name still drops any earlier onFinished and
		// GoNext while starting nothing.
		GoNext = false;
		this.onFinished = onFinished;
		if(DialogTrees.ContainsKey(treeName))
			StartDialogTree(GetTree(treeName), GetTree(GetTree(treeName).BackupKey), onFinished);
	}
	
	public DialogTree GetTree(string key)
	{
		// Returns null for a null or unknown key instead of throwing.
		if(key != null && DialogTrees.ContainsKey(key))
			return DialogTrees[key];
		return null;
	}
	/// <summary>
	/// Starts the dialog tree. OnFinished is invoked when tree is exhausted. If the tree has been used before, 
	/// then the backup dialog tree is used instead.
	/// </summary>
	/// <param name="tree">Tree name.</param>
	/// param name="ifFirstLocked">The backup dialog tree</param>
	/// <param name="onFinished">On finished.</param>
	public void StartDialogTree(DialogTree tree, DialogTree ifFirstLocked = null, System.Action onFinished = null)
	{
		// Picks the backup only when this tree's KeyLock is already in usedLocks; the chosen tree
		// then goes through the lock check below again.
		if(IsDialogLocked(tree))
			StartDialogTree(ifFirstLocked, onFinished);
		else
			StartDialogTree(tree, onFinished);
	}
	
	/// <summary>
	/// Starts the dialog tree. OnFinished is invoked when tree is exhausted.
	/// </summary>
	/// <param name="treeName">Tree name.</param>
	/// <param name="onFinished">On finished.</param>
	public void StartDialogTree(DialogTree tree, System.Action onFinished)
	{
		//Don't show empty trees
		if(tree == null)
			return;
		
		GoNext = false;
		// Stored before the lock check, so a tree skipped as used still replaces the old callback,
		// and that callback never fires.
		this.onFinished = onFinished;
		
		
		//Don't show dialogs from trees that have a lock, and has been used before
		if(tree.KeyLock != string.Empty)
		{
			// An already used lock makes the call a no-op: nothing is shown and onFinished is not
			// invoked.
			if(usedLocks.Contains(tree.KeyLock))
				return;
			
			usedLocks.Add(tree.KeyLock);
		}
		
		// DoNextAction first increments, so -1 makes it start at step 0.
		currentActionIndex = -1;
		Show();
		currentTree = tree;
		
		currentStartTime = Time.time;
		DoNextAction();
	}

	public void StartDialogTree(List<TriggerActionDisplayDialog.DialogEntry> dialogEntries, float startDelay = 0)
	{
		// Builds a tree from editor entries. This overload never checks or adds to usedLocks, so
		// the lock string here has no effect and these dialogs replay each time.
		DialogTree tree = new DialogTree("dasdsadsa");
		foreach(TriggerActionDisplayDialog.DialogEntry item in dialogEntries)
		{
			if(item.ScriptedEvent)
			{
				// Scripted entries name a level script message instead of holding dialog text.
				tree.Dialogs.Add(new DialogScriptedAction(item.Text));
			}
			else if(item.Text[0] == '#')
			{
				tree.Dialogs.Add(new DialogActionDialogChoice(item.Text));
			}
			else
			{
				if(item.ClearRight || item.ClearLeft)
				{
					// The clear step runs first, so the side is reset just before this entry's
					// text sets its speaker.
					tree.Dialogs.Add(new DialogActionClearSpeaker(item.ClearLeft, item.ClearRight));
				}
					
				// No delay is passed, so the constructor default of 0.03 seconds per character
				// applies.
				tree.Dialogs.Add(new DialogActionText(item.SpeakerIcon, item.Text, item.Left ? IconPos.LEFT : IconPos.RIGHT));
			}
		}
			
		if(startDelay > 0)
		{
			// Set at once so code that checks IsShown treats the dialog as active during the
			// delay, even though the box is still hidden.
			IsShown = true;
			LAHelpers.ExecuteIn(startDelay, () => 
			{
				GoNext = false;
				// Both branches clear onFinished, so a tree built from entries never fires a
				// callback when it ends.
				onFinished = null;
				currentActionIndex = -1;
				Show();
				currentTree = tree;
		
				currentStartTime = Time.time;
				DoNextAction();
			});
		}
		else
		{
			GoNext = false;
			onFinished = null;
			currentActionIndex = -1;
			Show();
			currentTree = tree;
			
			currentStartTime = Time.time;
			DoNextAction();
		}
	}
	
	/// <summary>
	/// Drives the portraits and the small speech markers. An empty icon hides both markers and
	/// blanks only the given side.
	/// </summary>
	public void SetSpeaker(IconPos pos, string icon)
	{
		if(icon == string.Empty)
		{
			SpeechMarkerLeft.enabled = false;
			SpeechMarkerRight.enabled = false;
			(pos == IconPos.LEFT ? TalkerLeft : TalkerRight).spriteName = "empty";
			return;
		}
		if(pos == IconPos.RIGHT)
		{
			SpeechMarkerLeft.enabled = false;
			SpeechMarkerRight.enabled = true;
			TalkerRight.spriteName = icon;
			TalkerRight.MakePixelPerfect();
			// The scale is doubled after MakePixelPerfect sizes the sprite, which is why
			// pixel-perfect sizing runs first on every call.
			TalkerRight.transform.localScale *= 2;
		}
		
		if(pos == IconPos.LEFT)
		{
			SpeechMarkerLeft.enabled = true;
			SpeechMarkerRight.enabled = false;
			TalkerLeft.spriteName = icon;
			TalkerLeft.MakePixelPerfect();
			TalkerLeft.transform.localScale *= 2;
		}
	}
	
	/// <summary>
	/// Line wrap limits for FixString: a line may end once it reaches 35 counted characters, and is
	/// forced to end before 41.
	/// </summary>
	const int HARDMIN = 35;
	const int HARDMAX = 41;
	
	public void DisplayText(string text, float delayPerCharacters)
	{
		// Any line breaks already in the text are dropped and the text is wrapped again by length.
		text = FixString(text, HARDMIN, HARDMAX);
		
		StartCoroutine(this.displayText(text, delayPerCharacters));
	}

	
	/// <summary>
	/// Rewraps text by word count. Each word adds its length plus one for the space. At 35 or
	/// under, the word is kept with a trailing space. At 41 or more (when it is not alone on the
	/// line), a newline is added and the same word is retried on the new line through i--. From 36
	/// to 40, the word ends the line. A lone word of 45 letters counts 46 but fails charCount &gt;
	/// 46, so it is placed alone on its own line. Bracketed tags count toward the length.
	/// </summary>
	public static string FixString(string normal, int minCharCountPerLine = HARDMIN, int maxCharCountPerLine = HARDMAX)
	{
		// Existing '\n' breaks become spaces, so the caller's wrapping is thrown away.
		normal = normal.Replace('\n', ' ');
		string result = string.Empty;

		string[] words = normal.Split(' ');

		int charCount = 0;

		for (int i = 0; i < words.Length; i++)
		{
			charCount += words[i].Length + 1;// Count plus 1 as there is a space between each word;
			if (words[i].Contains(System.Environment.NewLine))
			{
				charCount = 0;
			}
			else if (charCount <= minCharCountPerLine)
			{
				result += words[i] + " ";
			}
			else if(charCount >= maxCharCountPerLine && charCount > words[i].Length + 1)
			{
				result += "\n";
				charCount = 0;
				i--;
			}
			else
			{
				result += words[i] + "\n";
				charCount = 0;
			}
		}

		return result;
	}
	
	/// <summary>
	/// Reveals text one character per delay while GoNext is not set. When GoNext is set it jumps to
	/// the full line. After the line is done it clears GoNext and sets WaitingForInput, so only a
	/// later click advances the tree.
	/// </summary>
	private IEnumerator displayText(string text, float delayPerCharacters)
	{
		int i = 0;
		while (i <= text.Length)
    	{
			if(GoNext)
				i = text.Length;
			
			if(i >= text.Length)
				break;
			
			//Display a complete bbcode line if it is bbcode, else continue as normal
				
			if(text[i] == '[')
			{
				while(true)
				{
					// A tag from '[' to ']' is shown in one step, so a partial tag never reaches
					// the label.
					if(text[i] == ']')
					{
						i++;
						TextLabel.text = text.Substring(0, i);
						break;
					}
					i++;
				}
			}
				TextLabel.text = text.Substring(0, i);
			
			//Play sound effect when showing a character
			if(i % 3 == 0)
				InstancedMonoBehaviour<SoundManager>.Instance.GetManager("TEXT").PlayClip("text_loop", SoundManager.EFFECT_SOUND);
			
			yield return new WaitForSeconds(delayPerCharacters);
			i++;
    	}
	   TextLabel.text = text;
	   GoNext = false;
		
	 	//Wait for input after showing a DialogActionText dialogAction
		WaitingForInput = true;
	}
	
	 /// <summary>
    /// Show the next action in the currently loaded dialog tree
    /// </summary>
	public void DoNextAction()
	{
		// Both flags are reset before the step runs, so a click that ended the last line does not
		// also skip the next one.
		GoNext = false;
		WaitingForInput = false;
		currentActionIndex ++;
		if(currentActionIndex >= currentTree.Dialogs.Count)
		{
			// The tree is cleared before onFinished runs, so the callback can start another tree
			// right away.
			currentTree = null;
			//No more actions to show, end this tree
			Hide();
			
			//Invoke the OnFinished method if one was supplied in StartDialogTree
			if(onFinished != null)
				onFinished();
		}
		else
		{
			// Steps other than text and choice call back into DoNextAction, so a run of them
			// executes in one frame, nested, until a step waits.
			currentTree.Dialogs[currentActionIndex].Execute(this);
		}
		
	}
	#endregion
	
	
	
	#region UTILITY
	public bool IsDialogLocked(string treeName)
	{
		// Throws for a name that is not in DialogTrees, unlike GetTree.
		return usedLocks.Contains(DialogTrees[treeName].KeyLock);
	}
	
	public bool IsDialogLocked(DialogTree tree)
	{
		// Trees whose KeyLock is the empty string are not added to usedLocks by StartDialogTree,
		// so for them this normally returns false.
		return usedLocks.Contains(tree.KeyLock);
	}
	#endregion
}

/// <summary>
/// A step list plus two strings. KeyLock makes the tree play once when non-empty. BackupKey names
/// the DialogTrees entry shown once the lock is used, and it stays null with the first constructor.
/// </summary>
public class DialogTree
{
	public string BackupKey;
	public string KeyLock;
	public List<DialogAction> Dialogs = new List<DialogAction>();

	public DialogTree(string keyLock, params DialogAction[] text)
	{
		KeyLock = keyLock;
		Dialogs.AddRange(text);
	}
	public DialogTree(string keyLock, string backupKey, params DialogAction[] text)
	{
		BackupKey = backupKey;
		KeyLock = keyLock;
		Dialogs.AddRange(text);
	}
}

/// <summary>
/// A step in a tree. The base Execute does nothing, and a step that neither calls DoNextAction nor
/// ends with WaitingForInput leaves the tree stalled, because Update only advances in that state.
/// </summary>
public abstract class DialogAction
{
	protected DialogAction(){}
	
    /// <summary>
    /// Executes the action.
    /// </summary>
    /// <param name="currentsystem">The dialog system running this action</param>
    public virtual void Execute(DialogSystem currentsystem){
    }
}

public class DialogActionClearSpeaker : DialogAction
{
	public bool ClearLeft;
	public bool ClearRight;
	
    public DialogActionClearSpeaker(bool left, bool right){
		
		ClearLeft = left;
		ClearRight = right;
    }
	
	public override void Execute(DialogSystem currentsystem)
	{
		Debug.Log("Executing clear");
    	if(ClearLeft)
    		currentsystem.SetSpeaker(IconPos.LEFT, "empty");
		if(ClearRight)
    		currentsystem.SetSpeaker(IconPos.RIGHT, "empty");
		
		currentsystem.DoNextAction();
	}
}

public class DialogActionDialogChoice : DialogAction
{
	public string Text;
	public string ChoiceOne;
	public string ChoiceTwo;
	
	public string ChoiceOneMethod;
	public string ChoiceTwoMethod;
	
	public DialogSystem System;
    /// <summary>
    /// Parses "#Text_ChoiceOne_ChoiceTwo_MethodOne_MethodTwo", e.g. "#Open it?_Yes_No_OnYes_OnNo".
    /// Every '#' is removed and the rest is split on '_', so an underscore inside a field shifts
    /// the others, and fewer than five parts throws.
    /// </summary>
    public DialogActionDialogChoice(string data){
		
		data = data.Replace("#", string.Empty);
		string[] strings = data.Split('_');
		Text = strings[0];
		ChoiceOne = strings[1];
		ChoiceTwo = strings[2];
		ChoiceOneMethod = strings[3];
		ChoiceTwoMethod = strings[4];
    }
	
	public override void Execute(DialogSystem currentsystem)
	{
		// Kept so the choice callbacks, which run later from the menu, can resume this system.
		System = currentsystem;
		// The tree stays paused while the menu is open; it resumes only through one of the two
		// callbacks below.
		System.TemporaryHide();
		InstancedMonoBehaviour<DialogChoiceMenu>.Instance.DisplayChoice(Text, ChoiceOne, ChoiceTwo, SendMessageOneToLevelScript, SendMessageTwoToLevelScript);
	}
	
	void SendMessageOneToLevelScript()
	{
		// The chosen method name is sent to the level script with this DialogSystem as argument; a
		// missing receiver is allowed. Show then blanks both portraits before the next step runs.
		InstancedMonoBehaviour<LevelScript>.Instance.SendMessage(ChoiceOneMethod, System, SendMessageOptions.DontRequireReceiver);
		System.Show();
		System.DoNextAction();
	}
	
	void SendMessageTwoToLevelScript()
	{
		InstancedMonoBehaviour<LevelScript>.Instance.SendMessage(ChoiceTwoMethod, System, SendMessageOptions.DontRequireReceiver);
		System.Show();
		System.DoNextAction();
	}
}

public class DialogCustomAction : DialogAction
{
	public System.Action Action { get; set; }
	
	public DialogCustomAction(System.Action action)
	{
		Action = action;
	}
	
	public override void Execute(DialogSystem currentsystem)
	{
		// Runs the action and advances at once, so any delayed effect must schedule itself, as the
		// door tree does.
		if(Action != null)
			Action();
		
		currentsystem.DoNextAction();
	}
	
}


public class DialogScriptedAction : DialogAction
{
	public string Action { get; set; }
	
	public DialogScriptedAction(string action)
	{
		Action = action;
	}
	
	public override void Execute(DialogSystem currentsystem)
	{
		if(Action != null)
			InstancedMonoBehaviour<LevelScript>.Instance.SendMessage(Action, currentsystem);
		
		currentsystem.DoNextAction();
	}
	
}

public class DialogActionText : DialogAction
{
	public float DelayPerCharacters;
	public string Text;
	public string SpeakerIcon;
	public IconPos Position;
	
    public DialogActionText(string speakerIcon, string text, IconPos position, float delayPerCharacters = 0.03f){
		
		DelayPerCharacters = delayPerCharacters;
		Text = text;
		SpeakerIcon = speakerIcon;
		Position = position;
    }
	
	public override void Execute(DialogSystem currentsystem)
	{
		// Sets the speaker first so the portrait and marker change before the text starts typing;
		// DisplayText then leaves the tree waiting for input.
		currentsystem.SetSpeaker(Position, SpeakerIcon);
		currentsystem.DisplayText(Text, DelayPerCharacters);
	}
}

public class DialogPlaySound : DialogAction
{
	public DialogPlaySound(string manager, string clip, float volume = 1)
	{
		Manager = manager;
		Clip = clip;
		Volume = volume;
	}
	
	public string Manager { get; set; }
	public string Clip { get; set; }
	public float Volume { get; set; }
	
	public override void Execute(DialogSystem currentsystem)
	{
		// The clip is started and the tree moves on at once, without waiting for the clip to
		// finish.
		InstancedMonoBehaviour<SoundManager>.Instance.GetManager(Manager).PlayClip(Clip, Volume);
		currentsystem.DoNextAction();
	}
}
        
public class DialogTreeEntry
{
	public string Text;
	public string Speaker;
	public DialogTreeEntry(string speaker, string text)
	{
		Speaker = speaker;
		Text = text;
	}
}

public static class DialogIcons
{
	/// <summary>
	/// Empty string; SetSpeaker treats it as no speaker and hides both markers.
	/// </summary>
	public static readonly string EMPTY = string.Empty;
	//TALTAREN
	public static readonly string TALTAREN_AGREE = "Taltaren_portrait_1";
	public static readonly string TALTAREN_DETERMINED_POSITIVE = "Taltaren_portrait_2";
	public static readonly string TALTAREN_DETERMINED_ANGRY = "Taltaren_portrait_3";
	public static readonly string TALTAREN_CHARGE = "Taltaren_portrait_4";
	public static readonly string TALTAREN_SMUG = "Taltaren_portrait_5";
	
	//TLOBI
	public static readonly string TLOB_HAPPY = "Tlob_portrait_1";
	public static readonly string TLOB_LAUGH = "Tlob_portrait_2";
	public static readonly string TLOB_SAD = "Tlob_portrait_3";
	public static readonly string TLOB_BLUSHNG = "Tlob_portrait_4";
	public static readonly string TLOB_ATTACKING = "Tlob_portrait_5";
}

/// <summary>
/// Static trees shared by every DialogSystem. Those with a non-empty KeyLock play once per
/// usedLocks list; those with string.Empty repeat. Bracketed tags in the text are revealed whole by
/// displayText.
/// </summary>
public class Dialogs
{
	public static DialogTree CrystalDialog01 = new DialogTree("CrystalDialog01",
		new DialogActionText(DialogIcons.TALTAREN_AGREE, "Whats this?", IconPos.LEFT, 0.03f),
		new DialogActionText(DialogIcons.TLOB_HAPPY, "[00BFFF]Crystals[000000], Taltaren..", IconPos.RIGHT, 0.03f),
		new DialogActionText(DialogIcons.TALTAREN_SMUG, "They're everywhere!", IconPos.LEFT, 0.03f)	);
			
	public static DialogTree Door01WithKey = new DialogTree(string.Empty,
		new DialogActionText(DialogIcons.TLOB_HAPPY, "I think we should put the\nkey in the keypanel", IconPos.LEFT, 0.03f)
		);

	
	public static DialogTree Igor_TapIntro = new DialogTree(string.Empty,
		new DialogActionText("Igor_portrait_1", "[00940C]Great![000000]\nBe ready to click when the white\ncircle is [0000FF]inside the yellow circle", IconPos.RIGHT, 0.03f)
		);
	
	public static DialogTree Igor_AttackIntro = new DialogTree(string.Empty, 
	new DialogActionText("Igor_portrait_1", "Hi! I'm Iggy, the creator of\nLight Apprentice\n\n(Click anywhere to continue)", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "In this game, your choices and\nactions will affect the story, so\nmake sure you make the right\ndecisions.", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "You chose to [0000FF]attack[000000], so I'm\nbriefly going to teach you how\nthat works!", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "To attack a creature, all you\nhave to do is to hit the [0000FF]Attack\n[000000]button and then click on the\nenemy", IconPos.RIGHT, 0.03f)
	);
	
	public static DialogTree Igor_AvoidIntro = new DialogTree(string.Empty,
	new DialogActionText("Igor_portrait_1", "Hi! I'm Iggy, the creator of\nLight Apprentice\n\n(Click anywhere to continue)", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "In this game, your choices and\nactions will affect the story, so\nmake sure you make the right\ndecisions.", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "You chose to [0000FF]avoid[000000], so I'm briefly\ngoing to teach you how that works!", IconPos.RIGHT, 0.03f)
	);
	
	public static DialogTree Igor_AvoidIntro2 = new DialogTree(string.Empty,
	new DialogActionText("Igor_portrait_1", "The best way to avoid a creature is by [0000FF]stunning[000000] it", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "To do that, press the defend button", IconPos.RIGHT, 0.03f)
	);
	
	public static DialogTree Igor_StunFleeIntro = new DialogTree(string.Empty, 
	new DialogActionText("Igor_portrait_1", "Nice! You [0000FF]stunned[000000] the enemy!", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "When an enemy is stunned, he\nwont be able to act on his next\nturn.", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "Oh! And because you've stunned\nall your opponents, you can flee\nand still gain the same rewards as\nfighting!", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "But remember, these are the\ndecisions that shape the story!", IconPos.RIGHT, 0.03f)
	);
	
	public static DialogTree Igor_IfAttack = new DialogTree(string.Empty, 
	new DialogActionText("Igor_portrait_1", "You can also try avoiding your\nenemies by fleeing", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "The best way to avoid a creature\nis by [0000FF]stunning[000000] it", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "To do that, press the defend\nbutton", IconPos.RIGHT, 0.03f)
	);
	
	public static DialogTree Igor_IfDefend = new DialogTree(string.Empty, 
	new DialogActionText("Igor_portrait_1", "Another option you have is to\nattack your enemies. For that, all\nyou need to do is to click the [0000FF]Attack[000000]\nbutton then click the enemy.", IconPos.RIGHT, 0.03f)
	);
	
	public static DialogTree Igor_Items = new DialogTree(string.Empty, 
	new DialogActionText("Igor_portrait_1", "If you get into trouble, you can\nalso use items.", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "You can use as many items as you\nwish without ending your turn", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "But you can only bring 3 items\ninto battle!\n", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "Items can be equipped before a\nchallenge from the inventory\nmenu", IconPos.RIGHT, 0.03f)
	);
	
	public static DialogTree Igor_SpellIntroduction = new DialogTree(string.Empty, 
	new DialogActionText("Igor_portrait_1", "Now Tlob is available for you\nto command as well.", IconPos.RIGHT, 0.03f),
	new DialogActionText("Igor_portrait_1", "You can also use [0000FF]Skills\nby clicking the skills button", IconPos.RIGHT, 0.03f)
	);
	
	public static DialogTree Igor_AdventureIntro = new DialogTree("Igor_AdventureIntro",
		new DialogActionText(DialogIcons.TLOB_HAPPY, "Look, Taltaren! That door will\nprobably lead us to the exit!", IconPos.LEFT, 0.03f),
		new DialogPlaySound("UI", "choice_wrong"),
		new DialogActionText(DialogIcons.TALTAREN_DETERMINED_ANGRY, "But its locked!", IconPos.RIGHT, 0.03f),
		new DialogActionText(DialogIcons.TLOB_HAPPY, "Then lets find the key.\nMaybe up through that archway?", IconPos.LEFT, 0.03f)
		);
	
	public static DialogTree ComputerDialog = new DialogTree(string.Empty,
		new DialogActionText(string.Empty, "[FF0000]System Failure!", IconPos.LEFT, 0.03f)
		);
	
	public static DialogTree BossDialog = new DialogTree("BossDialog",
		new DialogActionText(DialogIcons.TALTAREN_DETERMINED_POSITIVE, "Whoa, that's a big one!", IconPos.LEFT, 0.03f),
		new DialogActionText(DialogIcons.TLOB_SAD, " Do you think we can get past\nit?", IconPos.LEFT, 0.03f),
		new DialogActionText(DialogIcons.TALTAREN_DETERMINED_ANGRY, " We'll have to try!", IconPos.LEFT, 0.03f)
		);
	
	public static DialogTree DoorClosesBehind = new DialogTree("Door Closes Behind",
		new DialogActionText(DialogIcons.TLOB_SAD, "Wa-wait! The door! Its closing!", IconPos.LEFT, 0.03f),
		new DialogActionText(DialogIcons.TALTAREN_DETERMINED_POSITIVE, "Lets just keep moving!", IconPos.RIGHT, 0.03f)
		);
}

public class EventMessageSystem
{
	/// <summary>
	/// One shared bus per event kind, reached through these static fields.
	/// </summary>
	public static MessageEventEventTriggerClicked MessageEventEventTriggerClicked = new MessageEventEventTriggerClicked();
	public static MessageEventChallengeFinished MessageEventChallengeFinished = new MessageEventChallengeFinished();
	public static MessageEventEventCustomEvent MessageEventEventCustomEvent = new MessageEventEventCustomEvent();
}

public class MessageEventEventTriggerClicked : MessageEventBase<EventTriggerClicked>
{
    public void Send(TriggerBase tb)
    {
        // Iterates from the end, so a handler that unregisters itself during dispatch does not
        // cause the next handler to be skipped.
        for (int i = handlers.Count - 1; i >= 0; i--)
            handlers[i](tb);
    }
}

/// <summary>
/// Keyed bus: handlers are grouped by message id, and only the list for the sent id is called.
/// </summary>
public class MessageEventEventCustomEvent
{
	protected Dictionary<string, List<CustomEvent>> handlers = new Dictionary<string, List<CustomEvent>>();
	
	public void RegisterHandler(string msg, CustomEvent t)
	{
		if(!handlers.ContainsKey(msg))
			handlers.Add(msg, new List<CustomEvent>());
		
		// Duplicates are allowed, and a handler added twice runs twice.
		handlers[msg].Add(t);
	}
	
    public void UnregisterHandler(string msg, CustomEvent t)
    {
		// Removes one matching entry, if any; an empty list is kept under its key.
		if(handlers.ContainsKey(msg))
			if(handlers[msg].Contains(t))
				handlers[msg].Remove(t);
    }
	
    public void Send(string id, params object[] data)
    {
		// Sending an id nobody registered does nothing.
		if(!handlers.ContainsKey(id))
			return;
		
		List<CustomEvent> events = handlers[id];
		
		
        // Backward order, as above, so self-removal during Send is allowed. The params array is
        // handed to each handler as is.
        for (int i = events.Count - 1; i >= 0; i--)
            events[i](data);
    }
}

public class MessageEventChallengeFinished : MessageEventBase<ChallengeFinished>
{
    public void Send(Challenge challenge, TriggerBase triggeredFrom, ChallengeOutcome outcome)
    {
        // Unlike the other two buses, this one calls handlers in registration order through
        // List.ForEach.
        handlers.ForEach((x)=>x(challenge, triggeredFrom, outcome));
    }
}

/// <summary>
/// Lazy singleton base. The first Instance read searches the scene for a T and caches it;
/// SetInstance can replace the cache.
/// </summary>
public class InstancedMonoBehaviour<T> : MonoBehaviour  where T : InstancedMonoBehaviour<T>
{

	private static T instance;
	
	public static T Instance
    {
        get{
			// The UnityEngine.Object truth test is false for a destroyed object, so a destroyed
			// instance triggers a new search.
			if(instance)
				return instance;

			// When no T exists this is null, and each later read searches the scene again.
			instance = GameObject.FindObjectOfType(typeof(T)) as T;
			
            return instance;
        }
    }
	
	public static void SetInstance(T inst)
	{
		instance = inst;
	}
	private void SetInst()
	{
		Debug.Log("Setting instance");
		SetInstance((T)this);
	}

}

/// <summary>
/// Plain handler list shared by the typed buses; subclasses add their own Send.
/// </summary>
public class MessageEventBase<T>
{
	protected List<T> handlers = new List<T>();
	
	public void RegisterHandler(T t)
	{
		// No duplicate check, so registering twice means two calls per Send.
		handlers.Add(t);
	}
	
    public void UnregisterHandler(T t)
    {
		// Removes only the first matching entry and ignores a handler that is not registered.
		handlers.Remove(t);
    }
}
