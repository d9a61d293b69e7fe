/*
 * Region record filled by Level's parser: corners, type, IDs and exit offset.
 */
using UnityEngine;

public class Environment
{
	public Vector2 Start;
	public Vector2 End;
	public EnvTypes Type;
	public int ID;
	public int IDDestination;
	public Vector2 OutOffset;
}
