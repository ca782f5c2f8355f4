/*
 * Checks LeaderboardSystem's local save in a new temporary folder set as the persistent data path,
 * so no earlier file affects the result; UnityHost.Reset runs after the variable is set. The
 * comparer decides which score a name keeps: higher keeps Ann's 40 over 30, lower keeps her 2500
 * over 3000, and each scene holds its own names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LeaderboardTests
    {
        [Fact]
        public void LocalSaveKeepsTheBetterScorePerNameAndScene()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            UnityHost.Reset();
            var higher = Comparer<LeaderboardEntry>.Create((a, b) => b.Score.CompareTo(a.Score));
            var lower = Comparer<LeaderboardEntry>.Create((a, b) => a.Score.CompareTo(b.Score));

            LeaderboardSystem.SaveLocal("InfiniteMode", "Ann", 40, higher);
            LeaderboardSystem.SaveLocal("InfiniteMode", "Ann", 30, higher);
            LeaderboardSystem.SaveLocal("InfiniteMode", "Bob", 10, higher);
            LeaderboardSystem.SaveLocal("Challenge Level 1", "Ann", 3000, lower);
            LeaderboardSystem.SaveLocal("Challenge Level 1", "Ann", 2500, lower);

            var local = LeaderboardSystem.LoadLocal();
            Assert.Equal(new Dictionary<string, int> { { "Ann", 40 }, { "Bob", 10 } }, local["InfiniteMode"]);
            Assert.Equal(new Dictionary<string, int> { { "Ann", 2500 } }, local["Challenge Level 1"]);
        }
    }
}
