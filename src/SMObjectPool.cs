/*
 * Extends the pool so that any StateMachine on a new instance is initialized right after base
 * creation, on both creation paths; instances created on demand in SpawnObject are initialized
 * too.
 */
using UnityEngine;

public class SMObjectPool : ObjectPool {

    protected override GameObject CreateObject()
    {
        var newObject = base.CreateObject();
        StateMachine sm = newObject.GetComponent<StateMachine>();

        if (sm)
        {
            sm.InitializeStateMachine();
        }

        return newObject;
    }

    protected override GameObject CreateObject<T>()
    {
        var newObject = base.CreateObject<T>();
        StateMachine sm = newObject.GetComponent<StateMachine>();

        if (sm)
        {
            sm.InitializeStateMachine();
        }

        return newObject;
    }

}
