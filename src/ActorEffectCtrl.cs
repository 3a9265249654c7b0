/*
 * Spawns and manages a group of pooled ActorEffectUnit visuals for one buff or standalone effect.
 * The Init methods compute how many units to create from the effect rectangle and the effect's CSV
 * row. Each unit is placed either at once or after a random freeze-aware delay. The controller
 * keeps the list of live units and the pending wait objects. Units report back through
 * EffectUnitEnd, and when the last one leaves, End returns the controller to its pool. Finsh,
 * RemoveUnit and OutBurst drive the units from outside, and Update keeps the controller on an
 * optional followed transform.
 */
using Swift;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
	public class ActorEffectCtrlPool : ObjectPool<ActorEffectCtrl>
	{
		/// <summary>
		/// The loaded object is parented under MapScene.NotDestoryTran, and its ActorEffectCtrl
		/// component becomes the pooled item.
		/// </summary>
		protected override ActorEffectCtrl CreateNewOne()
		{
			return AssetManager.LoadActorEffectCtrl(true, MapScene.NotDestoryTran).GetComponent<ActorEffectCtrl>();
		}
	}
	public class ActorEffectCtrl : MonoBehaviour, IPoolItem, IAlphaAjust
	{
		/// <summary>
		/// Live units. A unit is added when it is created and removed in EffectUnitEnd. When the
		/// list becomes empty, End runs.
		/// </summary>
		public List<ActorEffectUnit> ActorEffects = new List<ActorEffectUnit>();
		/// <summary>
		/// Delay objects still being waited on by coroutines. End uses this list to stop them and
		/// give them back to their pool.
		/// </summary>
		List<WaitForSecondsWithFreeze> FreezeCor = new List<WaitForSecondsWithFreeze>();
		Rect ActorEffectRect;
        public int ActorBuffCount;
		/// <summary>
		/// When set, Update copies this transform's position every frame. OnRelease clears it.
		/// </summary>
		Transform FollowTrans=null;
		Vector3 delatV;
		/// <summary>
		/// 关联ActorBuff
		/// </summary>
		public ActorBuff ActorBuff;
		public bool active;
		CsvActorEffect csv;
		/// <summary>
		/// 需要patten去创建
		/// </summary>
		public void InitActorBuffSkill(ActorBuff buff, ActorObj actorObj, 
			Vector3 Pos, Vector3 dir, bool useHitPos, string unitTid,Transform fllowTrans)
		{
			ActorBuff = buff;
			if(fllowTrans != null)
			{				
				FollowTrans = fllowTrans;
				transform.position = FollowTrans.position;
			}	
			csv= CsvManager.Instance.GetActorEffect(buff.CsvActorBuff.buff_effect);
			if (csv == null) { return; }
			ActorEffectRect = actorObj.RectEffect;
			// Unit count is width × height × extra_count_perunit, truncated toward zero. For
			// example, 2 × 1.5 × 0.5 = 1.5 gives 1.
			int effetc_count = (int)(actorObj.RectEffect.width * actorObj.RectEffect.height*csv.extra_count_perunit);
			effetc_count = MU.SetMax(effetc_count, 5);
			// A zero count makes a single unit at once at Pos, facing dir. useHitPos true places
			// it in world space, false in local space.
			if (effetc_count == 0)
			{
				CreateEffectUnit(Pos, dir, !useHitPos, unitTid);
				return;

			}
			// Otherwise count + 1 units are made, so a count of 3 gives 4. Each is placed at a
			// random local point in the rectangle, faces right, and appears after a 0–0.7 s delay.
			// Pos and dir are not used on this path.
			for (int i = 0; i < effetc_count+1; i++)
			{
				float x = 0;
				float y = 0;
				x = Random.Range(actorObj.RectEffect.xMin, actorObj.RectEffect.xMax);
				y = Random.Range(actorObj.RectEffect.yMin, actorObj.RectEffect.yMax);
				var delay = Random.Range(0f, 0.7f);
				var cor = CreateEffectUnit(new Vector3(x, y, 0), Vector3.right, delay, true, unitTid);
				StartCoroutine(cor);
			}
		}
		private void Update()
		{
			if (FollowTrans == null) { return; }
			transform.position = FollowTrans.position;
        }
        public void InitActorbuffWithOutPostion(ActorBuff buff, ActorObj actorObj, string unitTid,Transform fllowTrans)
		{
			InitActorBuffSkill(buff, actorObj, Vector3.zero, Vector3.zero, false, unitTid,fllowTrans);
		}	
		public void InitActorBuffWithRandomPotion(ActorBuff buff, ActorObj actorObj ,string unitTid,Transform fllowTrans)
		{
			if (fllowTrans != null)
			{
				transform.position = fllowTrans.position;
			}
			// The world position of the controller's origin, cast to Vector2 so z is dropped. With
			// useHitPos true, a zero-count spawn uses it as a world position.
			var p = (Vector2)transform.TransformPoint(Vector3.zero);
			InitActorBuffSkill(buff, actorObj, p, MapEx.GetRandomDir(Vector3.zero, new SRandom()), true, unitTid, fllowTrans);
		}
		/// <summary>
		/// 需要patten去创建
		/// </summary>
		public void InitActorEffectWithOutBuffSkill(string name, Rect RectEffect,Transform fllowTrans, bool ignoreFreeze = false)
		{
			if(fllowTrans != null)
			{
				FollowTrans = fllowTrans;
				transform.position = FollowTrans.position;
			}
			csv = CsvManager.Instance.GetActorEffect(name);
			ActorEffectRect = RectEffect;
			// Same count rule as InitActorBuffSkill, but no buff is kept. Units are created in
			// Effect mode, so their lifetime comes from the CSV idle length.
			int effetc_count = (int)(ActorEffectRect.width * ActorEffectRect.height * csv.extra_count_perunit);
			effetc_count = MU.SetMax(effetc_count, 5);
            if (effetc_count == 0)
			{
				// Zero count: one unit, placed synchronously at the controller's local origin and
				// renamed to name.
				var effectUnit = GroupObjectPool<ActorEffectUnit>.I.Get(csv.name);
				effectUnit.transform.parent = gameObject.transform;
				effectUnit.transform.localPosition = Vector3.zero;
				ActorEffects.Add(effectUnit);
				effectUnit.name = name;
                effectUnit.Init(csv, this, ignoreFreeze);
				return;
			}
			for (int i = 0; i < effetc_count+1; i++)
			{
				float x = 0;
				float y = 0;
				x = UnityEngine.Random.Range(ActorEffectRect.xMin, ActorEffectRect.xMax);
				y = UnityEngine.Random.Range(ActorEffectRect.yMin, ActorEffectRect.yMax);
				var delay = UnityEngine.Random.Range(0f, 0.7f);
				var cor = CreateEffectUnitNoLogic(name, new Vector3(x, y, 0), delay, ignoreFreeze);
				StartCoroutine(cor);
			}
		}
		IEnumerator CreateEffectUnitNoLogic(string name,Vector3 localPos, float delay, bool ignoreFreeze)
        {
			// The delay comes from a pooled wait object, which is recorded in FreezeCor until it
			// completes. If End stops this coroutine, End releases the wait object itself.
			var w = ObjectPool<WaitForSecondsWithFreeze>.I.Get();
            w.Start(delay);
            FreezeCor.Add(w);
            yield return w;
			ReleaseFreezeCor(w);
			// The unit is only created if a map scene is still current when the delay ends.
			if (MapSceneManager.CurMapScene != null)
			{
				var effectUnit = GroupObjectPool<ActorEffectUnit>.I.Get(csv.name);
				effectUnit.transform.parent = this.gameObject.transform;
				effectUnit.transform.localPosition = localPos;
				ActorEffects.Add(effectUnit);
				effectUnit.Init(csv, this, ignoreFreeze);
			}
			
		}
		IEnumerator CreateEffectUnit(Vector3 pos, Vector3 dir, float delay, bool isLocalPos, string unitTid)
		{
			var w = ObjectPool<WaitForSecondsWithFreeze>.I.Get();
			w.Start(delay);
			FreezeCor.Add(w);
			yield return w;
			ReleaseFreezeCor(w);
			CreateEffectUnit( pos,  dir,  isLocalPos,  unitTid);
		}
		void ReleaseFreezeCor(WaitForSecondsWithFreeze w)
		{
			FreezeCor.Remove(w);
			w.ReleaseSafe();
		}
		void CreateEffectUnit(Vector3 pos, Vector3 dir, bool isLocalPos, string unitTid)
		{
			// No unit is made when the buff is gone or its CSV row sets close_buff_ani. A scene
			// that has gone away or a detached buff finishes the whole controller at once instead.
			if (ActorBuff == null || ActorBuff.CsvActorBuff.close_buff_ani) { return; }
			if (MapSceneManager.CurMapScene == null || ActorBuff == null || !ActorBuff.Attach)
			{
				Finsh(true);
				return;
			}
			var effectUnit = GroupObjectPool<ActorEffectUnit>.I.Get(csv.name);
           // Parented to the controller, so units move with it and a local position is relative to
           // it.
           effectUnit.transform.parent = gameObject.transform;
			if (isLocalPos)
			{
				effectUnit.transform.localPosition = pos;
			}
			else
			{
				effectUnit.transform.position = pos;
			}
			effectUnit.transform.right = dir;
			ActorEffects.Add(effectUnit);
            effectUnit.Init(ActorEffectRect, csv, unitTid, this);
        }
        public void RemoveUnit(string tid)
        {
			ActorEffectUnit unit = null;
			// Only the first unit whose tid matches is finished. It runs its non-immediate finish,
			// so a death animation plays if one exists.
			foreach (var item in ActorEffects)
			{
                if (item.tid == tid)
				{
					unit = item;
					break;
				}
            }
			if (unit == null) { return; }
			unit.EffectFinish(false);
        }
        public void Finsh(bool immediately)
		{
			// Pending delayed spawns are cancelled first. With no live units, nothing would ever
			// call EffectUnitEnd, so End is called directly.
			StopAllCoroutines();
			if (ActorEffects.Count == 0)
			{
				End();
				return;
			}
			// The list is copied because each unit's release calls EffectUnitEnd, which removes it
			// from ActorEffects during the loop.
			var tmp = ActorEffects.ToArray();
			foreach (var item in tmp)
			{
				item.EffectFinish(immediately);
			}
		}
		public void EffectUnitEnd(ActorEffectUnit unit)
		{
			ActorEffects.Remove(unit);
			if (ActorEffects.Count == 0)
			{
				End();
			}
		}
		public void End()
		{
			// The active flag makes End run once per pool cycle: Release triggers OnRelease, which
			// clears active.
			if (!active) { return; }
			ObjectPool<ActorEffectCtrl>.I.Release(this);
			SingletonObj<EventHub>.I.NotifyOnRemoveActorBuffObj(this);
			while (FreezeCor.Count > 0)
			{
				var w = FreezeCor[0];
				StopCoroutine(w);
				ReleaseFreezeCor(w);
			}
		}

		public void OutBurst()
		{
			// Copied so the loop does not depend on the list staying unchanged while each unit's
			// release trigger is set.
			var tmp = ActorEffects.ToArray();
			foreach (var item in tmp)
			{
				item.PlayerReleaseAni();
			}
		}
		public void OnGet()
		{
			gameObject.SetActive(true);
			// The name includes the hash code so each pooled controller is unique in the scene
			// hierarchy.
			name = $"SkillEffectCtrl {GetHashCode()}";
			active = true;
        }
		public void OnRelease()
		{
			gameObject.SetActive(false);
			active = false;
			ActorBuff = null;
			FollowTrans = null;
			ActorBuffCount = 0;
		}
		/// <summary>
		/// 设置透明度
		/// </summary>
		public void SetAlphaEffect()
		{
			if (!active) { return; }
			// One colour, derived from the buff's ReleaseNode, is pushed to every live unit's
			// sprites.
			var c = UIUtils.GetAlpha(this, ActorBuff.ReleaseNode);
			foreach (var item in ActorEffects)
			{
				item.SetAlphaEffectByCtrl(c);	
			}
		}
	}
}
