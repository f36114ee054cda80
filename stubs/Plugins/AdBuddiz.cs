// Stand-in for the AdBuddiz binding (ads): logs its calls and shows nothing.
using UnityEngine;

public static class AdBuddizBinding
{
    public static void init()
    {
        Debug.Log("AdBuddizBinding: init");
    }

    public static void showAd()
    {
        Debug.Log("AdBuddizBinding: showAd");
    }
}
