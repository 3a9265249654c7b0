/*
 * Holds ActorObjInfo, a serializable record of an id and an x/y position, and OrganObj, a child
 * visual attached to an actor. OrganObj mirrors the owner's animator by clip name, flips by
 * rotating about a given axis, and sets its sprite sorting order from CSV layers or relative to
 * the player. Awake gives it a UID and an animation state machine and subscribes to die-animation
 * ends. Init binds it to its owner, skill node and CSV row, and End restores the parent offset and
 * destroys it. Summon organs can also follow an ActorObj each frame.
 */
using AnimationDradavio;
using Swift;
using System.Collections.Generic;
using UnityEngine;
namespace Dradavio
{
    public class ActorObjInfo : SerializableData
    {
        public int ID;
        public float X;
        public float Y;
        public ActorObjInfo()
        {

        }
        public ActorObjInfo(int id, float x, float y)
        {
            ID = id;
            X = x;
            Y = y;
        }
        /// <summary>
        /// Fields are passed by ref between BeginSync and EndSync in the order ID, X, Y.
        /// </summary>
        protected override void Sync()
        {
            BeginSync();
            SyncInt(ref ID);
            SyncFloat(ref X);
            SyncFloat(ref Y);
            EndSync();
        }
    }
    public class OrganObj : MonoBehaviour
    {
        Animator Animator;
        Animator OwnerAnimator;
        SpriteRenderer render;
        protected CsvSkillNodeEffect CsvOrgan;
        public string UID;
        public SkillNode SkillNode;
        GameObject ShadowObj;
        public bool IsSummonOrgan;
        Actor Owner;
        Vector3 parentOrlPos;
        public List<string> AniNames = new List<string>();
        private bool flipx;
        void Awake()
        {
            // The UID keys both the state machine and the die-animation event filter.
            UID = FC.CreateUID();
            Animator = GetComponentInChildren<Animator>();
            render = GetComponentInChildren<SpriteRenderer>();
            AnimationStatesManager.Ins.CreatMachine<AnimatorMachine>(UID, gameObject);

            SingletonObj<EventHub>.I.OnDieAnimationEnd += OnDieAnimationEnd;
            ShadowObj = transform.Find("shadow")?.gameObject;
        }
        private void OnDieAnimationEnd(string uid)
        {
            // The die event is broadcast, so only the matching UID removes and destroys this
            // organ.
            if (uid != UID) { return; }
            SingletonObj<EventHub>.I.NotifyOnRenoveOrganObj(this);
            Destroy(gameObject);
        }
        public void Init(Animator ownerAnimator, Actor actor, SkillNode skillNode, CsvSkillNodeEffect csv)
        {
            IsSummonOrgan = skillNode is SummonEffectNode;
            Owner = actor;
            OwnerAnimator = ownerAnimator;
            SkillNode = skillNode;
            // The parent's position is saved before any CSV offset is applied, so End can put it
            // back.
            parentOrlPos = transform.parent.localPosition;
            if (!IsSummonOrgan && csv.OffSet != Vector2.zero)
            {
                transform.parent.localPosition = csv.OffSet;
            }
            render.sortingLayerName = "actor";
            CsvOrgan = csv;
            if (ShadowObj != null)
            {
                // Only summon organs show the shadow.
                ShadowObj.SetActive(IsSummonOrgan);
            }
        }
        public void AdjustLayer(bool useBackDir)
        {
            if (useBackDir)
            {
                // The sorting order is the CSV layer + 5020. For example, layer_back 3 gives 5023.
                render.sortingOrder = CsvOrgan.layer_back + 5000 + 20;
            }
            else
            {
                render.sortingOrder = CsvOrgan.layer_front + 5000 + 20;
            }
        }
        public void AdjustLayer(string dir)
        {
            // Front maps to layer_back, Left and Right to layer_left, and any other direction to
            // layer_front.
            if (dir == AnimationDirection.Front)
            {
                render.sortingOrder = CsvOrgan.layer_back + 5000 + 20;
            }
            else if (dir == AnimationDirection.Left || dir == AnimationDirection.Right)
            {
                render.sortingOrder = CsvOrgan.layer_left + 5000 + 20;
            }
            else
            {
                render.sortingOrder = CsvOrgan.layer_front + 5000 + 20;
            }
        }
        public void SyncAni(string aniName, bool _flipX, Vector3 axis, Vector3 centerPos)
        {
            if (!OwnerAnimator.isActiveAndEnabled) { return; }
            // An empty aniName falls back to the owner's current clip name.
            string name = string.IsNullOrEmpty(aniName) ? OwnerAnimator.GetCurAniName() : aniName;
            if (string.IsNullOrEmpty(name))
            {
                Debug.Log($"can not find animation organ = {CsvOrgan.id}");
                return;
            }

            // Move variants that this organ lacks are played as plain "move".
            if (!AniNames.Contains(name) && name.Contains("move"))
            {
                name = "move";
            }
            // Die is compared with aniName, not the resolved name. It goes through the state
            // machine with the IgnoreFreeze flag instead of a direct Play.
            if (aniName == AnimationStateName.Die)
            {
                AnimationStatesManager.Ins.SetMachineState(UID, aniName, new Dictionary<string, object>() { { AnimationStateAddFlag.IgnoreFreeze, "" } });
            }
            else
            {
                Animator.Play(name);
            }
            Flipx(_flipX, axis, centerPos);
        }
        void Flipx(bool value, Vector3 axis, Vector3 centerPos)
        {
            // The organ only rotates when the flip state changes, so repeated calls with the same
            // value do not undo the rotation. Summon organs never flip.
            if (value == flipx || IsSummonOrgan) { return; }
            flipx = value;
            transform.RotateAround(centerPos, axis, 180);
        }
        public void SetAniTrigger(string aniName)
        {
            Animator.SetTrigger(aniName);
        }

