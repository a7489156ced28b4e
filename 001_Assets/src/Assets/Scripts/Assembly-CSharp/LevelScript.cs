/*
 * Serves as the shared base behaviour for level scripts. It offers typed access to the current
 * level instance, a debug GUI, and two ways to move from adventure play into a challenge. Both
 * lock adventure movement and release it from an OnFinished handler. Level and side quest
 * completion are kept as bit masks in P31Prefs. Fields tagged with SavedDataAttribute are saved,
 * loaded and deleted by reflection, either through typed P31Prefs calls or through a named method
 * taking AutoDataDelegate's int mode. The save paths write character, inventory and journal data
 * and call P31Prefs.synchronize before anything leaves the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class LevelScript : InstancedMonoBehaviour<LevelScript>
{
    #region Loading & Saving Code.

    /// <summary>
    /// Tags a field for the reflection-driven auto save and load below. UniqueName is the P31Prefs
    /// key. DataType picks the getter and setter, and only int, float, string and bool are handled.
    /// DefaultValue is assigned on load when the key is missing. Load or Save set to false skips
    /// that direction, but DeleteAllAutoKeys ignores both flags.
    /// </summary>
    public class SavedDataAttribute : System.Attribute
    {
        public SavedDataAttribute(string uniqueName, System.Type dataType, object defaultValue, bool load = true, bool save = true)
        {
            UniqueName = uniqueName;
            DataType = dataType;
            DefaultValue = defaultValue;
            Load = load;
            Save = save;
        }

        public string UniqueName { get; set; }

        public System.Type DataType { get; set; }

        public object DefaultValue { get; set; }

        public bool Load { get; set; }

        public bool Save { get; set; }
    }

    /// <summary>
    /// Passes an empty key, a null type and a null default to the base, so the tagged field is
    /// never read or written. Instead the instance method named by MethodName is bound to
    /// AutoDataDelegate and called with 0 on save, 1 on load and 2 on delete. Load and Save stay
    /// true through the base defaults.
    /// </summary>
    public class MethodSavedDataAttribute : SavedDataAttribute
    {
        public MethodSavedDataAttribute(string methodName):base(string.Empty, null, null)
        {
            MethodName = methodName;
        }

        public string MethodName { get; set; }
    }

    /// <summary>
    /// The int is the mode passed by the auto-data loops: 0 for save, 1 for load, 2 for delete.
    /// </summary>
    public delegate void AutoDataDelegate(int type);

    #endregion

    /// <summary>
    /// True only when running in the editor while Right Shift is held; it gates the debug GUI in
    /// OnGUI.
    /// </summary>
    public static bool TriggerCheating
    {
        get { return Application.isEditor && Input.GetKey(KeyCode.RightShift); }
    }


    /// <summary>
    /// True when the current instance is a SceneScript_C1_P1 whose TutorialAttackActive is set.
    /// </summary>
    public static bool UseTutorialAttack
    {
        get
        {
            return IsScript<SceneScript_C1_P1>() &&
                   GetScript<SceneScript_C1_P1>().TutorialAttackActive;
        }
    }

    public BoomShake Boomshake;

    public static bool IsAvailable
    {
        get
        {
            // GetScript compares exact runtime types, so this is true only when Instance is
            // exactly a LevelScript and not a derived level script.
            return (GetScript<LevelScript>() != null);
        }
    }

    /// <summary>
    /// Matches the exact runtime type, not subclasses. If Instance is a
    /// SceneScript_C1_10Challenges, GetScript&lt;SideQuestLevelScript&gt;() returns null even
    /// though the class derives from it.
    /// </summary>
    public static T GetScript<T>() where T : LevelScript
    {
        if (Instance == null || (typeof (T) != Instance.GetType()))
            return null;
        return (T) Instance;
    }

    public static bool IsScript<T>() where T : LevelScript
    {
        // Uses `is`, so unlike GetScript a derived type also matches.
        return Instance is T;
    }

    private void OnGUI()
    {
        // The debug panel appears only in debug builds with TriggerCheating. The three challenge
        // buttons each end the first challenge that is started, accepting input and not completed,
        // and do nothing if there is none.
        if (Debug.isDebugBuild && TriggerCheating)
        {
            // in-game text indicator that displays the current language:
            if (FindObjectOfType(typeof(LocalizationData)))
            {
                GUILayout.Label(LocalizationData.CurrentLanguage);
            }

            if (GUILayout.Button("Add Healing Potion"))
                PlayerInventory.Instance.AddItem(new HealingPotion());
			if(GUILayout.Button("Test Function"))
			{
				PlayerTeam.Instance.Taltaren.AdditionalAbilities.Add("TALTAREN_SUMMON_SWORD");
				PlayerTeam.Instance.Taltaren.AdditionalAbilities.Add("PROTECT");
			}
            if (GUILayout.Button("Add Revive Potion"))
                PlayerInventory.Instance.AddItem(new RevivePotion());
            if (GUILayout.Button("Add Warrior Trait Point"))
                PlayerTeam.Instance.GiveTraitToRelevantCharacter(Trait.TraitType.Warrior);
            if (GUILayout.Button("Add Pascifist Trait Point"))
                PlayerTeam.Instance.GiveTraitToRelevantCharacter(Trait.TraitType.Pascifist);
            if (GUILayout.Button("Give Spirit"))
                PlayerInventory.Instance.GainSpirit(10);
            if (GUILayout.Button("Win Challenge"))
            {
                UpdatedCombatChallenge first = FindObjectsOfType<UpdatedCombatChallenge>()
                    .FirstOrDefault(z => z.IsStarted && z.InputEnabled && !z.HasBeenCompleted);
                if(first!=null)
                    first.EndChallenge(ChallengeOutcome.PLAYER_WIN);
            }
            if (GUILayout.Button("Lose Challenge"))
            {
                UpdatedCombatChallenge first = FindObjectsOfType<UpdatedCombatChallenge>()
                    .FirstOrDefault(z => z.IsStarted && z.InputEnabled && !z.HasBeenCompleted);
				if (first != null)
                    first.EndChallenge(ChallengeOutcome.PLAYER_LOSS);
            }
            if (GUILayout.Button("Flee Challenge"))
            {
                UpdatedCombatChallenge first = FindObjectsOfType<UpdatedCombatChallenge>()
                    .FirstOrDefault(z => z.IsStarted && z.InputEnabled && !z.HasBeenCompleted);
                if(first!=null)
                    first.EndChallenge(ChallengeOutcome.PLAYER_FLEE);
            }
        }
    }

    /// <summary>
    /// Shakes the comic camera and plays the Boomshake coroutine if one is assigned. It calls
    /// e.Finish() in every case, whether or not Boomshake is set.
    /// </summary>
    private void BoomShake(CustomCodeEvent e)
    {
        ComicCamera.Instance.CameraShake(1f, 0.1f);
        
        if(Boomshake)
            StartCoroutine(Boomshake.BoomShakeAnim());
        e.Finish();
    }
    
    /// <summary>
    /// Optional callback; ReplayButtonClicked invokes it only when something has subscribed.
    /// </summary>
    public System.Action ReplayButtonPressed;

    public void ReplayButtonClicked()
    {
        if (ReplayButtonPressed != null)
            ReplayButtonPressed();
    }

    protected void StartComicChallenge(string cName, bool isInstant)
    {
        // GameObject.Find returns null for an unknown or inactive name, so cName must name an
        // active object that carries a Challenge component.
        Challenge c = GameObject.Find(cName).GetComponent<Challenge>();

        if (!c.HasBeenCompleted)
            c.StartChallenge(isInstant);
    }
    
    /// <summary>
    /// Set true after the blackout fade in StartNewAdventureChallenge starts the challenge, and
    /// cleared after the outcome fade.
    /// </summary>
    public bool IsAdventureChallengePlaying;
    public GameObject AdventureModeChallengeBlackout;
    public GameObject AdventureModeChallengeBorder;

    public Camera AdventureModeChallengeOverlayCamera;

    public GameObject AdventureCombatWinOverlay;
    public GameObject AdventureCombatLoseOverlay;

    /// <summary>
    /// Returns early if the challenge is already started or movement is locked. Otherwise it locks
    /// movement and plays a sound, then fades the blackout in over 1s. At that point it fades out,
    /// starts the challenge instantly, sets IsAdventureChallengePlaying and shows the border. On
    /// finish a second fade runs outcomeHandler.
    /// </summary>
    public static void StartNewAdventureChallenge(Challenge to, System.Action<Challenge, ChallengeOutcome> outcomeHandler=null)
    {
        Debug.Log("Starting  " + to + " " + to.IsStarted);
        if (to.IsStarted)
            return;

        if (ComicInputHandler.Instance.IsLocked(ComicInputHandler.LockType.ADVENTURE_MOVEMENT))
            return;

        ComicInputHandler.Instance.Lock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);

        SoundManager.PlaySound("UI", "retry", SoundManager.EFFECT_SOUND);

        Instance.AdventureModeChallengeBlackout.FadeIn(delegate
        {
            Instance.AdventureModeChallengeBlackout.FadeOut();
            to.StartChallenge(true);

            Instance.IsAdventureChallengePlaying = true;
            Instance.AdventureModeChallengeBorder.SetActive(true);
        }, 1f);

        // Declared as null first so the lambda can name itself when unsubscribing.
        ChallengeFinishedDelegate finished = null;
        finished = (challenge, outcome) =>
        {
            // After a loss the handler stays subscribed, and the border and movement lock are
            // kept. The next finish of the same challenge therefore runs this again; only a win or
            // a flee unsubscribes and unlocks.
            if (outcome != ChallengeOutcome.PLAYER_LOSS)
                challenge.OnFinished -= finished;

            Instance.AdventureModeChallengeBlackout.FadeIn(delegate
            {
                var temp = outcomeHandler;
                Instance.AdventureModeChallengeBlackout.FadeOut();
                challenge.SetCameraEnabled(false);

                Instance.IsAdventureChallengePlaying = false;

                if(outcome!=ChallengeOutcome.PLAYER_LOSS)
                {
                    Instance.AdventureModeChallengeBorder.SetActive(false);
                    ComicInputHandler.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);    
                }

                if (temp != null)
                    temp(challenge, outcome);
            }, 1f);
        };
        to.OnFinished += finished;
    }

    /// <summary>
    /// Unlike StartNewAdventureChallenge there is no blackout fade. This disables the adventure's
    /// camera, records the adventure in StartedFromAdventure and starts the challenge instantly.
    /// The wrapper always unsubscribes and unlocks movement. On a loss neither the named objects
    /// nor onFinished are touched.
    /// </summary>
    public static void StartAdventureToChallenge(Adventure from, Challenge to, ChallengeFinishedDelegate onFinished=null, params string[] objectsToDisableOnFinished)
    {
        Debug.Log("Starting  " + to + " " + to.IsStarted);
        if (to.IsStarted)
            return;

        if (ComicInputHandler.Instance.IsLocked(ComicInputHandler.LockType.ADVENTURE_MOVEMENT))
            return;

        ComicInputHandler.Instance.Lock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);

        ChallengeFinishedDelegate wrapper = null;
        wrapper = (challenge, outcome) =>
        {
            Debug.Log("Finished " + to);
            challenge.OnFinished -= wrapper;
            ComicInputHandler.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);
            if (outcome == ChallengeOutcome.PLAYER_WIN)
            {
                // On a win each named object found by GameObject.Find is deactivated; names not
                // found are skipped.
                foreach (var s in objectsToDisableOnFinished)
                {
                    GameObject first = GameObject.Find(s);
                    if (first) first.SetActive(false);
                }
                if (onFinished != null)
                    onFinished(challenge, outcome);
            }
            if (outcome == ChallengeOutcome.PLAYER_FLEE)
            {
                // On a flee the named objects stay active. Their child combat entities are stunned
                // for 100 and set idle, and their child triggers are disabled, so they can no
                // longer start anything.
                foreach (var s in objectsToDisableOnFinished)
                {
                    GameObject first = GameObject.Find(s);
                    if (first)
                    {
                        CombatChallengeEntity[] enemies = first.GetComponentsInChildren<CombatChallengeEntity>();
                        foreach (var entity in enemies)
                        {
                            entity.Stun(100);
                            entity.PlayIdleAnimation(false, 0.1f, true);
                        }
                        TriggerBase[] triggers = first.GetComponentsInChildren<TriggerBase>();
                        foreach (var trigger in triggers)
                            trigger.Enabled = false;
                    }
                }
                if (onFinished != null)
                    onFinished(challenge, outcome);
            }
        };
        to.OnFinished += wrapper;

        to.StartedFromAdventure = from;
        from.Camera.enabled = false;
        to.StartChallenge(true);
    }

    /// <summary>
    /// level is a bit mask and a missing key counts as 0. With LevelsCompleted = 5 (binary 101),
    /// HasCompletedLevel(4) is true and HasCompletedLevel(2) is false. A mask of 0 always returns
    /// true.
    /// </summary>
    public static bool HasCompletedLevel(int level)
    {
        int levels = 0;
        if (P31Prefs.hasKey("LevelsCompleted"))
            levels = P31Prefs.getInt("LevelsCompleted");

        return (levels & level) == level;
    }

    /// <summary>
    /// ORs the mask into the stored value, so 5 | 2 = 7. It does not call synchronize; the callers
    /// here do that afterwards.
    /// </summary>
    public static void SetLevelCompleted(int level)
    {
        int levels = 0;
        if (P31Prefs.hasKey("LevelsCompleted"))
            levels = P31Prefs.getInt("LevelsCompleted");

        levels |= level;
        P31Prefs.setInt("LevelsCompleted", levels);
    }

    /// <summary>
    /// Same bit-mask scheme as HasCompletedLevel, under a separate key.
    /// </summary>
    public static bool HasCompletedSideQuest(int sideQuestId)
    {
        int sideQuests = 0;
        if (P31Prefs.hasKey("SideQuestsCompleted"))
            sideQuests = P31Prefs.getInt("SideQuestsCompleted");

        return (sideQuests & sideQuestId) == sideQuestId;
    }

    /// <summary>
    /// ORs sideQuestId into the stored mask without synchronizing; SaveReturnToChapterSelection
    /// flushes afterwards.
    /// </summary>
    public static void SetSideQuestCompleted(int sideQuestId)
    {
        int sideQuests = 0;
        if (P31Prefs.hasKey("SideQuestsCompleted"))
            sideQuests = P31Prefs.getInt("SideQuestsCompleted");

        sideQuests |= sideQuestId;
        P31Prefs.setInt("SideQuestsCompleted", sideQuests);
    }

    public void LoadCharacterData()
    {
        foreach (PlayerCharacter pc in PlayerTeam.Instance.GetAllCharacters())
            pc.LoadLevelData();
    }

    public virtual void SpeechFinished(SpeechBubbleScript speechBubbleScript)
    {
    }

    public virtual void NamedTriggerClicked(TriggerBase triggerBase)
    {
    }

    /// <summary>
    /// Must be run through StartCoroutine; it waits delay seconds, then adds the item to the
    /// inventory.
    /// </summary>
    protected IEnumerator GiveItem(float delay, Item item, string message)
    {
        yield return new WaitForSeconds(delay);

        PlayerInventory.Instance.AddItem(item);
    }

    /// <summary>
    /// Loads every team character, then the journal and inventory, then SavedObjectsState if the
    /// scene has one. Auto-tagged fields are not loaded here.
    /// </summary>
    protected virtual void LoadLevelData()
    {
        LoadCharacterData();

        Journal.Instance.LoadLevelData();

        PlayerInventory.Instance.LoadLevelData();

        var sos = FindObjectOfType(typeof(SavedObjectsState)) as SavedObjectsState;
        if (sos)
            sos.LoadData();
    }

    protected virtual void SaveLevelData()
    {
        // Only the characters named Taltaren and Tlob are saved, whereas loading walks every
        // character.
        var pc = PlayerTeam.Instance.GetCharacter("Taltaren");
        pc.SaveLevelData();

        var tlob = PlayerTeam.Instance.GetCharacter("Tlob");
        tlob.SaveLevelData();

        PlayerInventory.Instance.SaveLevelData();

        Journal.Instance.SaveLevelData();

        var sos = FindObjectOfType(typeof(SavedObjectsState)) as SavedObjectsState;
        if (sos)
            sos.SaveData();

        // Writes the auto-tagged fields after the object state, and the final synchronize flushes
        // everything together.
        SaveAutoData();

        P31Prefs.synchronize();
    }

    /// <summary>
    /// Zero or negative arguments skip the matching completion flag. Unlike SaveLevelData, this
    /// does not save SavedObjectsState or auto fields. Synchronize runs before the chapter
    /// selection scene loads, so the writes are flushed first.
    /// </summary>
    protected virtual void SaveReturnToChapterSelection(int levelCompleted = 0, int sideQuestCompleted = 0)
    {
        var pc = PlayerTeam.Instance.GetCharacter("Taltaren");
        pc.SaveLevelData();

        var tlob = PlayerTeam.Instance.GetCharacter("Tlob");
        tlob.SaveLevelData();

        PlayerInventory.Instance.SaveLevelData();
        Journal.Instance.SaveLevelData();
        
        if(levelCompleted>0)
            SetLevelCompleted(levelCompleted);
        if (sideQuestCompleted > 0)
            SetSideQuestCompleted(sideQuestCompleted);

        P31Prefs.synchronize();

        Application.LoadLevel("mgIpadPlayable_ChapterSelection");
    }
    

    protected virtual void SaveChapterPartReturnToChapterSelection(string levelCompleted)
    {
        // int.Parse throws FormatException on non-numeric text. The parsed value is used as a bit
        // mask, so "4" marks bit 2.
        int levelChapter = int.Parse(levelCompleted);


        var pc = PlayerTeam.Instance.GetCharacter("Taltaren");
        pc.SaveLevelData();

        var tlob = PlayerTeam.Instance.GetCharacter("Tlob");
        tlob.SaveLevelData();

        PlayerInventory.Instance.SaveLevelData();
        Journal.Instance.SaveLevelData();
        
        if(levelChapter>0)
            SetLevelCompleted(levelChapter);

        P31Prefs.synchronize();

        Application.LoadLevel("mgIpadPlayable_ChapterSelection");
    }


    /// <summary>
    /// Only Taltaren receives points: a win gives +1 Warrior, a flee gives +1 Pascifist, a loss
    /// gives nothing, and any other value throws.
    /// </summary>
    public static void GiveOutcomeTraits(ChallengeOutcome outcome)
    {
		PlayerCharacter hero = PlayerTeam.Instance.GetCharacter("Taltaren");
        switch (outcome)
        {
            case ChallengeOutcome.PLAYER_WIN:
				hero.AddPointToTrait(Trait.TraitType.Warrior, 1);
                break;
            case ChallengeOutcome.PLAYER_LOSS:
                break;
            case ChallengeOutcome.PLAYER_FLEE:
				hero.AddPointToTrait(Trait.TraitType.Pascifist, 1);
                break;
            default:
                throw new System.ArgumentOutOfRangeException("outcome");
        }
    }

    private void OnApplicationQuit()
    {
        // Outside the editor, auto-tagged fields are saved and flushed when the application quits.
        if (Application.isEditor == false)
        {
            SaveAutoData();
            P31Prefs.synchronize();
        }
    }


    public virtual void Update()
    {
        // Debug hotkeys: Q saves, W loads and E deletes the auto-tagged data.
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Q))
        {
            SaveAutoData();
        }

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.W))
        {
            LoadAutoData();
        }

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.E))
        {
            DeleteAllAutoKeys();
        }


    }



    public void TestValue2(int type)
    {
        
    }


    public void SaveAutoData()
    {
        Debug.Log("Saving auto data");

        // GetFields on the runtime type includes public and non-public instance fields, but it
        // does not return private fields declared on base classes. Attributes are looked up with
        // inherit set to true.
        foreach (var f in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            var attributes = f.GetCustomAttributes(typeof(SavedDataAttribute), true);
            foreach (var attribute in attributes)
            {
                MethodSavedDataAttribute msda = attribute as MethodSavedDataAttribute;

                if (msda != null && msda.Save)
                {
					// throwOnBindFailure is true, so a MethodName that does not match
					// AutoDataDelegate throws instead of returning null.
					AutoDataDelegate del = (AutoDataDelegate)System.Delegate.CreateDelegate(typeof(AutoDataDelegate), this, msda.MethodName, true);
					if (del != null)
                    {
                        del(0);
                    }
                    
                }
                else
                {
                    // A MethodSavedDataAttribute with Save false also lands here. Its Save is
                    // still false, so nothing is written.
                    SavedDataAttribute sda = attribute as SavedDataAttribute;

                    if (sda != null && sda.Save)
                    {

                        Debug.Log("Saving data for " + sda.UniqueName);


                        SetData(f.GetValue(this), sda.DataType, sda.UniqueName);
                    }
                }
            }
        }
        P31Prefs.synchronize();
    }


    public void LoadAutoData()
    {
        Debug.Log("Loading auto data");

        // Same field scan as SaveAutoData. A method-tagged field gets mode 1, and a value-tagged
        // field with Load set is read from P31Prefs.
        foreach (var f in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            var attributes = f.GetCustomAttributes(typeof(SavedDataAttribute), true);
            foreach (var attribute in attributes)
            {
                MethodSavedDataAttribute msda = attribute as MethodSavedDataAttribute;

                if (msda != null && msda.Load)
                {
					AutoDataDelegate del = (AutoDataDelegate)System.Delegate.CreateDelegate(typeof(AutoDataDelegate), this, msda.MethodName, true);
					if (del != null)
                    {
                        del(1);   
                    }
                }
                else
                {
                    Debug.Log(attribute);
                    SavedDataAttribute sda = attribute as SavedDataAttribute;
                    if (sda != null && sda.Load)
                    {
                        object data = null;
                        // When the key is missing or DataType is unsupported, DefaultValue is
                        // assigned instead. For example, an int field with no key and DefaultValue
                        // 3 becomes 3.
                        if (GetData(out data, sda.DataType, sda.UniqueName))
                        {
                            Debug.Log("Loading saved data for: " + sda.UniqueName + " " + data);
                            f.SetValue(this, data);
                        }
                        else
                        {
                            Debug.Log("No saved value found for " + sda.UniqueName + " using: " + sda.DefaultValue);
                            f.SetValue(this, sda.DefaultValue);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    ///  Delete all saved keys across the entire level
    /// </summary>
    public void DeleteAllAutoKeys()
    {
        // Runs method-tagged handlers with mode 2 and removes every value key, regardless of the
        // Load and Save flags.
        foreach (var f in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            var attributes = f.GetCustomAttributes(typeof(SavedDataAttribute), true);
            foreach (var attribute in attributes)
            {
                MethodSavedDataAttribute msda = attribute as MethodSavedDataAttribute;

                if (msda != null)
                {
					AutoDataDelegate del = (AutoDataDelegate)System.Delegate.CreateDelegate(typeof(AutoDataDelegate), this, msda.MethodName, true);
					if (del != null)
                    {
                        del(2);
                    }
                }
                else
                {
                    SavedDataAttribute sda = attribute as SavedDataAttribute;
                    if (sda != null)
                    {
                        if (P31Prefs.hasKey(sda.UniqueName))
                            P31Prefs.removeObjectForKey(sda.UniqueName);
                    }
                }
            }
        }
        P31Prefs.synchronize();
    }


    #region Helper methods for saving auto data

    /// <summary>
    /// Returns true only when the key exists and t is int, float, string or bool. Any other type
    /// returns false with data null.
    /// </summary>
    private bool GetData(out object data, System.Type t, string key)
    {
        data = null;
        if (P31Prefs.hasKey(key))
        {
            if (t == typeof(int))
            {
                data = P31Prefs.getInt(key);
                return true;
            }
            else if (t == typeof(float))
            {
                data = P31Prefs.getFloat(key);
                return true;
            }
            else if (t == typeof(string))
            {
                data = P31Prefs.getString(key);
                return true;
            }
            else if (t == typeof(bool))
            {
                data = P31Prefs.getBool(key);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unsupported types are only logged. The unboxing casts need the boxed value to be exactly t,
    /// so a float field declared as int throws InvalidCastException.
    /// </summary>
    private void SetData(object data, System.Type t, string key)
    {
        if (t == typeof(int))
        {
            Debug.Log("Saving int "+key);
            P31Prefs.setInt(key, (int)data);
        }
        else if (t == typeof(string))
        {
            Debug.Log("Saving s "+key);
            P31Prefs.setString(key, (string)data);
        }
        else if (t == typeof(float))
        {
            Debug.Log("Saving f " + key);
            P31Prefs.setFloat(key, (float)data);
        }
        else if (t == typeof(bool))
        {
            Debug.Log("Saving b " + key);
            P31Prefs.setBool(key, (bool)data);
        }
        else
        {
            Debug.Log("FAILED TO SAVE");
        }
    }

    #endregion


    protected void StartComicEvent(string cName)
    {
        // The named object must exist and carry a ComicPanelEventCollection, otherwise a
        // NullReferenceException follows.
        GameObject c = GameObject.Find(cName);

        var events = c.GetComponent<ComicPanelEventCollection>();
        events.Create();
    }

    protected void StopComicEvent(string cName)
    {
        GameObject c = GameObject.Find(cName);

        var events = c.GetComponent<ComicPanelEventCollection>();
        events.Stop();
    }

    #region Events

    /// <summary>
    /// Adds the points directly to c. Only Warrior and Pascifist get a label; other types show an
    /// empty one. iconParent is not null-checked here, unlike in the other overload.
    /// </summary>
    public static void GiveTraitsWithIcon(PlayerCharacter c, Trait.TraitType type, int amount, Transform iconParent)
    {
        c.AddPointToTrait(type, amount);
        string message = string.Empty;
        switch (type)
        {
            case Trait.TraitType.Warrior:
                message = "+"+amount+" Warrior";
                break;
            case Trait.TraitType.Pascifist:
                message = "+" + amount + " Pascifist";
                break;
            default:
                break;
        }
        CreateTraitsIcon(iconParent,message);
    }

    public static void GiveTraitsWithIcon(Trait.TraitType type, int amount, Transform iconParent)
    {
        // Each point goes through GiveTraitToRelevantCharacter, so amount 3 means three calls and
        // the label "+3 Warrior".
        for (int i = 0; i < amount; i++)
        {
            PlayerTeam.Instance.GiveTraitToRelevantCharacter(type);
        }
        string message = string.Empty;
        switch (type)
        {
            case Trait.TraitType.Warrior:
                message = "+" + amount + " Warrior";
                break;
            case Trait.TraitType.Pascifist:
                message = "+" + amount + " Pascifist";
                break;
            default:
                break;
        }
        // A null parent skips the icon but keeps the points already given.
        if (iconParent != null)
        {
            CreateTraitsIcon(iconParent, message);
        }
    }

    /// <summary>
    /// Creates TraitsPrefab under iconParent at the local origin, sets its label and resets its
    /// scale to 1. DisplayComic runs after 0.5s. It needs both Instance and iconParent to be
    /// non-null.
    /// </summary>
    public static void CreateTraitsIcon(Transform iconParent, string message = "")
    {
        var traitsIcon = LAHelpers.Instantiate(Instance, Instance.TraitsPrefab, iconParent.gameObject, Vector3.zero);
        traitsIcon.AmountLabel.text = message;
        traitsIcon.transform.localScale = Vector3.one;
        LAHelpers.ExecuteIn(0.5f, traitsIcon.DisplayComic, null);
    }

    public static void CreateTraitsIconForAdventure(Transform iconParent)
    {
        // Same as CreateTraitsIcon but sets no label and calls DisplayAdventure instead.
        var traitsIcon = LAHelpers.Instantiate(Instance, Instance.TraitsPrefab, iconParent.gameObject, Vector3.zero);
        LAHelpers.ExecuteIn(0.5f, traitsIcon.DisplayAdventure, null);
    }

    /// <summary>
    /// The prefab both icon helpers read through Instance.
    /// </summary>
    public TraitsGainedIcon TraitsPrefab;

    #endregion
}
