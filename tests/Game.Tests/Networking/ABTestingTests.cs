// Job 15: A/B test conditions (TestConditionHandler) read against tracked prefs.
using System;
using System.Reflection;
using TorvaRa.Networking.ABTesting;
using TorvaRa.Networking.UserData;
using UnityEngine;
using Xunit;

namespace Game.Tests.Networking;

/// <summary>
/// Putting the class in the xUnit "net" collection keeps its tests from running in parallel with
/// the other classes in that collection.
/// </summary>
[Collection("net")]
public class ABTestingTests
{
    // The handler's constructor and CheckCondition are internal: its driver is not part of the library.
    readonly TestConditionHandler handler = (TestConditionHandler)Activator.CreateInstance(typeof(TestConditionHandler), true);

    /// <summary>
    /// Check builds a TestCondition from its four arguments, then calls the non-public
    /// CheckCondition on the shared handler by reflection and unboxes the bool. If that method is
    /// renamed, GetMethod returns null and the call throws.
    /// </summary>
    bool Check(ConditionType type, string key, ConditionOperator op, string value) =>
        (bool)typeof(TestConditionHandler).GetMethod("CheckCondition", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(handler, new object[] { new TestCondition { type = type, key = key, opr = op, value = value } });

    [Fact]
    public void AConditionComparesATrackedPref()
    {
        Net.Start();
        MKUserData.SetInt("level", 5);

        // The stored 5 is compared with "3" as a number: GreaterThan gives true and LessThan gives
        // false.
        Assert.True(Check(ConditionType.Integer, "level", ConditionOperator.GreaterThan, "3"));
        Assert.False(Check(ConditionType.Integer, "level", ConditionOperator.LessThan, "3"));
    }

    [Fact]
    public void EachTypeReadsItsOwnWayAndWhatCannotBeReadIsFalse()
    {
        Net.Start();
        MKUserData.SetBool("music", true);
        MKUserData.SetFloat("volume", 0.5f);
        MKUserData.SetLong("score", 5_000_000_000);
        MKUserData.SetDateTime("joined", new DateTime(2021, 6, 1, 12, 0, 0, DateTimeKind.Utc));
        PlayerPrefs.SetInt("untracked", 5);
        // The custom handler ignores the key and the operator and tests only the value: "4" parses
        // to 4, and 4 % 2 == 0, so the check is true. int.Parse would throw on text that is not a
        // number.
        handler.RegisterCustomHandler("even", (key, op, value) => int.Parse(value) % 2 == 0);

        Assert.True(Check(ConditionType.Boolean, "music", ConditionOperator.Equal, "true"));
        Assert.True(Check(ConditionType.Boolean, "music", ConditionOperator.GreaterThan, "false"));   // no order: not equal
        Assert.True(Check(ConditionType.Float, "volume", ConditionOperator.LessThan, "0.75"));
        // 5,000,000,000 is outside the int range, so the Long type must read a 64-bit value; it is
        // one more than 4999999999.
        Assert.True(Check(ConditionType.Long, "score", ConditionOperator.GreaterThan, "4999999999"));
        Assert.True(Check(ConditionType.DateTime, "joined", ConditionOperator.GreaterThan, "2020-01-01"));
        Assert.True(Check(ConditionType.Custom, "even", ConditionOperator.Equal, "4"));

        // No handler is registered under "odd", so the check comes back false.
        Assert.False(Check(ConditionType.Custom, "odd", ConditionOperator.Equal, "4"));
        // This value was written straight through PlayerPrefs rather than MKUserData, so it reads
        // false even though it equals 5.
        Assert.False(Check(ConditionType.Integer, "untracked", ConditionOperator.Equal, "5"));
        // An absent key gives false even for NotEqual, so a missing value never satisfies a
        // negative condition.
        Assert.False(Check(ConditionType.Integer, "missing", ConditionOperator.NotEqual, "5"));
        // "many" cannot be read as a long, and the check gives false.
        Assert.False(Check(ConditionType.Long, "score", ConditionOperator.NotEqual, "many"));
    }
}
