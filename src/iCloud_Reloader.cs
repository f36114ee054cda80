/*
 * Holds a SceneLoader reference set from the inspector and a private alert flag that starts false.
 */
using UnityEngine;

public class iCloud_Reloader : MonoBehaviour
{

	public SceneLoader SceneLoader;

    private bool AlertIsActive = false;
}
