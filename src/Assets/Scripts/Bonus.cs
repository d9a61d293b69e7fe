/*
 * Tags a scene object as a collectable; the tests find collectables by this component.
 */
using UnityEngine;

public class Bonus : MonoBehaviour
{
	public bool Visible = true;
}
