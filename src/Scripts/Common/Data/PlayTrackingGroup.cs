/*
 * Tracks play statistics and a rolling one-day timer as child values of a data group. The timer's
 * finish listener and checkNewDay both count a daily check-in and raise EndOfDayEvent, which
 * RewardGroup.onEndOfDay uses to reset or advance check-in rewards. checkNewDay acts only while
 * the timer is idle, so it starts the first cycle; after that the finish listener restarts the
 * timer itself. A separate stored UTC timestamp limits offline-gold checks to one per five
 * minutes.
 */
namespace IdleDefense
{
	using UnityEngine;
	using System;
	using ralderix;

	public class PlayTrackingGroup : DataGroup {

		private const int SECONDS_DAY = 86400;

		private IntegerData mTotalPlayTime;
		private IntegerData mBossKillCount;

		private StringData mLastTimeCheckOffilneGold;
        private TimerTask mDailyTimerTask;
        private IntegerData mDailyCheckinCount;

        private BoolData mPassHome;
        private BoolData mStartTutorial;

        private BoolData mPressedLike;

        private static int secondsOfDay = 24 * 3600;

		public PlayTrackingGroup(int pId) : base(pId){
			mTotalPlayTime = addData (IntegerData.create (1, 0));
			mBossKillCount = addData (IntegerData.create (2, 0));

			mLastTimeCheckOffilneGold = addData (StringData.create (3, string.Empty));
            mPassHome = addData(BoolData.create(4, false));
            mStartTutorial = addData(BoolData.create(5, false));

            mDailyCheckinCount = addData(IntegerData.create(6, 0));
            mDailyTimerTask = addData(new TimerTask(7, RGame.getInstance().getTimerTaskManager()));
            
            mPressedLike = addData(BoolData.create(8, false));

            // Restarts the timer for the next day, carrying remainSeconds over. With remainSeconds
            // -100, newTimer is 86300 and skip is 0. With -90000, newTimer starts at -3600, skip
            // is 90000/86400 = 1 (integer division happens before the cast), and newTimer becomes
            // 86400 - (90000 - 86400) = 82800, so the event reports a skipped day.
            mDailyTimerTask.setTaskFinishListener(delegate(TimerTask task, long remainSeconds) {
                long newTimer = secondsOfDay + remainSeconds;
                int skip = Mathf.CeilToInt((float)(Math.Abs(remainSeconds)/secondsOfDay));
                if(newTimer < 0){
                    newTimer = secondsOfDay - (Math.Abs(remainSeconds) - (secondsOfDay * skip));
                }
                mDailyTimerTask.start(newTimer);
                // The count rises by one per finish, even when skip shows that more than a day has
                // passed.
                dailyCheckinCount++;
                RGame.getInstance().getEventDispatcher().raise(new EndOfDayEvent() { skipDay = (skip > 0)});
                Debug.Log("Remain Seconds:" + remainSeconds);
            });
		}
        public int totalPlayTime { get { return mTotalPlayTime.getValue(); } set { mTotalPlayTime.setValue(value); } }
        public int bossKillCount { get { return mBossKillCount.getValue(); } set { mBossKillCount.setValue(value); } }

        public int dailyCheckinCount { get { return mDailyCheckinCount.getValue(); } set { mDailyCheckinCount.setValue(value); } }

        public bool passHome { get { return mPassHome.getValue(); } set { mPassHome.setValue(value); } }

        public bool startTutorial { get { return mStartTutorial.getValue(); } set { mStartTutorial.setValue(value); } }

        public bool pressedLike { get { return mPressedLike.getValue(); } set { mPressedLike.setValue(value); } }

        /// <summary>
        /// When the timer is idle, counts a check-in, starts a full-day timer and raises a non-skip
        /// EndOfDayEvent; while the timer runs, it only logs the remaining time.
        /// </summary>
        public void checkNewDay(){
            if (!mDailyTimerTask.isRunning()){
                dailyCheckinCount++;
                mDailyTimerTask.start(secondsOfDay);
                RGame.getInstance().getEventDispatcher().raise(new EndOfDayEvent() { skipDay = false });
            }
            else{
                Debug.Log("Check new day, Remain Seconds:" + mDailyTimerTask.getRemainSeconds());
            }
        }

        public TimerTask getDailyTimerTask(){
            return mDailyTimerTask;
        }

        /// <summary>
        /// Saves right after starting, so the new duration is stored without waiting for a group
        /// save.
        /// </summary>
        public void setDailyTimer(long value){
            mDailyTimerTask.start(value);
            mDailyTimerTask.save();
        }
        
        /// <summary>
        /// Returns true and stamps the current UTC time when no time is stored, the stored text
        /// fails to parse, or more than 300 seconds have passed. Within 300 seconds it returns
        /// false and keeps the old stamp, so the window is measured from the last check that
        /// returned true.
        /// </summary>
        public bool checkLastTimeCheckingOfflineGold(){
            string strTime = mLastTimeCheckOffilneGold.getValue();
            DateTime lastTime = DateTime.MinValue;
            bool newCheck = true;
            if(!String.IsNullOrEmpty(strTime) && DateTime.TryParse(strTime, out lastTime)){
                double test = (DateTime.UtcNow - lastTime).TotalSeconds;
                if(test > 5 * 60){
                    newCheck = true;
                }else{
                    newCheck = false;
                }
            }
            if(newCheck){
                mLastTimeCheckOffilneGold.setValue(DateTime.UtcNow.ToString());
            }
            return newCheck;
        }

        /// <summary>
        /// Stamps the current UTC time unconditionally, which restarts the five-minute window that
        /// checkLastTimeCheckingOfflineGold measures.
        /// </summary>
        public void saveLastTimeCheckingOfflineGold(){
            mLastTimeCheckOffilneGold.setValue(DateTime.UtcNow.ToString());
        }
        public long getRemainSecondsOfDay() {
            return mDailyTimerTask.getRemainSeconds();
        }
	}
}
