/*
 * Checks parts of the ralderix library on their own, without the game: big-integer arithmetic,
 * timer tasks that keep counting across a save and a reload, and the event dispatcher. The
 * assembly attribute runs the tests in this assembly one at a time, because they share
 * Application.persistentDataPath and PlayerPrefs. The timer test uses SaveTests.PlayerPrefsReload
 * so that PlayerPrefs reads its file again, as on a new start.
 */
using System;
using System.IO;
using System.Threading;
using ralderix;
using UnityEngine;
using Xunit;

// the tests share Application.persistentDataPath and PlayerPrefs: one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class RalderixTests
    {
        [Fact]
        public void BigIntegersCountPastLongAndComeBackFromTheirDigits()
        {
            NetBigInteger max = NetBigInteger.create(long.MaxValue);
            NetBigInteger sum = max.Add(max);
            NetBigInteger product = max.Multiply(NetBigInteger.OneHundred);
            NetBigInteger power = NetBigInteger.Ten.Pow(30);
            // long.MaxValue is 9223372036854775807. Twice that is 18446744073709551614 and a
            // hundred times it is 922337203685477580700; both are past what a long holds.
            Assert.Equal("18446744073709551614", sum.ToString());
            Assert.Equal("922337203685477580700", product.ToString());
            // 922337203685477580710 / 100 must truncate back to long.MaxValue.
            Assert.Equal(max.ToString(), product.Add(NetBigInteger.Ten).Divide(NetBigInteger.OneHundred).ToString());
            Assert.Equal("1" + new string('0', 30), power.ToString());
            Assert.True(power.CompareTo(product) > 0 && product.CompareTo(sum) > 0 && sum.Subtract(max).CompareTo(max) == 0);
            Assert.Equal(0, new NetBigInteger(power.ToString()).CompareTo(power));
        }

        [Fact]
        public void ATimerTaskCountsTheTimeTheGameWasClosed()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "idle-timer-" + Guid.NewGuid());
            TimerTaskManager manager = RGame.newInstance().getTimerTaskManager();
            // build registers both tasks with the manager and loads their saved state, with hour
            // as id 0 and second as id 1 in group g0.
            DataGroup group = build(manager, out TimerTask hour, out TimerTask second);
            hour.start(3600);
            second.start(1);
            group.save();

            // During the sleep the one-second task comes due while nothing updates it, as when the
            // game is closed.
            Thread.Sleep(1500);
            SaveTests.PlayerPrefsReload();
            // A second build on the reloaded prefs creates new TimerTask objects that take their
            // remaining time from the save.
            build(manager, out hour, out second);
            long finishedWith = 1;
            second.setTaskFinishListener((pTask, pRemainSeconds) => finishedWith = pRemainSeconds);
            Assert.InRange(hour.getRemainSeconds(), 3597, 3599);
            // The task still counts as running until the manager's update finds it due; update(0)
            // then finishes it.
            Assert.True(second.isRunning());
            manager.update(0);
            Assert.True(hour.isRunning());
            Assert.False(second.isRunning());
            // finishedWith starts at 1, so a listener that is never called fails this range check.
            Assert.InRange(finishedWith, -10, 0);
        }

        static DataGroup build(TimerTaskManager pManager, out TimerTask pHour, out TimerTask pSecond)
        {
            DataGroup group = DataGroup.create(0);
            group.setKey("g0");
            group.setDataSaver(OneKeyDataSaver.create("gD", PrefFileData.create()));
            pHour = group.addData(new TimerTask(0, pManager));
            pSecond = group.addData(new TimerTask(1, pManager));
            group.load();
            return group;
        }

        class GoldChangeEvent : GameEvent { }
        class GemChangeEvent : GameEvent { }
        /// <summary>
        /// xunit makes a new test-class instance for each test, so these counters start at zero in
        /// every test.
        /// </summary>
        int mGoldEvents;
        int mGemEvents;

        void onGoldChanged(GoldChangeEvent pEvent) { mGoldEvents++; }
        void onGemChanged(GemChangeEvent pEvent) { mGemEvents++; }

        [Fact]
        public void AnEventReachesTheListenersOfItsTypeUntilTheyAreRemoved()
        {
            EventDispatcher dispatcher = RGame.newInstance().getEventDispatcher();
            dispatcher.addListener<GoldChangeEvent>(onGoldChanged);
            dispatcher.addListener<GemChangeEvent>(onGemChanged);
            dispatcher.raise(new GoldChangeEvent());
            Assert.Equal((1, 0), (mGoldEvents, mGemEvents));

            dispatcher.removeListener<GoldChangeEvent>(onGoldChanged);
            dispatcher.raise(new GoldChangeEvent());
            dispatcher.raise(new GemChangeEvent());
            Assert.Equal((1, 1), (mGoldEvents, mGemEvents));
        }
    }
}
