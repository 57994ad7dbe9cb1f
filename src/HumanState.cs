/*
 * Serializable saved state of one human: type, position, name, post, applied items, suit, status
 * flags and behaviour, with ToString showing the type id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HumanState
{
    public string TypeId;
    public Vector3 Position;
    public string UserDefinedName;

    public HumanCharacteristic.Post Post;
    public List<AppliedItemState> Items;
    public string CurrentSuit;

    public bool Purchased;
    public bool Found;
    public bool IsNew;
    public bool IsOpen;

    public HumanBehaviourState Behaviour;

    public override string ToString()
    {
        return TypeId + " [State]";
    }
}
