/*
 * Moves this object toward a follower actor at 20 units per second once StartMove is called, after
 * SetMagnet has stored the flyer and follower pair and registered for per-frame updates. When it
 * comes within 0.5 units it stops and removes the flyer actor through ActorManager. The reason is
 * "skill" if the flyer's first IMagnet map function is a SuppliesReward, and "Die" otherwise.
 */
using System;
using UnityEngine;

namespace Dradavio
{
public class ActorMagnetEffect : MonoBehaviour, IUpdate
{
    const float speed = 20;
    private ActorObj follower;
    private ActorObj flyer;

    public float Range;

    private bool MoveStart;
    private bool MoveDone;

    public void OnGet()
    {
        this.RegUpdate();
    }

    public void OnRelease()
    {
        this.RegUpdate(false);
    }

    public ActorObj Follower { get { return follower; } }
    public ActorObj Flyer { get { return flyer; } }

    public void SetMagnet(ActorObj _flyActor,ActorObj _follower)
    {
        follower = _follower;
        // Clearing MoveDone lets a reused component run again, but MoveStart is only cleared on
        // arrival, so StartMove must still be called after SetMagnet.
        MoveDone = false;
        flyer = _flyActor;
        OnGet();
    }

    public void StartMove()
    {
        if(MoveStart)
        {
            return;
        }
        MoveStart = true;
    }

    public void OnUpdate(float deltaTime)
    {
        // MoveDone latches after arrival, so the flyer's removal runs once per SetMagnet.
        if(!MoveStart || follower == null || MoveDone)
        {
            return;
        }
        
        if(Vector3.Distance(transform.position, Follower.transform.position) <= 0.5f)
        {
            MoveStart = false;
            MoveDone = true;
            if(flyer != null)
            {
                // Find returns the first map function that is an IMagnet; the reason string
                // depends only on whether that one is a SuppliesReward.
                if(flyer.Actor.MapFuncs.Find(s => s is IMagnet) is SuppliesReward)
                {
                    SingletonObj<ActorManager>.I.RemoveActor(flyer.Actor,"skill");
                }
                else{
                    SingletonObj<ActorManager>.I.RemoveActor(flyer.Actor,"Die");
                }
            }
        }
        else
        {
            Vector3 dir = Follower.transform.position - transform.position;
            // The step is speed times deltaTime along the normalized direction; for example, a
            // deltaTime of 0.02 moves 0.4 units per frame whatever the remaining distance.
            transform.position += dir.normalized * deltaTime * speed;
        }
        
    }
}
}
