using AnimationDradavio;
using UnityEngine;
using Xunit;

namespace Dradavio.Tests
{
    // The effect parts no node of the first commit creates, run through their public calls.
    public class EffectPartsTests
    {
        private static ActorObj Obj(Actor a) => MapSceneManager.CurMapScene.GetActorObj(a);

        [Fact]
        public void Ray_HitsOnTheClipEvent_GoesBackToThePoolAfterIdle()
        {
            var p = Game.NewRun();
            var e = SingletonObj<ActorManager>.I.Spawn(101, new Vector2(3, 0));
            var ray = new ActorRaySkill { Owner = p, ReleaseNode = p.Brains[0].GetChildNode[0].GetChildNode[0] };
            var fx = ray.Fire("ray", Obj(p).transform, 7);
            Assert.Empty(ray.Hits);
            Game.Frames(15);
            Assert.Equal(new[] { e }, ray.Hits);
            Game.Frames(20);
            Assert.False(fx.gameObject.activeSelf);
            Object.Destroy(fx.gameObject);
            Game.Frames(1);
        }

        [Fact]
        public void Magnet_FliesToTheFollower_RemovesSuppliesAsTaken()
        {
            var p = Game.NewRun();
            var s = SingletonObj<ActorManager>.I.Spawn(101, new Vector2(4, 0));
            s.MoveSpeed = 0;
            s.MapFuncs.Add(new SuppliesReward());
            var magnet = new GameObject("drop").AddComponent<ActorMagnetEffect>();
            magnet.transform.position = Obj(s).transform.position;
            magnet.SetMagnet(Obj(s), Obj(p));
            magnet.StartMove();
            Game.Frames(20);
            Assert.Null(s.Map);
            Assert.False(s.IsDead());
            Assert.DoesNotContain(s, SingletonObj<ActorManager>.I.Actors);
        }

        [Fact]
        public void Organ_DieAnimationEnd_RemovesTheOrgan_LayersFollowTheCsv()
        {
            Game.NewRun();
            var owner = new GameObject("owner").AddComponent<Animator>();
            var mount = new GameObject("mount");
            var organ = new GameObject("organ");
            organ.transform.SetParent(mount.transform, false);
            new GameObject("ani").transform.SetParent(organ.transform, false);
            organ.transform.GetChild(0).gameObject.AddComponent<Animator>();
            organ.transform.GetChild(0).gameObject.AddComponent<SpriteRenderer>();
            var o = organ.AddComponent<OrganObj>();
            var csv = CsvManager.Instance.GetCsvSkillNodeEffect(1);
            o.Init(owner, Player.GetPlayer(), new SummonEffectNode(), csv);
            o.AdjustLayer(AnimationDirection.Front);
            Assert.Equal(5020 + csv.layer_back, organ.GetComponentInChildren<SpriteRenderer>().sortingOrder);
            OrganObj removed = null;
            SingletonObj<EventHub>.I.OnRemoveOrganObj += x => removed = x;
            o.SyncAni(AnimationStateName.Die, false, Vector3.up, Vector3.zero);
            Game.Frames(4);
            Assert.Same(o, removed);
            Assert.True(o == null);
        }

        [Fact]
        public void HpEffectData_PoolPrewarms_ReleaseZeroes()
        {
            var d = ObjectPool<ActorHpEffectData>.I.Get();
            d.DelayNormalHpSum = 5;
            d.DelayCirtHpSum = 7;
            ObjectPool<ActorHpEffectData>.I.Release(d);
            Assert.Equal(0, d.DelayNormalHpSum + d.DelayCirtHpSum);
        }
    }
}
