/*
 * Checks NameHelper's conversions in both directions: enum keys to strings and back, and seconds
 * to "m:ss" text and back.
 */
using System;
using Xunit;

public class NameHelperTests
{
    [Fact]
    public void KeysRoundTripAndUnknownNamesGiveNone()
    {
        // Every enum value must map to a string that maps back to the same value.
        foreach (GroundUnitType type in Enum.GetValues<GroundUnitType>())
        {
            Assert.Equal(type, NameHelper.StringToGroundUnitType(NameHelper.GroundUnitTypeToString(type)));
        }
        foreach (SpecialAttackType type in Enum.GetValues<SpecialAttackType>())
        {
            Assert.Equal(type, NameHelper.StringToSpecialAttackType(NameHelper.SpecialAttackTypeToString(type)));
        }
        // An unknown name such as "Dragon", or an empty string, falls back to None instead of
        // failing.
        Assert.Equal(GroundUnitType.None, NameHelper.StringToGroundUnitType("Dragon"));
        Assert.Equal(SpecialAttackType.None, NameHelper.StringToSpecialAttackType(""));
    }

    [Fact]
    public void TimesRoundTrip()
    {
        // 75.6 seconds gives "1:15": one minute and 15 seconds, with the fraction dropped. That is
        // why the round-trip values below are whole seconds.
        Assert.Equal("1:15", NameHelper.FormatTime(75.6f));
        foreach (float seconds in new[] { 0f, 9f, 75f, 600f })
        {
            Assert.Equal(seconds, NameHelper.UnformatTime(NameHelper.FormatTime(seconds)));
        }
        Assert.Equal(0f, NameHelper.UnformatTime(""));
    }
}
