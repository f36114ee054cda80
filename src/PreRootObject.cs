/*
 * Runs the ad binding's init on start and loads "RootScene" when Go is called.
 */
using UnityEngine;

public class PreRootObject : MonoBehaviour
{
	tk2dTextMesh UpdateLabel;

    // Use this for initialization
    void Start()
    {
        AdBuddizBinding.init();
    }

    public void Go()
    {
        Application.LoadLevel("RootScene");
    }
}
