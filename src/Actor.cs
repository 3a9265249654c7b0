using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// A unit in the game world (the player, monsters, supplies), built by ActorFactory from the
    /// actor table.
    /// </summary>
    public class Actor
    {
        public CsvActor Csv { get; private set; }
        /// <summary>
        /// The map scene the actor is on (null when off the map).
        /// </summary>
        public object Map { get; set; }
        public ActorState State { get; set; } = ActorState.Alive;
        public Vector2 Pos { get; set; }
        public Team Team { get; set; } = Team.Enemy;
        public int HP { get; set; }
        public int MaxHP { get; set; }
        /// <summary>
        /// Absorbs damage before HP; refilled to MaxShell at each battle start.
        /// </summary>
        public int Shell { get; set; }
        public int MaxShell { get; set; }
        public float MoveSpeed { get; set; }
        public float GetHPScale => MaxHP <= 0 ? 0 : (float)HP / MaxHP;
        public List<ActorBuff> BuffList { get; } = new List<ActorBuff>();
        public IEnumerable<ActorBuff> Buffs => BuffList;
        public SkillNode SummonEffectNode { get; set; }
        public SkillNode SuppliesEffectNode { get; set; }
        public bool IsChillState { get; set; }
        public List<object> MapFuncs { get; } = new List<object>();

        public virtual void Init(CsvActor csv, int x, int y)
        {
            Csv = csv;
            MaxHP = HP = csv.hp;
            MaxShell = Shell = csv.shell;
            MoveSpeed = csv.move_speed;
            Pos = new Vector2(x, y);
        }

        public bool IsDead() => State == ActorState.Dead;

        public bool IsEnemy(Actor other) => other != null && Team.IsEnemyEach(other.Team);

        /// <summary>
        /// A gain buff goes on allies (self included), an abnormal one on enemies.
        /// </summary>
        public bool CheckBuffCanAdd(Actor target, int buffId)
        {
            var csv = CsvManager.Instance.GetCsvActorBuff(buffId);
            if (csv == null || target == null || target.IsDead()) return false;
            return csv.buff_type == EnumBuffType.Gain ? !IsEnemy(target) : IsEnemy(target);
        }

        /// <summary>
        /// The shell takes the damage first (the player's loss raises OnPlayerLoseShell), the rest comes off HP;
        /// at 0 HP the actor dies.
        /// </summary>
        public void LoseHP(int damage, Actor attacker, SkillNode node)
        {
            if (IsDead() || damage <= 0) return;
            int shell = Mathf.Min(Shell, damage);
            if (shell > 0)
            {
                Shell -= shell;
                damage -= shell;
                if (this is Player) SingletonObj<EventHub>.I.NotifyPlayerLoseShell(shell);
                if (damage == 0) return;
            }
            HP = Mathf.Max(0, HP - damage);
            SingletonObj<EventHub>.I.NotifyActorLoseHP(this, damage);
            if (HP == 0) SingletonObj<ActorManager>.I.Die(this, attacker, node);
        }
    }
}
