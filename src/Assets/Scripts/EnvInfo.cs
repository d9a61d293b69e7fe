/*
 * Holds a baked wall's ID, type, teleport destination, visibility and outline polygon.
 */
using UnityEngine;

public class EnvInfo : MonoBehaviour
{
	public int ID;
	public EnvTypes Type;
	public int IDDestination;
	public bool Visible = true;
	public Vector2[] Poly;
}
