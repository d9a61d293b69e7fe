/*
 * Value type holding only a 2D position for a collectable.
 */
using UnityEngine;

public struct Collectable
{
    public Vector2 Pos;
}
