// Stand-in for the Giftiz binding (rewards button): a plain button state and logged calls.
using UnityEngine;

public static class GiftizBinding
{
    public enum GiftizButtonState { Optional, OptionalEarning, Redeemable, Required }

    /// <summary>What the Giftiz button shows; a plain field, Optional unless set.</summary>
    public static GiftizButtonState giftizButtonState = GiftizButtonState.Optional;

    public static void buttonClicked()
    {
        Debug.Log("GiftizBinding: buttonClicked");
    }

    public static void missionComplete()
    {
        Debug.Log("GiftizBinding: missionComplete");
    }
}
