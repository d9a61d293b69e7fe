/*
 * When CheckScale is on, scans every scene GameObject each frame and logs the name, material name
 * and local scale of rendered objects whose scale is not uniform across x, y and z.
 */
using UnityEngine;

public class Tester : MonoBehaviour {
    public bool CheckScale;

    // Update is called once per frame
    void Update () {
        if (!CheckScale)
            return;

        Object[] GameObjects = FindSceneObjectsOfType(typeof(GameObject)); 

     foreach (GameObject GameObject in GameObjects) { 
            if (GameObject.renderer != null && GameObject.renderer.material != null)
            {
                float x = GameObject.transform.localScale.x;
                float y = GameObject.transform.localScale.y;
                float z = GameObject.transform.localScale.z;

                // Exact float comparison, so a scale of (1, 1, 1.0001) is reported.
                if (x != y || y != z)
                {
                    var Info = GameObject.name + 
                        " Mat: " + GameObject.renderer.material.name + 
                        " Scale: (" + 
                        x + ", " +
                        y + ", " +
                        z + ")\n";
                    Debug.Log(Info);
                }
            }
        } 
	}
}
