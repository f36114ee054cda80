/// <summary>
/// Ways to pick which sub-items play: randomly, in sequence, or simultaneously.
/// </summary>
public enum AudioPickSubItemMode
{
    Disabled,
    Random,
    RandomNotSameTwice,
    Sequence,
    SequenceWithRandomStart,
    AllSimultaneously,
    TwoSimultaneously,
	StartLoopSequenceWithFirst,
}
