/*
 * Provides the single visual effect instance used by ActorEffectCtrl, its pool, and the animator
 * state callbacks that advance it. A unit plays a born clip, then idle, and on finishing a death
 * clip. It returns itself to the pool at the end, and OnRelease reports back to its controller.
 * Animator state behaviours on the effect's states call back into the unit at exit to reposition
 * it, pick a new idle, or finish. Normal-mode units live until their controller ends them.
 * Effect-mode units end themselves once csv.idleLenth has passed since idle began. Game freeze
 * sets animator speed to 0 unless the unit ignores freeze.
 */
using Swift;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
	public class ActorEfectUnitPool : GroupObjectPool<ActorEffectUnit>
	{
		protected override ActorEffectUnit CreateNewOne(string name)
		{
			// New instances are loaded under the current scene's NoLogicEffect transform. A null
			// load yields null instead of a component.
			var effectUnit = AssetManager.LoadActorEffect(name, true, MapSceneManager.CurMapScene.NoLogicEffect);
			if (effectUnit == null)
			{
				return null;
			}
			return effectUnit.GetComponent<ActorEffectUnit>();
		}
	}
	public class ActorEffectStateBehavior : StateMachineBehaviour
	{
	}
	public class ActorEffectBornStateBehavior : ActorEffectStateBehavior
	{
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			var s = animator.GetComponentInParent<ActorEffectUnit>();
			// Passing false for forceRandom lets idle reuse the unit's current random suffix.
			s.PlayRandomEffectAni(ActorEffectUnit.IdleAniName, false);
		}
	}
	public class ActorEffectIdleStateBehavior : ActorEffectStateBehavior
	{
		private float count;
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			// count adds up Time.deltaTime while the state runs. Exits before half the clip length
			// do not reposition the unit: a 2 s idle left after 0.5 s is ignored.
			if (count >= stateInfo.length / 2)
			{
				var effect = animator.GetComponentInParent<ActorEffectUnit>();
				effect.IdleEnd();
			}		
        }

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			count = 0f;
		}
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			count += Time.deltaTime;
            base.OnStateUpdate(animator, stateInfo, layerIndex);
        }
    }
	public class ActorEffectReleaseStateBehavior : ActorEffectStateBehavior
	{
		private float count;
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			// Same half-length rule as idle, applied before clearing the release flag.
			if (count >= stateInfo.length / 2)
			{
                var effect = animator.GetComponentInParent<ActorEffectUnit>();
				effect.AniReleaseExit();
			}
		}
		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			count += Time.deltaTime;
			base.OnStateUpdate(animator, stateInfo, layerIndex);
		}
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			count = 0f;
			var effect = animator.GetComponentInParent<ActorEffectUnit>();
			// Setting the release flag here makes IdleEnd skip repositioning until AniReleaseExit
			// clears it.
			effect.ReleaseAniEnter();
        }
    }
    public class ActorEffectDeathStateBehavior : ActorEffectStateBehavior
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            var s = animator.GetComponentInParent<ActorEffectUnit>();
            // The end of the death state is what finally returns the unit to the pool.
            s.EffectAniDone();
        }
    }


    public class ActorEffectUnit : MonoBehaviour, IPoolItem, IUpdate
	{
		public Animator Animator_Effect;
		public Animator Animator_Move;
		public ActorEffectCtrl SkillEffectCtrl;
		public AnimationClip[] effectClips;
		public AnimationClip[] moveClips;
		public const string IdleAniName = "idle";
		public const string BornAniName = "born";
		public const string DeathAniname = "death";
		public const string ReleaseAniname = "release";
		/// <summary>
		/// Normal units come from buffs, and Effect units are timed by Lenth.
		/// </summary>
		ActorEffectUnitMode Mode;
		Rect ActorSpiteRect;
		/// <summary>
		/// Set when idle first plays. The Effect-mode timer in OnUpdate only counts after that.
		/// </summary>
		bool StartEffect;
		float Count;
		float Lenth;
		public string tid;
		/// <summary>
		/// The sprite renderers are cached once in Awake, and these are the only ones that
		/// SetAlphaEffectByCtrl recolours.
		/// </summary>
		private SpriteRenderer[] SRs;
		CsvActorEffect csv;
		private bool Finish;
		private string CuridleAniname;
        private bool IgnoreTimeFreeze;
		private bool OnReleaseAni;
		private bool active;
        public void Awake()
		{
			SRs = GetComponentsInChildren<SpriteRenderer>();
			// Registration and event subscriptions are made once per instance, not per pool cycle,
			// and OnDestroy removes them.
			this.RegUpdate(true);
			SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
			SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
		}

        private void OnClearBattleEffect()
        {
			End();
        }

        public void OnDestroy()
		{
			this.RegUpdate(false);
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
			SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
        }
		private void Update()
		{
			if (Mode == ActorEffectUnitMode.Normal) {
				if (SkillEffectCtrl.ActorBuff != null && !SkillEffectCtrl.ActorBuff.Attach)
				{
					Debug.Log($"----------------------{SkillEffectCtrl.ActorBuff.GetHashCode()}-----------{SkillEffectCtrl.active}");
				}
            }
			// While the game is frozen, a unit that ignores freeze is given an extra tick from
			// Update.
			if(GameDriver.I.TimeFreeze && IgnoreTimeFreeze)
			{
				OnUpdate(Time.deltaTime);
			}
		}
		private void OnGameFreeze(bool obj)
		{
			if (!active) 
			{
				return;
			}
			// A unit that ignores freeze keeps running when a freeze starts. It still resets to
			// speed 1 when the freeze ends.
			if(obj && IgnoreTimeFreeze)
			{
				return;
			}
			var speed = obj ? 0 : 1;
            Animator_Effect.speed = speed;
			if(Animator_Move != null)
				Animator_Move.speed = speed;
        }

        public void Init(Rect _range, CsvActorEffect _csv,string _tid, ActorEffectCtrl ctrl)
		{
			Mode = ActorEffectUnitMode.Normal;
			ActorSpiteRect = _range;
			csv = _csv;
			tid = _tid;
			// Born is optional: without a born clip, idle starts straight away.
			if(!PlayRandomEffectAni(BornAniName))
				PlayRandomEffectAni(IdleAniName);
			SkillEffectCtrl = ctrl;
		}
		public void Init(CsvActorEffect _csv, ActorEffectCtrl ctrl,bool ignoreTimeFreeze)
		{
			IgnoreTimeFreeze = ignoreTimeFreeze;
            Mode = ActorEffectUnitMode.Effect;
			csv = _csv;
			if (!PlayRandomEffectAni(BornAniName))
				PlayRandomEffectAni(IdleAniName);
			SkillEffectCtrl = ctrl;
			Lenth = _csv.idleLenth;
            if (IgnoreTimeFreeze)
			{
				// OnGet may have set speed 0 because the game was already frozen. For a unit that
				// ignores freeze, this restores speed 1.
				OnGameFreeze(false);
			}
            if (MapSceneManager.Instance.OnClearScene)
			{
				if(!ignoreTimeFreeze)
				{
                    Debug.Log("error add effect at time freeze state ");
                }
				// While the scene is clearing, the idle length is added to the scene's effect wait
				// time.
				MapSceneManager.Instance.AddEffectWaitTime(Lenth);
			}
		}
		public void IdleEnd()
		{
			if (OnReleaseAni) { return; }
			ChangePosAndIdleAni();
		}
		public void ChangePosAndIdleAni()
		{
			if (Finish) { return; }
			// A positive idle_new_animation picks a fresh random idle clip each cycle. Otherwise
			// the same idle clip is replayed.
			if(csv.idle_new_animation > 0)
			{
				PlayRandomEffectAni(IdleAniName,true);
			}
			else
			{
				Animator_Effect.Play(CuridleAniname);
			}
			PlayRandomMoveAni();
		}
		public void SetRandomPos()
		{
			var rect = ActorSpiteRect;
			var x = UnityEngine.Random.Range(rect.xMin, rect.xMax);
			var y = UnityEngine.Random.Range(rect.yMin, rect.yMax);
			transform.localPosition = new Vector3(x, y, 0);
			// The unit moves to a random point in the rectangle, and the move animator's child
			// goes back to zero so the move clip starts from there.
			Animator_Move.transform.localPosition = Vector3.zero;
		}
		/// <summary>
		/// The suffix chosen on first use is shared by born, idle and death, so born_2 leads to
		/// idle_2 when both exist. OnRelease does not reset it, so a pooled unit keeps its suffix.
		/// </summary>
		int cur_random_index = -1;
		public bool PlayRandomEffectAni(string name,bool forceRandom = false)
		{
			bool isMatchAniname;
			if (name == IdleAniName) 
			{
				StartEffect = true;
			}
			// Clips match by substring, so "idle" also matches "idle_1", "idle_2" and so on. With
			// no match the call returns false and nothing plays.
			var clips = GetAnimationClip(name);
			if(clips.Count == 0) { return false; }
			string playeraniname = name;
			if(clips.Count == 1) { playeraniname = clips[0].name; }
			else 
			{
				if(cur_random_index < 0)
				{
					// Suffixes are 1-based. With three matching clips the index is 1, 2 or 3, and
					// the name tried is for example "idle_2".
					cur_random_index = UnityEngine.Random.Range(0, clips.Count) + 1;
				}
				playeraniname = $"{name}_{cur_random_index}";
				isMatchAniname = false;
				clips.ForEach(a => 
				{
					if(a.name == playeraniname)
					{
						isMatchAniname = true;
					}
				});
				// If no clip has that exact name, or forceRandom is set, one of the matching clips
				// is picked through FC.GetRandomOne.
				if(!isMatchAniname || forceRandom)
				{
                    playeraniname = FC.GetRandomOne(clips, new SRandom()).name;
                }			
			}
			if(name == IdleAniName)
			{
				CuridleAniname = playeraniname;
			}
            Animator_Effect.Play(playeraniname);
			return true;
        }
		public void ReleaseAniEnter()
		{
			OnReleaseAni = true;
		}
		public void PlayerReleaseAni()
		{
			Animator_Effect.SetTrigger(ReleaseAniname);
		}
		public void AniReleaseExit()
		{
			OnReleaseAni = false;
        }
		public bool PlayRandomMoveAni()
		{
            if (Animator_Move != null && moveClips != null && moveClips.Length > 0)
            {
                var clip = FC.GetRandomOne(moveClips, new SRandom());
                SetRandomPos();
                Animator_Move.Play(clip.name, 0, 0);
                // Update(0) applies the clip's first frame now, so the unit is not shown for a
                // frame in its old pose.
                Animator_Move.Update(0);
				return true;
            }
			return false;
		}
		List<AnimationClip> GetAnimationClip(string name)
		{
			List< AnimationClip> list = new List<AnimationClip>();
			foreach (var item in effectClips)
			{
				if(item.name.Contains(name))
				{
					list.Add(item);
				}
			}
			return list;
		}
		/// <summary>
		/// 结束
		/// </summary>
		public void EffectFinish(bool immediately)
		{
			if (!active) { return; }
            // An immediate finish skips the death animation.
            if (!immediately)
			{
				StartEnd();
			}
			else
			{
				End();
			}
		}
		void StartEnd()
		{
			// Finish stops the Effect-mode timer and idle repositioning while death plays. Without
			// a death clip, the unit ends at once.
			Finish = true;
			if (!PlayRandomEffectAni(DeathAniname))
			{
				EffectAniDone();
			}
		}
		public void EffectAniDone()
		{
			End();
		}
		public void End()
		{
			// Guarded so a unit released once is not released again, for example by both
			// OnClearBattleEffect and a death exit.
			if (!active) { return; }
			GroupObjectPool<ActorEffectUnit>.I.Release(this);
		}

        public void OnGet()
        {
			CuridleAniname = null;
			gameObject.SetActive(true);
			// Update(0) applies the animator's state right away on reuse. A freeze that is already
			// running is applied to the new unit here.
			Animator_Effect.Update(0);
			active = true;
            if (GameDriver.I.TimeFreeze)
			{
				OnGameFreeze(true);
			}
        }

        public void OnRelease()
		{
			transform.parent = MapScene.NotDestoryTran;
			gameObject.SetActive(false);
			// The controller is told only after the unit is deactivated, and this may end the
			// controller when it was the last unit.
			SkillEffectCtrl.EffectUnitEnd(this);
			Finish = false;
			OnReleaseAni = false;
			StartEffect = false;
			Count = 0;
			Lenth = 0;
			active = false;
            IgnoreTimeFreeze = false;
            Animator_Effect.speed = 1;
            if (Animator_Move != null)
                Animator_Move.speed = 1;
        }

        public void OnUpdate(float deltaTime)
        {
            if (!active)
            {
                return;
            }
            if (Mode != ActorEffectUnitMode.Effect || !StartEffect || Finish) return;
			Count += deltaTime;
			// For example, with Lenth 3, a unit whose idle started 3 s of ticks ago begins its
			// death animation.
			if (Count >= Lenth)
			{
				StartEnd();
			}
		}
		/// <summary>
        /// skillctrl 调用
        /// </summary>
        public void SetAlphaEffectByCtrl(Color c)
		{
			foreach (var item in SRs)
			{
                item.color = c;
            }
		}
	}
}
