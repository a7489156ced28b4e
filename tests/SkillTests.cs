/*
 * Tests skills, potions, the shadow-minion and shadow-boss fights, and the ten-challenge gauntlet
 * by building a fight, driving it with taps on entities and wheel buttons, and asserting health,
 * stats, buffs, target marks and saved prefs. Build registers the spell abilities, the slime's
 * poison and the item ability, then applies each test's own setup. Learn adds skill ids to a
 * PlayerTeam character; every test that uses it does so before Begin, and CurrentSpirit is set
 * only after Begin. Cast and UseItem open a wheel menu, tap a button and an optional target, then
 * wait until the challenge has finished the action, so assertions read settled state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public partial class FightTests
{
    // Skills, potions, boss fights and the side-quest gauntlet (J19, J20, J24, J25) in the fights of FightTests.
    public class SkillTests : GameTest
    {
        /// <summary>
        /// Each combines a side with ALIVE, so a fallen entity is never a valid target: in the
        /// targeting test, once Tlob is knocked out, cheer (Friends | SELF) marks only Taltaren.
        /// </summary>
        const TargetingType Foes = TargetingType.ENEMY | TargetingType.ALIVE, Friends = TargetingType.FRIENDLY | TargetingType.ALIVE;

        static T Skill<T>(Fight f, string id, TargetingType targets, int cost, int count = 1) where T : Ability
        {
            // The count argument is passed on unchanged; the two summon skills use 0 and every
            // other skill uses 1.
            T a = Ability<T>(f, id, targets, count);
            // Grouping as SPELLS is what puts a skill in the spells menu. DEFEND is learned in the
            // first test but is never built as a spell here, and it is never listed.
            a.Group = AbilityGroup.SPELLS;
            // The cost appears as the button label and is checked against CurrentSpirit: with
            // spirit 2, the summon (cost 2) is shown white and cheer (cost 3) red.
            a.spiritCost = cost;
            a.LocalizationIdentifier = string.Empty;
            return a;
        }

        // A fight of FightTests, no flee, whose AbilityData holds the skills of the comic, the slime's poison and the item ability.
        static Fight Build<TLevel>(Action<Fight> setup = null, Type challenge = null) where TLevel : LevelScript
        {
            // CanFlee is cleared before anything else, so these fights can only end in a win or a
            // loss.
            return BuildFight<TLevel>(x =>
            {
                x.Challenge.CanFlee = false;
                // Both summons target SELF, so Cast taps no target for them and the spell runs as
                // soon as its button is tapped.
                Skill<SummonSwordAbility>(x, "TALTAREN_SUMMON_SWORD", TargetingType.SELF, 2, 0).EffectPrefab = Engine.Prefab("SwordEffect");
                Skill<SummonShieldAbility>(x, "TALTAREN_SUMMON_SHIELD", TargetingType.SELF, 2, 0);
                Skill<CleaveAbility>(x, "TALTAREN_SWORD_CLEAVE", Foes, 1);
                Skill<ShieldBash>(x, "TALTAREN_SHIELD_BASH", Foes, 1);
                Skill<CheerAbility>(x, "TALTAREN_CHEER", Friends | TargetingType.SELF, 3).CheerReceiveParticles = Engine.Prefab("Cheer");
                Skill<ProtectAbility>(x, "PROTECT", Friends, 1);
                Skill<HitWeakspotAbility>(x, "HIT_WEAKSPOT", Foes, 1);
                // TLOB_HEAL is looked up rather than created, so it exists before this callback
                // runs and is only moved into the spells group.
                x.Abilities.GetAbility("TLOB_HEAL").Group = AbilityGroup.SPELLS;
                x.Abilities.GetAbility("TLOB_HEAL").LocalizationIdentifier = string.Empty;
                Skill<BurstAbility>(x, "TLOB_BURST", Foes, 2).BurstEffect = Engine.Prefab("Burst");
                // The goo shield prefab gets a GooShieldScript, a renderer and an animation with
                // an "Exist" clip. The cheer test reads this script back through
                // TlobShieldBuff.ShieldParticle and checks that it is gone about 2.1 s after the
                // buff ends.
                GameObject goo = Engine.Prefab("GooShield");
                GooShieldScript shield = goo.AddComponent<GooShieldScript>();
                shield.Renderer = goo.AddComponent<MeshRenderer>();
                shield.Animation = goo.AddComponent<Animation>();
                shield.Animation.AddClip(new AnimationClip { name = "Exist" }, "Exist");
                Skill<ShieldAbility>(x, "TLOB_SHIELD", Friends | TargetingType.SELF, 1).ShieldParticle = goo;
                // Made with Ability rather than Skill, so it has no spell group or spirit cost;
                // only the slime AI uses it, in the poison test.
                Ability<PoisonousSlimeAttack>(x, "SLIME_POISON", Foes);
                // The potion tests drive this ability through the items menu rather than the
                // spells menu.
                Ability<ItemAbility>(x, "ITEM", Friends).ParticleEffects = new List<GameObject> { Engine.Prefab("Green"), Engine.Prefab("Purple") };
                // The setup runs last, so a test can override anything configured above, such as
                // the slime's defense or Tlob's AI.
                if (setup != null)
                    setup(x);
            }, challenge);
        }

        static Fight Build(Action<Fight> setup = null, Type challenge = null)
        {
            // Uses plain LevelScript for every test except the gauntlet, which passes its own
            // scene script.
            return Build<LevelScript>(setup, challenge);
        }

        static void Learn(PlayerCharacter pc, params string[] skills)
        {
            // Ids are appended as given, so their order is the order in which the spells menu
            // lists the learned skills.
            pc.AdditionalAbilities.AddRange(skills);
        }

        // A foe under parent that attacks Taltaren; a shadow minion's object is named apart from its Name.
        static T Foe<T>(GameObject parent, string name, float x) where T : UpdatedCombatChallengeEntity
        {
            // The object name carries the x position, so two foes sharing a Name still have
            // distinct objects. Name keeps the plain text that Marked reports.
            T e = Entity<T>(parent, name + x, x, false);
            e.Name = name;
            DefaultCombatAI ai = e.gameObject.AddComponent<DefaultCombatAI>();
            // An empty skill list with a chance of 1 sets the foe up to attack Taltaren; the boss
            // test has Taltaren blocking the placed minion's hit.
            ai.SkillData = new List<DefaultCombatAI.AISkillData>();
            ai.ChanceToAttackTaltarenOutsideOfTutorial = 1f;
            // The AI only takes effect once it is assigned to the entity; until then the component
            // is just attached.
            e.CombatChallengeAI = ai;
            return e;
        }

        static UpdatedCombatChallengeEntity_SummonedShadowMinion Minion(GameObject parent, float x)
        {
            // Every minion carries the same Name, "Shadow Minion", so only its object name and x
            // position tell minions apart.
            return Foe<UpdatedCombatChallengeEntity_SummonedShadowMinion>(parent, "Shadow Minion", x);
        }

        // Opens the caster's spells menu (taps the caster, then the skill button of the wheel).
        static void OpenSpells(Fight f, UpdatedCombatChallengeEntity caster)
        {
            Engine.Tap(caster.gameObject);
            Press(f, "UPPER_1");
            // Gives the menu 0.2 s of game time before its buttons are read or tapped.
            Engine.Run(0.2f);
        }

        static List<ActionWheelButton> Listed(Fight f)
        {
            // Buttons parked at an x of -999 or less are dropped, so only the buttons on show are
            // returned, in wheel order. In the first test, four learned ids give only two listed
            // buttons.
            return f.Wheel.SpellButtons.Where(b => b.transform.localPosition.x > -999).ToList();
        }

        // The caster casts a skill through the spells menu on a target (if it needs one); waits until it is done.
        static void Cast(Fight f, UpdatedCombatChallengeEntity caster, string id, UpdatedCombatChallengeEntity target = null)
        {
            OpenSpells(f, caster);
            // First throws when the id is not on show, so casting an unaffordable or locked skill
            // fails the test here rather than silently doing nothing.
            Engine.Tap(Listed(f).First(b => b.Data == id).gameObject);
            if (target != null)
                Engine.Tap(target.gameObject);
            // The wait is capped at 10 and asserted, so an action that never completes fails the
            // test instead of hanging it.
            Assert.True(Engine.RunUntil(() => !f.Challenge.IsExecutingAction, 10));
        }

        // Taltaren uses the potion of an equipped slot through the items menu on a target (if it needs one).
        static void UseItem(Fight f, int slot, UpdatedCombatChallengeEntity target = null)
        {
            Engine.Tap(f.Taltaren.gameObject);
            Press(f, "ITEMS");
            // The slot number picks the button directly, so slot 0 is the first item that Equip
            // equipped.
            Press(f, "UPPER_" + slot);
            if (target != null)
                Engine.Tap(target.gameObject);
            Assert.True(Engine.RunUntil(() => !f.Challenge.IsExecutingAction, 10));
        }

        static string Marked(Fight f)
        {
            // Names of the marked entities, joined with single spaces in CombatChallengeEntities
            // order. It is empty when nothing is marked, as with the revive potion and no fallen
            // friend.
            return string.Join(" ", f.Challenge.CombatChallengeEntities.Where(e => e.TargetIndicator.activeSelf).Select(e => e.Name));
        }

        static void Equip(Fight f, params Item[] items)
        {
            foreach (Item item in items)
            {
                // Each item is added with its whole stack and then equipped, so its position in
                // the argument list decides its wheel slot.
                f.Inventory.AddItem(item, item.StackCount);
                f.Inventory.TryEquipItem(item);
            }
        }

        [Fact]
        public void TheSpellsMenuListsTheLearnedSkillsAtHandWithTheirCostRefusesWhatSpiritCannotPayAndSummonsTheSword()
        {
            InfoBox info = null;
            Fight f = Build(x =>
            {
                // The info box gets its panel and label here, so the refusal of a skill that
                // spirit cannot pay for can be checked through IsDisplaying.
                info = Add<InfoBox>("InfoBox", x.Ui);
                info.Panel = info.gameObject.AddComponent<UIPanel>();
                info.Label = Add<UILabel>("Label", info.gameObject);
            });
            Learn(PlayerTeam.Instance.Taltaren, "TALTAREN_SUMMON_SWORD", "TALTAREN_SWORD_CLEAVE", "DEFEND", "TALTAREN_CHEER");
            Begin(f);
            // Spirit 2 is exactly the summon's cost and one short of cheer's, which splits the two
            // listed buttons into payable and refused.
            f.Inventory.CurrentSpirit = 2;
            OpenSpells(f, f.Taltaren);
            Assert.Equal("SPELLS", f.Wheel.MenuState);
            Assert.Equal(new[] { "TALTAREN_SUMMON_SWORD", "TALTAREN_CHEER" }, Listed(f).Select(b => b.Data));
            Assert.Equal(new[] { "2", "3" }, Listed(f).Select(b => b.GetComponentInChildren<UILabel>().text));
            Assert.Equal(new[] { Color.white, Color.red }, Listed(f).Select(b => b.GetComponentInChildren<UILabel>().color));

            // Tapping the refused cheer shows the info box but starts no action and marks no
            // target.
            Engine.Tap(Listed(f)[1].gameObject);
            Assert.True(info.IsDisplaying);                        // "not enough spirit"
            Assert.False(f.Challenge.IsExecutingAction);
            Assert.False(f.Slime.TargetIndicator.activeSelf);

            Engine.Tap(Listed(f)[0].gameObject);
            // Paying 2 from 2 leaves 0. The summon also uses up Taltaren's turn (ActionsLeft 0)
            // and raises Strength to 20 and Speed to 10.
            Assert.Equal(0, f.Inventory.CurrentSpirit);
            Assert.True(f.Taltaren.Sword1.activeSelf);
            Assert.Equal(TaltarenEntity.TaltarenWeaponState.CRYSTAL_SWORD, f.Taltaren.WeaponState);
            Assert.NotNull(f.Taltaren.GetComponent<CrystalSwordBuff>());
            Assert.Equal(new[] { 20, 10 }, new[] { f.Taltaren.EntityStats.Strength, f.Taltaren.EntityStats.Speed });
            Assert.Equal(0, f.Taltaren.ActionsLeft);
            NextPlayerTurn(f);
            OpenSpells(f, f.Taltaren);
            // With the sword out, the summon is no longer offered and cleave becomes listed,
            // although cleave was learned from the start.
            Assert.Equal(new[] { "TALTAREN_SWORD_CLEAVE", "TALTAREN_CHEER" }, Listed(f).Select(b => b.Data));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSummonedShieldRaisesDefenseAndOpensShieldBashWhichStunsTillTheShieldGoesAtTaltarensFourthTurn()
        {
            Fight f = Build();
            Learn(PlayerTeam.Instance.Taltaren, "TALTAREN_SUMMON_SHIELD", "TALTAREN_SHIELD_BASH");
            Begin(f);
            // Spirit 10 covers the shield (2) and the bash (1), so cost never blocks a step in
            // this test.
            f.Inventory.CurrentSpirit = 10;
            Cast(f, f.Taltaren, "TALTAREN_SUMMON_SHIELD");
            Assert.True(f.Taltaren.CrystalShieldObject.activeSelf);
            Assert.True(f.Taltaren.HasShieldSummoned());
            Assert.Equal(new[] { 10, 10 }, new[] { f.Taltaren.EntityStats.Defense, f.Taltaren.EntityStats.Speed });
            NextPlayerTurn(f);
            Assert.Equal(64 - 7, f.Taltaren.Health);              // 10 x 0.7 for defense 10

            Cast(f, f.Taltaren, "TALTAREN_SHIELD_BASH", f.Slime);
            // The bash takes 17 from the slime's 100 and leaves it with a stun count of 2, which
            // falls to 1 after one turn.
            Assert.Equal(100 - 17, f.Slime.Health);
            Assert.Equal(2, f.Slime.StunCount);
            NextPlayerTurn(f);
            Assert.Equal(57, f.Taltaren.Health);                  // the stunned slime lost its turn
            Assert.Equal(1, f.Slime.StunCount);
            // Defend spends this turn, so the next NextPlayerTurn reaches the turn at which the
            // shield buff ends.
            Defend(f);
            NextPlayerTurn(f);
            Assert.Null(f.Taltaren.GetComponent<CrystalShieldBuff>());
            Assert.Equal(TaltarenEntity.TaltarenWeaponState.BASIC, f.Taltaren.WeaponState);
            Assert.Equal(new[] { 0, 15 }, new[] { f.Taltaren.EntityStats.Defense, f.Taltaren.EntityStats.Speed });
            OpenSpells(f, f.Taltaren);
            // Once the shield is gone, only its summon is listed again; the bash needs the shield.
            Assert.Equal(new[] { "TALTAREN_SUMMON_SHIELD" }, Listed(f).Select(b => b.Data));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WeakspotHalvesDefenseBurstDealsFiftyTlobHealsAndCleaveHitsEveryFoeTheTargetFully()
        {
            UpdatedCombatChallengeEntity second = null;
            Fight f = Build(x =>
            {
                second = Foe<UpdatedCombatChallengeEntity>(x.Challenge.gameObject, "Slime2", 4);
                // With Tlob's AI removed, every Tlob action in this test comes from an explicit
                // Cast.
                x.Tlob.CombatChallengeAI = null;
                // Defense 20 on the slime makes the weakspot halving visible: 20 becomes 10.
                x.Slime.EntityStats.Defense = 20;
            });
            Learn(PlayerTeam.Instance.Taltaren, "HIT_WEAKSPOT", "TALTAREN_SUMMON_SWORD", "TALTAREN_SWORD_CLEAVE");
            Learn(PlayerTeam.Instance.Tlob, "TLOB_BURST", "TLOB_HEAL");
            Begin(f);
            f.Inventory.CurrentSpirit = 10;
            Cast(f, f.Taltaren, "HIT_WEAKSPOT", f.Slime);
            Assert.Equal(10, f.Slime.EntityStats.Defense);
            Cast(f, f.Tlob, "TLOB_BURST", second);
            // The second foe starts at 100, so a burst of 50 leaves it at 50.
            Assert.Equal(50, second.Health);
            NextPlayerTurn(f);
            // Both foes hit Taltaren this turn; with his basic defense of 0, the 20 lost fits 10
            // from each.
            Assert.Equal(64 - 20, f.Taltaren.Health);

            Cast(f, f.Taltaren, "TALTAREN_SUMMON_SWORD");
            // The heal brings Taltaren back to 64 from 44, which is his full health in these
            // fights.
            Cast(f, f.Tlob, "TLOB_HEAL", f.Taltaren);
            Assert.Equal(64, f.Taltaren.Health);
            NextPlayerTurn(f);
            // Cleave needs the sword summoned on the previous turn, or it would not be listed and
            // the Cast lookup would throw.
            Cast(f, f.Taltaren, "TALTAREN_SWORD_CLEAVE", f.Slime);
            Assert.Equal(100 - 28, f.Slime.Health);                // 40 x 0.7 for the halved defense
            Assert.Equal(50 - 17, second.Health);                  // half of it x 0.85
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CheerAndTlobsShieldChangeTheDamageTickAtTheirOwnersTurnAndExpireARecastCheerLastingLonger()
        {
            Fight f = Build(x =>
            {
                x.Tlob.CombatChallengeAI = null;
                // Defense 0 on the slime lets the attack check (100 - 50) read damage straight
                // from Taltaren's boosted strength.
                x.Slime.EntityStats.Defense = 0;
            });
            Learn(PlayerTeam.Instance.Taltaren, "TALTAREN_CHEER");
            Learn(PlayerTeam.Instance.Tlob, "TLOB_SHIELD");
            // Spends Tlob's turn through the first button of his wheel, so the fight can advance
            // without Tlob's AI.
            Action tlobDefends = () =>
            {
                Engine.Run(0.1f);
                Engine.Tap(f.Tlob.gameObject);
                Press(f, "UPPER_0");
            };
            Begin(f);
            f.Inventory.CurrentSpirit = 10;
            Cast(f, f.Taltaren, "TALTAREN_CHEER", f.Taltaren);
            // Turning Taltaren toward the slime beforehand lets the next check show that the goo
            // shield takes his facing.
            f.Taltaren.LookAtPoint(f.Slime.transform.position);
            Cast(f, f.Tlob, "TLOB_SHIELD", f.Taltaren);
            GooShieldScript goo = f.Taltaren.GetComponent<TlobShieldBuff>().ShieldParticle;
            Assert.NotNull(goo);
            Assert.True(Vector3.Angle(Vector3.right, goo.transform.forward) < 1f);   // turned as Taltaren is
            Assert.Equal(new[] { 25, 8 }, new[] { f.Taltaren.EntityStats.Strength, f.Taltaren.EntityStats.Defense });
            NextPlayerTurn(f);
            Assert.Equal(64 - 4, f.Taltaren.Health);              // 10 halved by the shield, x 0.76 for defense 8

            f.Inventory.CurrentSpirit = 10;
            // Recasting cheer leaves Strength at 25 rather than stacking, and it makes the buff
            // last longer than the first cast would.
            Cast(f, f.Taltaren, "TALTAREN_CHEER", f.Taltaren);
            Assert.Equal(25, f.Taltaren.EntityStats.Strength);
            tlobDefends();
            NextPlayerTurn(f);
            Attack(f, false);
            Assert.Equal(100 - 50, f.Slime.Health);
            tlobDefends();
            NextPlayerTurn(f);
            // Tlob's shield ends at its owner's turn while the recast cheer is still running, so
            // Strength stays 25.
            Assert.Null(f.Taltaren.GetComponent<TlobShieldBuff>());
            Assert.Equal(25, f.Taltaren.EntityStats.Strength);
            // The goo object lasts a little beyond the buff; after 2.1 s, Unity's overloaded bool
            // reports it destroyed.
            Engine.Run(2.1f);
            Assert.False(goo);
            Defend(f);
            tlobDefends();
            NextPlayerTurn(f);
            Assert.Equal(52 - 8, f.Taltaren.Health);
            Assert.Null(f.Taltaren.GetComponent<TaltarenCheerBuff>());
            Assert.Equal(new[] { 10, 0 }, new[] { f.Taltaren.EntityStats.Strength, f.Taltaren.EntityStats.Defense });
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TaltarenProtectingTlobStepsInFrontTakesTheSlimesHitAndReturns()
        {
            // ATTACK must be made protectable here, or the slime's hit on Tlob could not be
            // redirected.
            Fight f = Build(x => ((MeleeAbility)x.Abilities.GetAbility("ATTACK")).CanBeProtected = true);
            f.SlimeAI.ForceAttackTlob = true;
            Learn(PlayerTeam.Instance.Taltaren, "PROTECT");
            Begin(f);
            int tlob = f.Tlob.Health;
            Vector3 home = f.Taltaren.transform.position;
            // One spirit point is exactly what PROTECT costs.
            f.Inventory.CurrentSpirit = 1;
            Cast(f, f.Taltaren, "PROTECT", f.Tlob);
            Assert.True(f.Tlob.IsProtected);
            QTETapCircle c = null;
            // The QTE circle appearing marks the start of the redirected hit; it is aimed at
            // Taltaren, who has by then moved within 1 unit of Tlob.
            Assert.True(Engine.RunUntil(() => (c = Object.FindObjectOfType<QTETapCircle>()) != null, 10));
            Assert.Same(f.Taltaren, c.Target);
            Assert.True(Vector3.Distance(f.Taltaren.transform.position, f.Tlob.transform.position) < 1f);
            NextPlayerTurn(f);
            Engine.Run(0.5f);
            Assert.Equal(tlob, f.Tlob.Health);
            Assert.Equal(64 - 10, f.Taltaren.Health);
            // After the hit, Taltaren is back within 0.1 of his starting position and is not left
            // in a defending state.
            Assert.True(Vector3.Distance(home, f.Taltaren.transform.position) <= 0.1f);
            Assert.False(f.Taltaren.IsDefending);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSlimesPoisonousAttackTakesTenAtEachOfTaltarensNextThreeTurnsThenWearsOff()
        {
            Fight f = Build(x =>
            {
                // A skill chance of 1 and a poison chance of 1 make the slime pick the poison on
                // its turn.
                x.SlimeAI.SkillChance = 1f;
                x.SlimeAI.SkillData.Add(new DefaultCombatAI.AISkillData { SkillName = "SLIME_POISON", ChanceToUse = 1f });
            });
            // Tlob starts knocked out, so Taltaren is the only possible target and every health
            // change is his.
            PlayerTeam.Instance.Tlob.Hitpoints = 0;
            Begin(f);
            Defend(f);
            Assert.True(Engine.RunUntil(() => f.Taltaren.GetComponent<PoisonousAttackBuff>() != null, 10));
            Assert.Equal(64 - 10, f.Taltaren.Health);
            // With strength 0 and no skill use, only the poison ticks change Taltaren's health:
            // 54, then 44, 34, 24, and 24 once it has worn off.
            f.Slime.EntityStats.Strength = 0;
            f.SlimeAI.SkillChance = 0f;
            foreach (int health in new[] { 44, 34, 24, 24 })
            {
                NextPlayerTurn(f);
                Assert.Equal(health, f.Taltaren.Health);
                Defend(f);
            }
            Assert.Null(f.Taltaren.GetComponent<PoisonousAttackBuff>());
            NextPlayerTurn(f);
            // The poison is switched back on only after a fresh turn, so the next attack is
            // poisonous but blocked.
            f.SlimeAI.SkillChance = 1f;
            Defend(f);
            TapCircle(true);                                    // a blocked poisonous attack poisons nobody
            NextPlayerTurn(f);
            Assert.Null(f.Taltaren.GetComponent<PoisonousAttackBuff>());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASkillOrPotionMarksAndTakesOnlyTheTargetsItsFlagsAllow()
        {
            Fight f = Build();
            Learn(PlayerTeam.Instance.Taltaren, "PROTECT", "TALTAREN_CHEER");
            // The healing potion takes slot 0 and the revive potion slot 1, which are the item
            // indexes the lambda taps.
            Equip(f, new HealingPotion(), new RevivePotion());
            // At 10 hit points Tlob is wounded, which makes him a valid healing target.
            PlayerTeam.Instance.Tlob.Hitpoints = 10;
            Begin(f);
            f.Inventory.CurrentSpirit = 10;
            // Opens the given menu and taps a button by index. ITEMS uses the raw action buttons,
            // while spells go through Listed so that hidden buttons are skipped.
            Action<string, int> choose = (menu, button) =>
            {
                Engine.Tap(f.Taltaren.gameObject);                 // the wheel again (or back from choosing a target)
                Press(f, menu);
                Engine.Run(0.2f);
                Engine.Tap((menu == "ITEMS" ? f.Wheel.ActionButtons : Listed(f))[button].gameObject);
            };
            // Index 0 of the spells list is PROTECT, the first learned skill.
            choose("UPPER_1", 0);
            Assert.Equal("Tlob", Marked(f));                      // a friend, not himself
            // Tapping a foe while PROTECT waits for a target puts no ProtectBuff on the slime.
            Engine.Tap(f.Slime.gameObject);
            Assert.Null(f.Slime.GetComponent<ProtectBuff>());
            choose("ITEMS", 0);
            Assert.Equal("Tlob", Marked(f));                      // the healing potion wants a wounded friend
            choose("ITEMS", 1);
            Assert.Equal(string.Empty, Marked(f));                // the revive potion wants a fallen one
            // Knocking Tlob out is what makes him a target for the revive potion and no longer one
            // for cheer.
            f.Tlob.TakeDamage(100);
            choose("ITEMS", 1);
            Assert.Equal("Tlob", Marked(f));
            choose("UPPER_1", 1);
            Assert.Equal("Taltaren", Marked(f));                  // cheer: himself too, only the living
            // Tapping Taltaren while cheer is choosing a target casts it on him.
            Engine.Tap(f.Taltaren.gameObject);
            Assert.True(Engine.RunUntil(() => f.Taltaren.GetComponent<TaltarenCheerBuff>() != null, 5));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheItemsMenuOffersTheEquippedPotionsEachOnceAFightAndAWonFightUsesThemUp()
        {
            // A maximum health of 30 lets one successful attack win the fight.
            Fight f = Build(x => x.Slime.MaxHealth = 30);
            var heal = new HealingPotion { StackCount = 2 };
            Equip(f, heal, new RevivePotion(), new SpiritPotion());
            PlayerTeam.Instance.Taltaren.Hitpoints = 20;
            // Tlob starts knocked out so the revive potion in slot 1 has a target.
            PlayerTeam.Instance.Tlob.Hitpoints = 0;
            Begin(f);
            Engine.Tap(f.Taltaren.gameObject);
            Press(f, "ITEMS");
            Engine.Run(0.2f);
            // The icons follow equip order: heal, revive, spirit.
            Assert.Equal(new[] { "item_hp_potion_single", "item_revive_potion_single", "item_mp_potion_single" },
                f.Wheel.ActionButtons.Select(b => b.IconSprite.spriteName));
            Press(f, "UPPER_0");
            Engine.Tap(f.Taltaren.gameObject);
            Assert.True(Engine.RunUntil(() => !f.Challenge.IsExecutingAction, 10));
            // The potion adds 40 to Taltaren's 20.
            Assert.Equal(20 + 40, f.Taltaren.Health);
            UseItem(f, 1, f.Tlob);
            // Revive restores a quarter of Tlob's maximum health.
            Assert.Equal(f.Tlob.MaxHealth / 4, f.Tlob.Health);
            UseItem(f, 2);
            Assert.Equal(3, f.Inventory.CurrentSpirit);
            Assert.Equal(new[] { true, true, true }, f.Inventory.EquippedItemsUsed);

            // Slot 0 is already spent in this fight, so Taltaren stays at 60 and the button shows
            // the plain button_round sprite.
            UseItem(f, 0, f.Taltaren);
            Assert.Equal(60, f.Taltaren.Health);                  // a slot is used once a fight
            Assert.Equal("button_round", f.Wheel.ActionButtons[0].IconSprite.spriteName);
            Attack(f, true);
            Assert.True(f.Challenge.HasBeenCompleted);
            // Winning consumes one potion from the stack of 2; the single revive and spirit
            // potions are gone from both their slots and the item list.
            Assert.Equal(1, heal.StackCount);
            Assert.Equal(new Item[] { heal, null, null }, f.Inventory.EquippedItems);
            Assert.Equal(new Item[] { heal }, f.Inventory.Items.Where(i => i != null));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void APotionUsedInALostFightIsKeptAndOfferedAgainOnTheRetry()
        {
            // Strength 40 makes the slime strong enough to knock Taltaren out, so the fight is
            // lost.
            Fight f = Build(x => x.Slime.EntityStats.Strength = 40);
            var heal = new HealingPotion();
            Equip(f, heal);
            PlayerTeam.Instance.Taltaren.Hitpoints = 30;
            Begin(f);
            UseItem(f, 0, f.Taltaren);
            Assert.Equal(64, f.Taltaren.Health);
            Defend(f);
            Assert.True(Engine.RunUntil(() => !f.Challenge.IsStarted, 10));
            Assert.False(f.Taltaren.Alive);
            // A lost fight keeps the used potion: the stack stays at 1 and slot 0 still holds it.
            Assert.Equal(1, heal.StackCount);
            Assert.Same(heal, f.Inventory.EquippedItems[0]);

            // Waits 1.1 s of game time before tapping retry.
            Engine.Run(1.1f);
            Engine.Tap(f.RetryButton);
            // Retrying clears the used flag, so the potion is offered again.
            Assert.False(f.Inventory.EquippedItemsUsed[0]);
            Engine.Tap(f.Taltaren.gameObject);
            Press(f, "ITEMS");
            Engine.Run(0.2f);
            Assert.Equal("item_hp_potion_single", f.Wheel.ActionButtons[0].IconSprite.spriteName);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheShadowMinionsFightWithTheShieldSummonedAtItsStartIsWonWhenEveryMinionIsStunnedByABlock()
        {
            UpdatedCombatChallengeEntity second = null;
            Fight f = Build(x =>
            {
                // The slime is renamed to act as the first shadow minion alongside the second one
                // at x 4.
                x.Slime.Name = "Shadow Minion";
                second = Minion(x.Challenge.gameObject, 4);
                // The init sequence runs the named method when the fight begins, which is where
                // the shield summoned at the start comes from.
                x.Challenge.InitSequence = x.Challenge.gameObject.AddComponent<UpdatedChallengeInitializationSequence>();
                x.Challenge.InitSequence.MethodToUse = "C1P2_ShadowMinions";
            }, typeof(SpecialCombatChallenge_ShadowMinions));
            Begin(f);
            Assert.True(f.Taltaren.HasShieldSummoned());
            Assert.True(f.Taltaren.CrystalShieldObject.activeSelf);
            Defend(f);
            // Each well-blocked hit stuns the attacking minion while the shield is up; the fight
            // keeps running until both are stunned.
            TapCircle(true);
            Assert.True(f.Slime.Stunned);
            Assert.True(f.Challenge.IsStarted);
            TapCircle(true);
            Assert.True(Engine.RunUntil(() => !f.Challenge.IsStarted, 5));
            Assert.True(second.Stunned);
            Assert.True(f.Challenge.HasBeenCompleted);
            // Winning this fight grants one Warrior trait point.
            Assert.Equal(1, PlayerTeam.Instance.Taltaren.GetTraitPoints(Trait.TraitType.Warrior));
            Assert.Empty(Engine.Exceptions);
        }

        // The shadow boss (the slime renamed) with three spawn points, the first taken by a minion, and its summoning.
        static Fight BossFight()
        {
            return Build(x =>
            {
                x.Slime.Name = "Shadow Boss";
                x.Slime.MaxHealth = 30;
                var spawns = x.Slime.gameObject.AddComponent<ShadowBossSpawnPoints>();
                spawns.SummoningSpots = Enumerable.Range(0, 3).Select(i => Child("Spot" + i, x.Challenge.gameObject, new Vector3(3 + i, 0, 1)).transform).ToList();
                // Spot 0 is occupied by a minion from the start, so a summon has to use spot 1 or
                // 2.
                var placed = Minion(x.Challenge.gameObject, 3);
                placed.SummonedAt = spawns.SummoningSpots[0];
                spawns.SummonedMinions = new List<UpdatedCombatChallengeEntity_SummonedShadowMinion> { placed };
                x.SlimeAI.SkillChance = 1f;
                // Chances of 1 make the boss pick SUMMON_MINIONS on its turn.
                x.SlimeAI.SkillData.Add(new DefaultCombatAI.AISkillData { SkillName = "SUMMON_MINIONS", ChanceToUse = 1f });
                // The prefab minion lives under its own "Minions" object, apart from the
                // challenge.
                Ability<ShadowBossSummonMinions>(x, "SUMMON_MINIONS", TargetingType.SELF, 0).ShadowMinionPrefab = Minion(Engine.Prefab("Minions"), 0);
            }, typeof(SpecialCombatChallenge_ShadowBoss));
        }

        [Fact]
        public void TheShadowBossSummonsAMinionAtAFreeSpotABlockWithoutShieldStunsNoMinionAndTheBossFallingWins()
        {
            Fight f = BossFight();
            var spawns = f.Slime.GetComponent<ShadowBossSpawnPoints>();
            UpdatedCombatChallengeEntity placed = spawns.SummonedMinions[0];
            Begin(f);
            Defend(f);
            TapCircle(true);                                       // the placed minion's attack, well blocked
            NextPlayerTurn(f);
            // The block stops all damage but stuns nothing, since no shield is summoned.
            Assert.Equal(64, f.Taltaren.Health);
            Assert.False(placed.Stunned);                          // only a shield makes a block stun a shadow
            Assert.Equal(2, spawns.SummonedMinions.Count);
            var summoned = spawns.SummonedMinions[1];
            // The new minion takes a free spot, stands exactly on it and joins the fight's
            // entities.
            Assert.Contains(summoned.SummonedAt, spawns.SummoningSpots.Skip(1));
            Assert.Equal(summoned.SummonedAt.position, summoned.transform.position);
            Assert.Contains(summoned, f.Challenge.CombatChallengeEntities);

            // Killing the 30-health boss ends and wins the fight even though both minions are
            // still alive.
            Attack(f, true);
            Assert.False(f.Challenge.IsStarted);
            Assert.True(f.Challenge.HasBeenCompleted);
            Assert.True(placed.Alive && summoned.Alive);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheBossSummonsNoMoreThanThreeMinionsAndReusesTheSpotOfAFallenOne()
        {
            Fight f = Begin(BossFight());
            var spawns = f.Slime.GetComponent<ShadowBossSpawnPoints>();
            Ability summon = f.Abilities.GetAbility("SUMMON_MINIONS");
            Action summons = () =>
            {
                // Executes the summon directly with a context built from the boss, bypassing its
                // AI turn.
                f.Challenge.ExecuteContext(summon.GetContext(f.Slime));
                Assert.True(Engine.RunUntil(() => !f.Challenge.IsExecutingAction, 5));
            };
            summons();
            summons();
            // Two summons fill spots 1 and 2, so once sorted by name the spots in use match all
            // three in list order.
            Assert.Equal(spawns.SummoningSpots, spawns.SummonedMinions.Select(m => m.SummonedAt).OrderBy(t => t.name));
            // With three minions alive, the AI may not summon; a forced third summon still leaves
            // the count at 3.
            Assert.False(summon.CanAICast(f.Slime));
            summons();
            Assert.Equal(3, spawns.SummonedMinions.Count);

            UpdatedCombatChallengeEntity_SummonedShadowMinion fallen = spawns.SummonedMinions[2];
            // 100 damage knocks the minion out.
            fallen.TakeDamage(100);
            Assert.True(summon.CanAICast(f.Slime));               // the fallen one no longer counts
            summons();
            // The next summon deactivates the fallen minion, removes it from the list and puts the
            // new one at its spot, index 2.
            Assert.False(fallen.gameObject.activeSelf);
            Assert.DoesNotContain(fallen, spawns.SummonedMinions);
            Assert.Same(fallen.SummonedAt, spawns.SummonedMinions[2].SummonedAt);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheGauntletRunsItsFightsInTurnCountsThePotionsUsedAndSavesItsObjectivesForTheChapterMenu()
        {
            PlayerPrefsX.SetStringArray("PlayerInventory", new[] { "HealingPotion_1" });
            PlayerPrefsX.SetStringArray("PlayerInventoryEquipped", new[] { "HealingPotion" });
            GameObject ready = null, exit = null;
            Fight f = Build<SceneScript_C1_10Challenges>(x =>
            {
                var level = (SceneScript_C1_10Challenges)x.Level;
                // Makes a button that, when tapped, sends the named method to the level object
                // through UIButtonMessage.
                Func<GameObject, string, GameObject> button = (parent, method) =>
                {
                    GameObject b = Child(method, parent);
                    b.AddComponent<UISprite>();
                    UIButtonMessage msg = b.AddComponent<UIButtonMessage>();
                    msg.target = level.gameObject;
                    msg.functionName = method;
                    return b;
                };
                x.Slime.MaxHealth = 30;
                // With no item reward, the inventory changes only through the potion used.
                x.Challenge.ItemRewardPercent = 0f;
                x.Challenge.OutcomePanelHandler.HandleMethod = "PostFinishScreen";
                x.Challenge.gameObject.AddComponent<SideQuestChallengeScript10Challenges>();
                level.BlackOverlay = Child("BlackOverlay", x.Scene);
                level.BlackOverlay.AddComponent<MeshRenderer>();
                level.ExitScreen = Child("ExitScreen", x.Ui);
                level.ExitScreen.SetActive(false);
                exit = button(level.ExitScreen, "SaveAndExit");
                Child("Intro BG", x.Ui);
                // The inventory screen's button sends InventoryFinished, which starts the first
                // fight and removes the intro background.
                ready = button(Add<InventoryMenuScreen>("Inventory", x.Ui).gameObject, "InventoryFinished");
            });
            var gauntlet = (SceneScript_C1_10Challenges)f.Level;
            // A copy of the challenge 200 units away stands in as the second fight of the
            // gauntlet.
            var second = Object.Instantiate(f.Challenge, new Vector3(200, 0, 0), Quaternion.identity);
            gauntlet.Challenges = new List<Challenge> { f.Challenge, second };
            // The second Fight shares the wheel and the cleared screen with the first and takes
            // its own Taltaren and slime from the copy.
            Fight g = new Fight { Challenge = second, Wheel = f.Wheel, Cleared = f.Cleared };
            g.Taltaren = second.GetComponentInChildren<UpdatedCombatChallengeEntity_Taltaren>();
            g.Slime = second.GetComponentInChildren<UpdatedCombatChallengeEntity_Slime>();
            PlayerTeam.Instance.Taltaren.Hitpoints = 40;
            Assert.Equal("HealingPotion", f.Inventory.EquippedItems[0].GetType().Name);

            Engine.Tap(ready);
            Assert.False(GameObject.Find("Intro BG"));
            Assert.True(Engine.RunUntil(() => f.Challenge.IsStarted, 3));
            // Using the potion makes the first fight count one item used.
            UseItem(f, 0, f.Taltaren);
            Attack(f, true);
            CloseClearedScreen(f);
            // Clearing the first fight turns its camera off and starts the second.
            Assert.False(f.Challenge.Camera.enabled);
            Assert.True(second.IsStarted);
            Attack(g, true);
            Assert.True(second.HasBeenCompleted);
            CloseClearedScreen(g);
            Assert.True(exit.activeInHierarchy);

            // Tapping exit saves the objectives, the count of completed side quests and the
            // emptied inventory, then requests the chapter-selection level.
            Engine.Tap(exit);
            Assert.Equal(new[] { 1, 1, 1, 0 }, PlayerPrefsX.GetIntArray("SideQuestCompleted"));   // won, under 2 items, not none
            Assert.Equal(1, P31Prefs.getInt("SideQuestsCompleted"));
            Assert.Empty(PlayerPrefsX.GetStringArray("PlayerInventory"));
            Assert.Equal("mgIpadPlayable_ChapterSelection", Engine.LevelRequests.Last());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
