/*
 * Pooled visual for a ray skill. Init snaps it to a follow transform, sets the sorting order on
 * its child sprites and takes its lifetime from the length of the controller's clip named idle.
 * Each update counts that lifetime down and returns the object to the grouped pool at zero. While
 * active, a NotifySkillCal animation event reports the hit through EventHub. Awake subscribes to
 * the freeze, clear and alpha events, OnDestroy unsubscribes them, and release deactivates the
 * object and notifies EventHub with the skill's release node.
 */
using System.Linq;
using AnimationDradavio;
using UnityEngine;

namespace Dradavio
{
    public class ActorRayEffect : MonoBehaviour, IPoolItem ,IUpdate,IAlphaAjust
    {
        private ActorRaySkill ActorRaySkill;
        private Animator Animator;
        private float DurationTime;
        private bool active;
        private Transform FollowTrans;
        private SpriteRenderer[] SRS;

        private ActorAnimationStateEventBroadcast EventBroadcast;

        private void Awake()
        {
            // The first Animator in the children drives both the lifetime clip lookup and the
            // freeze handling.
            Animator = transform.GetComponentInChildren<Animator>();
            GameDriver.I.RegUpdate(this);
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated += SetAlphaEffect;
            SRS = this.GetComponentsInChildren<SpriteRenderer>();
            EventBroadcast = GetComponentInChildren<ActorAnimationStateEventBroadcast>();
            // Cal runs from the animation event; its active check drops events that arrive while
            // the effect is pooled.
            EventBroadcast.AddAction(AnimationMotionEvent.NotifySkillCal, Cal);
        }

        private void OnClearBattleEffect()
        {
            End();
        }

        private void OnGameFreeze(bool b)
        {
            // A freeze sets the animator speed to 0 and an unfreeze sets it back to 1; the
            // countdown in OnUpdate is not affected by this.
            Animator.speed = b ? 0 : 1;
        }

        private void Cal()
        {
            if (!active)
            {
                return;
            }

            SingletonObj<EventHub>.I.NotifyOnRaySkillHitActor(ActorRaySkill, ActorRaySkill.Owner);
        }

        private void OnDestroy()
        {
            GameDriver.I.RegUpdate(this,false);
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated -= SetAlphaEffect;
        }

        public void Init(ActorRaySkill raySkill, Transform followTrans,int layer = 0)
        {
            ActorRaySkill = raySkill;
            FollowTrans = followTrans;
            // FirstOrDefault yields null when no clip is named idle, so the controller needs that
            // clip for clip.length to be read.
            var clip = Animator.runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == "idle");
            DurationTime = clip.length;
            transform.position = followTrans.position;
            foreach (var sr in this.SRS)
            {
                sr.sortingOrder = layer;
            }
            // SetAlphaEffect does nothing unless OnGet has already set active.
            SetAlphaEffect();
        }

        public void OnGet()
        {
            active = true;
            gameObject.SetActive(true);
            Animator.speed = 1;
        }

        public void OnRelease()
        {
            active = false;
            gameObject.SetActive(false);
            Animator.speed = 0;
            // The release node lets listeners tell which skill release this effect belonged to.
            SingletonObj<EventHub>.I.NofityOnRayEffectRelease(ActorRaySkill.ReleaseNode, this);
        }

        public void End()
        {
            // The guard keeps a clear-battle event from releasing an effect that is already back
            // in the pool.
            if(!active)
            {
                return;
            }
            GroupObjectPool<ActorRayEffect>.I.Release(this);
        }


        public void OnUpdate(float deltaTime)
        {
            if(!active)
            {
                return;
            }
            // For example, a 1.5 second idle clip at 60 frames per second releases the effect
            // after about 90 updates.
            DurationTime -= deltaTime;
            if (DurationTime <= 0)
            {
                GroupObjectPool<ActorRayEffect>.I.Release(this);
                return;
            }
        }

        public void SetAlphaEffect()
        {
            if (!active)
            {
                return;
            }
            var alpha = UIUtils.GetAlpha(this,ActorRaySkill.ReleaseNode);
            foreach (var sr in this.SRS)
            {
                sr.color = alpha;
            }
        }

        public class Pool : GroupObjectPool<ActorRayEffect>
        {
            protected override ActorRayEffect CreateNewOne(string groupName)
            {
                // Each group name loads its own ray effect object under the scene's persistent
                // transform.
                return AssetManager.LoadRayEffect(groupName, true, MapScene.NotDestoryTran).GetComponent<ActorRayEffect>();
            }
        }
    }
}
