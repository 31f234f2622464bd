/*
 * Tests the session recorder of a ProximityServerConnection. Record makes a fixed set of key
 * changes between BeginRecording and EndRecording, and each test then saves and reloads, plays
 * back, loops or extends that recording. Playback is watched through a subscription that fills a
 * Log, along with the PlaybackEvent and PlaybackFinished events, and the result is compared with
 * Expected. The key set before BeginRecording still comes out as the first entry, so a recording
 * starts with a snapshot of the keys that already exist. The tests count on this for their total
 * of five entries.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GroupLab.Networking;
using ProximityToolkit.Networking;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class ProximitySessionTests
    {
        // Records: one key already there, then writes, a changed Map and removals, with a pause.
        private static void Record(DictionaryManager dm)
        {
            // /pre exists before recording starts, so it reaches the recording only through the
            // snapshot taken at BeginRecording.
            dm.AddKey("/pre", "p0");
            dm.Session.BeginRecording();
            dm.AddKey("/a", 1);
            // The pause puts /b at least 60 ms into the recording, and the first test checks that
            // playback keeps that gap.
            Thread.Sleep(60);
            Map m = new Map();
            m.Add("x", 1);
            dm.UpdateKey("/b", m);
            m["x"] = 99;            // after the call: not what was recorded
            // /a is written twice, so playback has to apply both values in order and end on 2.
            dm.AddKey("/a", 2);
            // Removing /b is recorded as its own entry, so after playback a lookup of /b returns
            // null.
            dm.RemoveKey("/b");
            dm.Session.EndRecording();
        }

        /// <summary>
        /// The five entries in order: the snapshot, then each write. /b reads x=1 because the map's
        /// contents were taken at the call, and the later change to 99 is not seen.
        /// </summary>
        private static readonly string[] Expected =
            { "set /pre = p0", "set /a = 1", "set /b = {x=1}", "set /a = 2", "removed /b" };

        [Fact]
        public void ASavedRecordingPlaysBackTheSameWritesInOrderWithTheirTiming()
        {
            // A new name in the temp folder for each run, deleted in the finally block.
            string file = Path.Combine(Path.GetTempPath(), "session-" + Guid.NewGuid().ToString("N") + ".dat");
            try
            {
                using (ProximityServerConnection recorder = new ProximityServerConnection())
                {
                    Record(recorder);
                    Assert.Equal(5, recorder.Session.EntryCount);
                    // LatestIndex is the time of the last entry, and it is above zero because of
                    // the pause.
                    Assert.True(recorder.Session.LatestIndex.Ticks > 0);
                    recorder.Session.SaveToFile(new FileInfo(file));
                }

                using (ProximityServerConnection player = new ProximityServerConnection())
                {
                    // Loading a file that does not exist returns false and does not stop the next
                    // load from working.
                    Assert.False(player.Session.LoadFromFile(new FileInfo(file + ".missing")));
                    Assert.True(player.Session.LoadFromFile(new FileInfo(file)));
                    Assert.Equal(5, player.Session.EntryCount);

                    Log log = new Log();
                    Stopwatch clock = new Stopwatch();
                    // -1 means no /b event has arrived yet, so only the first one is timed.
                    long firstB = -1;
                    player.GetSubscription("/*", (s, e) =>
                    {
                        if (e.Path == "/b" && firstB < 0) firstB = clock.ElapsedMilliseconds;
                        log.Add(e);
                    });
                    int positions = 0;
                    // Left at the position of the last event, which the test expects to equal the
                    // entry count of 5.
                    player.Session.PlaybackEvent += (s, key, value, removal) => positions = s.PlaybackPosition;
                    player.Session.PlaybackFinished += (s, e) => log.Add("finished");

                    clock.Start();
                    player.Session.BeginPlayback();
                    Assert.True(player.Session.IsPlaying);
                    Assert.True(log.Has("finished"));
                    // Waits for the five subscription lines plus "finished". The filter below then
                    // compares only the writes.
                    Assert.True(Net.WaitFor(() => log.Lines.Length == Expected.Length + 1));
                    Assert.Equal(Expected, log.Lines.Where(l => l != "finished").ToArray());
                    Assert.Equal(5, positions);
                    Assert.False(player.Session.IsPlaying);
                    // /b was written 60 ms or more into the recording, so it cannot come sooner.
                    Assert.True(firstB >= 55, "the recorded pause is kept: /b after " + firstB + " ms");
                    // After playback the connection holds the recorded final state: /b removed and
                    // /a at 2.
                    Assert.Null(player["/b"]);
                    Assert.Equal(2, player["/a"]);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PlaybackLoopsUntilEndedAndClearDropsTheRecording()
        {
            using (ProximityServerConnection dm = new ProximityServerConnection())
            {
                Record(dm);
                Log log = new Log();
                dm.GetSubscription("/a", (s, e) => log.Add(e));
                dm.Session.PlaybackFinished += (s, e) => log.Add("finished");
                dm.Session.PlayLoop = true;
                dm.Session.BeginPlayback();
                // With PlayLoop set, seeing the first write three times shows the recording
                // restarted at least twice without raising PlaybackFinished.
                Assert.True(Net.WaitFor(() => log.Count("set /a = 1") >= 3));
                Assert.Equal(0, log.Count("finished"));
                Assert.True(dm.Session.IsPlaying);
                dm.Session.EndPlayback();
                Assert.False(dm.Session.IsPlaying);
                // The pause gives playback time to stop. Ending a loop raises PlaybackFinished
                // exactly once.
                Thread.Sleep(150);
                Assert.Equal(1, log.Count("finished"));

                // ClearData empties the entries and resets LatestIndex, so the BeginPlayback that
                // follows has nothing to play and does not start.
                dm.Session.ClearData();
                Assert.Equal(0, dm.Session.EntryCount);
                Assert.Equal(0, dm.Session.LatestIndex.Ticks);
                dm.Session.BeginPlayback();
                Assert.False(dm.Session.IsPlaying);
            }
        }

        [Fact]
        public void WhilePlayingLiveWritesAreNotAppliedAndRecordingResumesAfterTheEnd()
        {
            using (ProximityServerConnection dm = new ProximityServerConnection())
            {
                Record(dm);
                TimeSpan length = dm.Session.LatestIndex;
                dm.Session.PlayLoop = true;
                dm.Session.BeginPlayback();
                // A live write made while playing is not applied to the dictionary.
                dm.AddKey("/live", 1);
                Assert.Null(dm["/live"]);
                dm.Session.EndPlayback();

                // A second recording goes on from where the first ended, with no new snapshot.
                dm.Session.BeginRecording();
                dm.AddKey("/c", 3);
                dm.Session.EndRecording();
                // Six entries: the first recording's five plus /c. Neither /pre nor /a is added
                // again.
                Assert.Equal(6, dm.Session.EntryCount);
                Assert.True(dm.Session.LatestIndex > length);
            }
        }
    }
}