        public void Freeze(bool freeze)
        {
            Animator.speed = freeze ? 0 : 1;
        }
        public void End()
        {
            // The parent's local position goes back to the value saved in Init before the object
            // is destroyed.
            transform.parent.localPosition = parentOrlPos;
            Destroy(gameObject);
        }
        void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnDieAnimationEnd -= OnDieAnimationEnd;
            AnimationStatesManager.Ins.RemoveMachie(UID);
        }
        ActorObj Follower;
        float SpeedAdd = 0.4f;
        float SpeedReduce = 0.5f;
        SummonMoveState SummonState;
        float CurSpeed;
        const float MinRange = 1f;
        const float MaxRange = 1.5f;
        public void SetFollower(ActorObj follower)
        {
            Follower = follower;
        }
        void Update()
        {
            if (Follower == null)
            {
                return;
            }
            var dis = Vector3.Distance(transform.position, Follower.transform.position);
            // Between MinRange and MaxRange the previous speed is kept. An organ approaching from
            // 2 units away keeps moving until it is within 1, then waits until the gap exceeds
            // 1.5.
            if (dis > MaxRange)
            {
                CurSpeed = Follower.MoveSpeed;
            }
            else if (dis <= MinRange)
            {
                CurSpeed = 0;
                SummonState = SummonMoveState.Stop;
            }
            // Cast to Vector2 so movement stays in the x/y plane.
            var dir = (Vector2)(Follower.transform.position - transform.position);
            transform.position += (Vector3)dir.normalized * CurSpeed * Time.deltaTime;


            {
                var player = Player.GetPlayer();
                var isfront = player == null || transform.position.y > player.Pos.y;//在玩家的脚前面
                var offsetY = player == null ? 0 : transform.position.y - player.Pos.y;//和玩家的距离
                if (isfront)
                {
                    // Sorting falls as height above the player grows. 0.5 above gives 4950, while
                    // 0.5 below gives 5100 + 50 = 5150. With no player, offsetY is 0, so the value
                    // is 5000.
                    render.sortingOrder = (int)(5000 - offsetY * 100);
                }
                else
                {
                    render.sortingOrder = (int)(5100 - offsetY * 100);
                }
            }
        }
        enum SummonMoveState
        {
            /// <summary>
            /// 停止
            /// </summary>
            Stop,
            /// <summary>
            /// 移动中
            /// </summary>
            Move,
        }

        public void SetPos(Vector3 pos)
        {
            transform.position = pos;
        }
    }
}
