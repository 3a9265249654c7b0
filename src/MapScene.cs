using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The battle map of one level: the actors' scene objects and the room data.
    /// </summary>
    public class MapScene : MonoBehaviour
    {
        /// <summary>
        /// At most this many melee attacks per node and frame.
        /// </summary>
        public const int MaxMeleePerFrame = 4;

        private static Transform notDestoryTran;
        /// <summary>
        /// Root of pooled effect objects, kept across scenes.
        /// </summary>
        public static Transform NotDestoryTran
        {
            get
            {
                if (notDestoryTran == null)
                {
                    var go = new GameObject("NotDestoryTran");
                    DontDestroyOnLoad(go);
                    notDestoryTran = go.transform;
                }
                return notDestoryTran;
            }
        }

        public Transform NoLogicEffect { get; private set; }
        public Dictionary<int, ActorObj> ActorDic { get; } = new Dictionary<int, ActorObj>();
        public MapRoomData MapRoomData { get; private set; }

        /// <summary>
        /// Damage numbers: hits on an actor are summed for this many seconds before the sum shows.
        /// </summary>
        public const float DamageDelay = 0.2f;
        /// <summary>
        /// How many seconds each damage sum shows.
        /// </summary>
        public const float DamageShowTime = 0.8f;

        private int nextKey;
        private readonly Dictionary<Actor, ActorHpEffectData> hpEffects = new Dictionary<Actor, ActorHpEffectData>();
        private float damageWait;
        private readonly Dictionary<MeleeEffectNode, int> meleeCount = new Dictionary<MeleeEffectNode, int>();

        /// <summary>
        /// Places the player in the middle; the enemies come in waves (LevelManager).
        /// </summary>
        public void Init(CsvLevel level, Player player)
        {
            NoLogicEffect = new GameObject("NoLogicEffect").transform;
            NoLogicEffect.SetParent(transform, false);
            MapRoomData = new MapRoomData(this, level);
            SingletonObj<MapRoomsManager>.I.CurMapRoomData = MapRoomData;
            SingletonObj<EventHub>.I.OnActorLoseHP += OnActorLoseHP;
            if (player != null)
            {
                player.Pos = Vector2.zero;
                AddActor(player);
            }
        }

        /// <summary>
        /// The actors spread on an oval round the middle (radius across, 5/8 of it up; a random turn).
        /// </summary>
        public List<Actor> SpawnWave(IList<int> ids, SRandom srand, float radius = 8)
        {
            var list = new List<Actor>();
            float turn = srand.NextFloat() * Mathf.PI * 2;
            for (int i = 0; i < ids.Count; i++)
            {
                float a = turn + Mathf.PI * 2 * i / ids.Count;
                var actor = SingletonObj<ActorManager>.I.Spawn(ids[i], new Vector2(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius * 0.625f));
                if (actor != null) list.Add(actor);
            }
            return list;
        }

        public ActorObj AddActor(Actor actor)
        {
            var name = actor.Csv != null && !string.IsNullOrEmpty(actor.Csv.prefab) ? actor.Csv.prefab : "Actor";
            var obj = AssetManager.LoadPrefab<ActorObj>("Actor/" + name, true, transform);
            obj.name = $"{name}_{nextKey}";
            obj.Init(actor);
            actor.Map = this;
            ActorDic[nextKey++] = obj;
            return obj;
        }

        public void RemoveActor(Actor actor)
        {
            foreach (var kv in ActorDic)
            {
                if (kv.Value != null && kv.Value.Actor == actor)
                {
                    ActorDic.Remove(kv.Key);
                    actor.Map = null;
                    Destroy(kv.Value.gameObject);
                    return;
                }
            }
        }

        public ActorObj GetActorObj(Actor actor)
        {
            if (actor == null) return null;
            foreach (var kv in ActorDic)
            {
                if (kv.Value != null && kv.Value.Actor == actor) return kv.Value;
            }
            return null;
        }

        public bool CheckMeleeCanAdd(MeleeEffectNode node)
        {
            meleeCount.TryGetValue(node, out var n);
            if (n >= MaxMeleePerFrame) return false;
            meleeCount[node] = n + 1;
            return true;
        }

        void LateUpdate()
        {
            meleeCount.Clear();
        }

        /// <summary>
        /// While Show damage is on, a hit adds to its actor's sum (the first one starts the delay).
        /// </summary>
        private void OnActorLoseHP(Actor actor, int hp)
        {
            if (!GameData.GetData().ShowDamage) return;
            if (!hpEffects.TryGetValue(actor, out var data))
            {
                if (hpEffects.Count == 0) damageWait = DamageDelay;
                hpEffects[actor] = data = ObjectPool<ActorHpEffectData>.I.Get();
            }
            data.DelayNormalHpSum += hp;
        }

        /// <summary>
        /// After the delay one number per hit actor shows its sum over the actor.
        /// </summary>
        void Update()
        {
            if (hpEffects.Count == 0 || (damageWait -= Time.deltaTime) > 0) return;
            foreach (var kv in hpEffects)
            {
                var text = new GameObject("damage").AddComponent<UnityEngine.UI.Text>();
                text.transform.SetParent(NoLogicEffect, false);
                text.transform.position = kv.Key.Pos.ToV3();
                text.text = kv.Value.DelayNormalHpSum.ToString();
                StartCoroutine(HideDamage(text.gameObject));
                ObjectPool<ActorHpEffectData>.I.Release(kv.Value);
            }
            hpEffects.Clear();
        }

        private System.Collections.IEnumerator HideDamage(GameObject number)
        {
            yield return new WaitForSeconds(DamageShowTime);
            Destroy(number);
        }

        void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnActorLoseHP -= OnActorLoseHP;
            foreach (var data in hpEffects.Values)
            {
                ObjectPool<ActorHpEffectData>.I.Release(data);
            }
            foreach (var kv in ActorDic)
            {
                if (kv.Value != null && kv.Value.Actor != null && kv.Value.Actor.Map == (object)this) kv.Value.Actor.Map = null;
            }
            if (SingletonObj<MapRoomsManager>.I.CurMapRoomData == MapRoomData) SingletonObj<MapRoomsManager>.I.CurMapRoomData = null;
        }
    }
}
