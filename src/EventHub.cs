/*
 * Collects the game's cross-system events in one singleton, so senders and listeners share only
 * EventHub.I. Each Notify method runs its event's handlers synchronously, on the caller's thread
 * and in subscription order, and does nothing when no one listens. A handler that throws stops the
 * handlers after it, and the exception reaches the notifier. The events hold references to their
 * handlers' targets, so a subscriber stays reachable until it removes its handler with -=.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Game-wide event hub: each NotifyX raises the matching OnX event. EventHub.I and
    /// SingletonObj&lt;EventHub&gt;.I are the same object. A few Notify names keep the spelling their callers
    /// use (NofityOnRayEffectRelease, NotifyOnRenoveOrganObj, OnNotifyRemoveAreaObj).
    /// </summary>
    public class EventHub : SingletonObj<EventHub>
    {
        /// <summary>
        /// Game flow
        /// </summary>
        public event Action<Player> OnCreateNewGame;
        /// <summary>
        /// Handlers have all run before this returns, so whatever they set up for the new game is
        /// ready when the caller continues.
        /// </summary>
        public void NotifyCreateNewGame(Player player) => OnCreateNewGame?.Invoke(player);
        public event Action<Player> OnStartGame;
        public void NotifyStartGame(Player player) => OnStartGame?.Invoke(player);
        public event Action<Player> OnGameEnd;
        public void NotifyGameEnd(Player player) => OnGameEnd?.Invoke(player);
        public event Action OnBattleEndWithOutLevel;
        public void NotifyBattleEndWithOutLevel() => OnBattleEndWithOutLevel?.Invoke();
        public event Action<bool> OnGameFreeze;
        /// <summary>
        /// Both values of the flag go through one event, so a handler must check it rather than
        /// assume it is true.
        /// </summary>
        public void NotifyGameFreeze(bool freeze) => OnGameFreeze?.Invoke(freeze);
        public event Action OnClearBattleEffect;
        public void NotifyClearBattleEffect() => OnClearBattleEffect?.Invoke();
        public event Action OnBossFormation;
        public void NotifyBossFormation() => OnBossFormation?.Invoke();
        public event Action OnWorkShopClose;
        public void NotifyOnWorkShopClose() => OnWorkShopClose?.Invoke();

        /// <summary>
        /// Settings and input
        /// </summary>
        public event Action<bool> OnSetInfoDetail;
        /// <summary>
        /// Carries the new value, unlike the settings events below, whose listeners must read the
        /// current setting themselves.
        /// </summary>
        public void NotifySetInfoDetail(bool b) => OnSetInfoDetail?.Invoke(b);
        public event Action<GameLanguage> OnSetLanguage;
        public void NotifySetLanguage(GameLanguage language) => OnSetLanguage?.Invoke(language);
        public event Action OnMusicVolumeUpdated;
        public void NotifyMusicVolumeUpdated() => OnMusicVolumeUpdated?.Invoke();
        public event Action OnSEVolumeUpdated;
        public void NotifySEVolumeUpdated() => OnSEVolumeUpdated?.Invoke();
        public event Action OnScreenResolutionChanged;
        public void NotifyScreenResolutionChanged() => OnScreenResolutionChanged?.Invoke();
        public event Action OnGameFpsChanged;
        public void NotifyGameFpsChanged() => OnGameFpsChanged?.Invoke();
        public event Action OnEffectAlphaUpdated;
        public void NotifyEffectAlphaUpdated() => OnEffectAlphaUpdated?.Invoke();
        public event Action OnLabelFirstChanged;
        public void NotifyLabelFirstChanged() => OnLabelFirstChanged?.Invoke();
        public event Action<InputMode> OnInputModeChangeTo;
        /// <summary>
        /// CustomInputManager raises this only when the mode actually changes, not every frame.
        /// </summary>
        public void NotifyInputModeChangeTo(InputMode mode) => OnInputModeChangeTo?.Invoke(mode);

        /// <summary>
        /// Player and actors
        /// </summary>
        public event Action<Actor, int> OnActorLoseHP;
        /// <summary>
        /// hp is passed on as the caller gave it; the hub checks neither its sign nor its range.
        /// </summary>
        public void NotifyActorLoseHP(Actor actor, int hp) => OnActorLoseHP?.Invoke(actor, hp);
        public event Action<Actor, Actor, SkillNode> OnActorDied;
        /// <summary>
        /// actor and killer share a type, so swapping them at a call site compiles but reverses the
        /// meaning; the dead actor comes first.
        /// </summary>
        public void NotifyActorDied(Actor actor, Actor killer, SkillNode node) => OnActorDied?.Invoke(actor, killer, node);
        public event Action<int> OnPlayerLoseShell;
        public void NotifyPlayerLoseShell(int shell) => OnPlayerLoseShell?.Invoke(shell);
        public event Action OnPlayerCellNumUpdated;
        /// <summary>
        /// Carries no count, so listeners read the current number themselves; the same holds for
        /// the stored count below.
        /// </summary>
        public void NotifyPlayerCellNumUpdated() => OnPlayerCellNumUpdated?.Invoke();
        public event Action OnPlayerStoredCellNumUpdated;
        public void NotifyPlayerStoredCellNumUpdated() => OnPlayerStoredCellNumUpdated?.Invoke();
        public event Action<SkillNode> OnLootNewSkillNode;
        public void NotifyLootNewSkillNode(SkillNode node) => OnLootNewSkillNode?.Invoke(node);
        public event Action<Actor, SkillNode> OnFreezeAllEnemy;
        public void NotifyFreezeAllEnemy(Actor sender, SkillNode node) => OnFreezeAllEnemy?.Invoke(sender, node);
        public event Action<string> OnDieAnimationEnd;
        /// <summary>
        /// Identified by a uid string rather than an Actor, so listeners compare it with the uid
        /// they kept.
        /// </summary>
        public void NotifyDieAnimationEnd(string uid) => OnDieAnimationEnd?.Invoke(uid);
        public event Action<OrganObj> OnRemoveOrganObj;
        public void NotifyOnRenoveOrganObj(OrganObj organ) => OnRemoveOrganObj?.Invoke(organ);

        /// <summary>
        /// Skill tree and workshop
        /// </summary>
        public event Action<Actor, SkillNode> OnConnectToBrain;
        public void NotifyConnectToBrain(Actor actor, SkillNode node) => OnConnectToBrain?.Invoke(actor, node);
        public event Action<Actor, SkillNode, BrainNode> OnDisconnectFromBrain;
        /// <summary>
        /// Passes the brain along with the node, while the connect event above passes none.
        /// </summary>
        public void NotifyDisconnectFromBrain(Actor actor, SkillNode node, BrainNode brain) => OnDisconnectFromBrain?.Invoke(actor, node, brain);
        public event Action<BrainNode, BrainUnEffectReason> OnBrainUnEffect;
        /// <summary>
        /// Listeners get the reason with the brain, so one handler can tell the causes apart.
        /// </summary>
        public void NotifyBrainUnEffect(BrainNode brain, BrainUnEffectReason reason) => OnBrainUnEffect?.Invoke(brain, reason);
        public event Action<BrainNode> OnBrainReEffect;
        public void NotifyBrainReEffect(BrainNode brain) => OnBrainReEffect?.Invoke(brain);
        public event Action<SkillNode> OnGetSkillNodeInventory;
        public void NotifyGetSkillNodeInventory(SkillNode node) => OnGetSkillNodeInventory?.Invoke(node);
        public event Action<SkillNode> OnGetSkillNodeComponentInventory;
        public void NotifyGetSkillNodeComponentInventory(SkillNode node) => OnGetSkillNodeComponentInventory?.Invoke(node);

        /// <summary>
        /// Skills, buffs and hits
        /// </summary>
        public event Action<SkillNode, Actor, List<Actor>> OnSkillNodeHitActors;
        /// <summary>
        /// targets is the caller's list object, not a copy; a handler that changes it changes what
        /// later handlers and the caller see, and the same holds for the other hit lists below.
        /// </summary>
        public void NotifyOnSkillNodeHitActors(SkillNode node, Actor attacker, List<Actor> targets) => OnSkillNodeHitActors?.Invoke(node, attacker, targets);
        public event Action<MeleeEffectNode, Actor, Vector3, Vector3> OnMeleeAttack;
        /// <summary>
        /// dir comes before pos and both are Vector3, so swapped arguments compile but mean the
        /// other thing.
        /// </summary>
        public void NotifyMeleeAttack(MeleeEffectNode node, Actor sender, Vector3 dir, Vector3 pos) => OnMeleeAttack?.Invoke(node, sender, dir, pos);
        public event Action<MeleeEffectNode, Actor, List<Actor>> OnMeleeHitActors;
        public void NotifyMeleeHitActors(MeleeEffectNode node, Actor sender, List<Actor> actors) => OnMeleeHitActors?.Invoke(node, sender, actors);
        public event Action<BeamSkill, List<Actor>> OnBeamHitActors;
        public void NotifyBeamHitActors(BeamSkill skill, List<Actor> actors) => OnBeamHitActors?.Invoke(skill, actors);
        public event Action<BeamSkill> OnRemoveBeam;
        public void NotifyRemoveBeam(BeamSkill skill) => OnRemoveBeam?.Invoke(skill);
        public event Action<AreaSkill, List<Actor>> OnAreaEffectHitActors;
        public void NotifyAreaEffectHitActors(AreaSkill skill, List<Actor> actors) => OnAreaEffectHitActors?.Invoke(skill, actors);
        public event Action<AreaSkill> OnTimeResetAreaSkill;
        public void NotifyTimeResetAreaSkill(AreaSkill skill) => OnTimeResetAreaSkill?.Invoke(skill);
        public event Action<AreaEffect> OnRemoveAreaObj;
        /// <summary>
        /// Raised with the AreaEffect being removed; listeners subscribe to OnRemoveAreaObj.
        /// </summary>
        public void OnNotifyRemoveAreaObj(AreaEffect area) => OnRemoveAreaObj?.Invoke(area);
        public event Action<ActorRaySkill, Actor> OnRaySkillHitActor;
        public void NotifyOnRaySkillHitActor(ActorRaySkill skill, Actor owner) => OnRaySkillHitActor?.Invoke(skill, owner);
        public event Action<SkillNode, ActorRayEffect> OnRayEffectRelease;
        /// <summary>
        /// The releasing node comes first and the effect second.
        /// </summary>
        public void NofityOnRayEffectRelease(SkillNode releaseNode, ActorRayEffect effect) => OnRayEffectRelease?.Invoke(releaseNode, effect);
        public event Action<SkillNode, Actor, Actor, int> OnActorBuffResolveDamage;
        /// <summary>
        /// sender and target are both Actor, so argument order has to be kept: node, sender,
        /// target, then the damage amount.
        /// </summary>
        public void NotifyActorBuffResolveDamage(SkillNode node, Actor sender, Actor target, int damage) => OnActorBuffResolveDamage?.Invoke(node, sender, target, damage);
        public event Action<ActorBuff> OnRemoveActorBuff;
        public void NotifyRemoveActorBuff(ActorBuff buff) => OnRemoveActorBuff?.Invoke(buff);
        public event Action<ActorEffectCtrl> OnRemoveActorBuffObj;
        public void NotifyOnRemoveActorBuffObj(ActorEffectCtrl ctrl) => OnRemoveActorBuffObj?.Invoke(ctrl);

        /// <summary>
        /// Interval reports from timers on game objects (GameObjCount)
        /// </summary>
        public event Action<SkillNode, SkillNode, Actor, ActorEffectCtrl> OnGameobjectReportBuff;
        /// <summary>
        /// reportNode and intervalNode share a type; the report node always comes first and the
        /// interval node second, the same in all five report events.
        /// </summary>
        public void NotifyOnGameobjectReportBuff(SkillNode reportNode, SkillNode intervalNode, Actor sender, ActorEffectCtrl obj) => OnGameobjectReportBuff?.Invoke(reportNode, intervalNode, sender, obj);
        public event Action<SkillNode, SkillNode, Actor, BulletObj> OnGameobjectReportBullet;
        /// <summary>
        /// Same layout as the buff report, with the BulletObj as the reporting object.
        /// </summary>
        public void NotifyOnGameobjectReportBullet(SkillNode reportNode, SkillNode intervalNode, Actor sender, BulletObj obj) => OnGameobjectReportBullet?.Invoke(reportNode, intervalNode, sender, obj);
        public event Action<SkillNode, SkillNode, Actor, AreaEffect> OnGameobjectReportArea;
        /// <summary>
        /// Same layout, with the AreaEffect as the reporting object.
        /// </summary>
        public void NotifyOnGameobjectReportArea(SkillNode reportNode, SkillNode intervalNode, Actor sender, AreaEffect obj) => OnGameobjectReportArea?.Invoke(reportNode, intervalNode, sender, obj);
        public event Action<SkillNode, SkillNode, Actor, ActorObj> OnGameobjectReportActor;
        /// <summary>
        /// Same layout, with the ActorObj as the reporting object.
        /// </summary>
        public void NotifyOnGameobjectReportActor(SkillNode reportNode, SkillNode intervalNode, Actor sender, ActorObj obj) => OnGameobjectReportActor?.Invoke(reportNode, intervalNode, sender, obj);
        public event Action<SkillNode, SkillNode, Actor, BeamObj> OnGameobjectReportBeam;
        /// <summary>
        /// Same layout, with the BeamObj as the reporting object.
        /// </summary>
        public void NotifyOnGameobjectReportBeam(SkillNode reportNode, SkillNode intervalNode, Actor sender, BeamObj obj) => OnGameobjectReportBeam?.Invoke(reportNode, intervalNode, sender, obj);
    }
}
