/*
 * Enumerates environment tile kinds; Count comes last and equals the number of kinds before it,
 * 12.
 */
using UnityEngine;


public enum EnvTypes
    : int
{
    Normal = 0,
    Red,
    Blue,
    Kill,
    Bonus,
    End,
    TeleportIn,
    TeleportOut,
    Revert,
    RevertOnce,
    RevertAndBouce,
    RevertAndBouceOnce,
    Count,
}
