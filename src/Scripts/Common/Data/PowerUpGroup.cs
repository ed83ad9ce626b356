/*
 * Owns the power-up catalog and the timers behind timed effects. The constructor builds child
 * group 0 with one TimerTask each for speed, auto skill and bonus damage, and child group 1 with
 * one PowerUpData per entry of the Data/PowerUpData JSON. onPowerUpUse starts or extends the
 * matching timer and raises UsedPowerUpEvent. updatePowerUp reads which timers are running and
 * pushes the result to GameProperties. BOOST_GOLD has no timer.
 */
namespace IdleDefense
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using ralderix;

    public class PowerUpGroup : DataGroup
    {
        // the power-up types (PowerUpData.getType)
        public const int SPEED_UP = 0;
        public const int AUTO_SKILL = 1;
        public const int BOOST_DAMAGE = 2;
        public const int BOOST_GOLD = 3;
        private const string PATH = "Data/PowerUpData";

        private DataGroup mTaskGroup;

        private DataGroup mDataGroup;
        private TimerTask mGameSpeedTask;
        private TimerTask mAutoSkillTask;
        private TimerTask mBonusDamageTask;

        public PowerUpGroup(int pId) : base(pId){

            mTaskGroup = addData(DataGroup.create(0));

            TimerTaskManager timerTaskManager = RGame.getInstance().getTimerTaskManager();
            mGameSpeedTask = mTaskGroup.addData(new TimerTask(0, timerTaskManager));
            mAutoSkillTask = mTaskGroup.addData(new TimerTask(1, timerTaskManager));
            mBonusDamageTask = mTaskGroup.addData(new TimerTask(2, timerTaskManager));

            mDataGroup = addData(DataGroup.create(1));

            // Catalog child ids come from the JSON id field, which getPowerUpById looks up.
            string jsonContent = ParserUtils.getTextContent(PATH, true);
            PowerUpDataParse[] dataArray = JsonHelper.getJsonArray<PowerUpDataParse>(jsonContent);

            for (int i = 0; i < dataArray.Length ; i++) {
                mDataGroup.addData(PowerUpData.create(dataArray[i].id, dataArray[i].type, dataArray[i].bonusValue, dataArray[i].duration, dataArray[i].price, dataArray[i].iconName, dataArray[i].idName));
            }
        }

        public PowerUpData getPowerUpById(int pId){
            return mDataGroup.getDataById<PowerUpData>(pId);
        }

        public PowerUpData getPowerUpByIndex(int pIndex){
            return mDataGroup.getDataByIndex<PowerUpData>(pIndex);
        }

        public PowerUpData getRandomPowerUp(){
            List<PowerUpData> powers = new List<PowerUpData>();
            foreach(PowerUpData data in mDataGroup.getChildDatas()){
                powers.Add(data);
            }
            // Range with int arguments excludes the upper bound, so every entry is equally likely.
            // With an empty catalog the indexer throws ArgumentOutOfRangeException.
            return powers [UnityEngine.Random.Range(0, powers.Count)];
        }

        public List<PowerUpData> getPowerupByType(int pType){
            List<PowerUpData> powers = new List<PowerUpData>();
            foreach(PowerUpData data in mDataGroup.getChildDatas()){
                if(data.getType() == pType){
                    powers.Add(data);
                }
            }
            return powers;
        }

    	public int getTotalPowerUp() {
            return mDataGroup.size();
        }

        /// <summary>
        /// Returns null for BOOST_GOLD and for any other type that has no timer.
        /// </summary>
        public TimerTask getTimerTaskByType(int pPowerUpType){
            switch(pPowerUpType) {
                case SPEED_UP:
                    return mGameSpeedTask;
                case AUTO_SKILL:
                    return mAutoSkillTask;
                case BOOST_DAMAGE:
                    return mBonusDamageTask;
            }
            return null;
        }

        /// <summary>
        /// A running speed timer gives game speed 2, otherwise 1; a running damage timer gives
        /// bonus damage 200, otherwise 0. GameProperties changes only when this method is called.
        /// </summary>
        public void updatePowerUp(){
            GameProperties.getInstance().setGameSpeed (mGameSpeedTask.isRunning() ? 2 : 1);
            GameProperties.getInstance().setAutoSkill (mAutoSkillTask.isRunning());
            GameProperties.getInstance().setBonusDamage(mBonusDamageTask.isRunning() ? 200 : 0);
        }

        public void onPowerUpUse(int pType, int pSecondsDuration, Transform pSource) {
            TimerTask task = null;
            if (pType == SPEED_UP) {
                task = mGameSpeedTask;
            } else if (pType == AUTO_SKILL) {
                task = mAutoSkillTask;
            } else if (pType == BOOST_DAMAGE) {
                task = mBonusDamageTask;
            }

            if (task != null) {
                // A running timer is extended by the new duration instead of restarted, so
                // repeated uses stack.
                if (task.isRunning()){
                    task.addTimeSeconds(pSecondsDuration);
                }
                else
                    task.start(pSecondsDuration);
            }

            // The event and the achievement count happen for every type, including BOOST_GOLD,
            // which has no timer.
            EventDispatcher eventDispatcher = RGame.getInstance().getEventDispatcher();
            eventDispatcher.raise(new UsedPowerUpEvent(){powerUpType = pType, source = pSource});

            GameData.getInstance().getObjectiveGroup().addAchievementCount(17, 1);
        }
    }
}
