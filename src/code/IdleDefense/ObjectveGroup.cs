/*
 * Holds all objectives. Construction builds three child groups, fills them from the achievement,
 * milestone and daily quest JSON files, and subscribes to stage-change and end-of-day events. Game
 * code reports progress through the add and set methods and through checkAchievements, which
 * recomputes several achievements from the allies and gameplay groups. checkClaimableObjective
 * then raises a FinishedObjectiveEvent saying whether an achievement or a daily quest can be
 * claimed. The checkClaimableMilestone overloads raise a FinishedMilestoneEvent for the first
 * claimable milestone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ralderix;
using UnityEngine;


namespace IdleDefense
{
	public class ObjectiveGroup: DataGroup
	{
		/// <summary>
		/// Text resource paths read through ParserUtils; each holds a JSON array.
		/// </summary>
		private const string ACHIEVEMENT_FILE_PATH = "Data/AchievementData";
		private const string MILESTONE_FILE_PATH = "Data/MilestoneData";
		private const string DAILQUEST_FILE_FPATH = "Data/DailyQuestData";

		public DataGroup achievementsData;
		public DataGroup milestonesData;
		public DataGroup dailyQuestsData;

		public ObjectiveGroup (int pId) : base(pId)
		{
			// Child groups at keys 0, 1 and 2; objective ids are looked up within each group.
			achievementsData = this.addData<DataGroup> (DataGroup.create (0));
			milestonesData = this.addData<DataGroup> (DataGroup.create (1));
			dailyQuestsData = this.addData<DataGroup> (DataGroup.create (2));

			// Each entry in a file becomes one objective carrying the parsed id.
			var dataAsJson = ParserUtils.getTextContent (ACHIEVEMENT_FILE_PATH, true);
			var achievements = JsonHelper.getJsonArray<AchievementDataParse> (dataAsJson);
			foreach (var achievement in achievements) {
				var achievementData = AchievementData.create (achievement);
				achievementsData.addData<AchievementData> (achievementData);
			}
				
			var milestoneDataAsJson = ParserUtils.getTextContent (MILESTONE_FILE_PATH, true);
			var milestones = JsonHelper.getJsonArray<MilestoneDataParse> (milestoneDataAsJson);
			foreach (var milestone in milestones) {
				var milestoneData = MilestoneData.create (milestone);
				milestonesData.addData<MilestoneData> (milestoneData);
			}

			var dailyQuestDataAsJson = ParserUtils.getTextContent (DAILQUEST_FILE_FPATH, true);
			var dailyQuests = JsonHelper.getJsonArray<DailyQuestDataParse> (dailyQuestDataAsJson);
			foreach (var dailyQuest in dailyQuests) {
				var dailyQuestData = DailyQuestData.create (dailyQuest);
				dailyQuestsData.addData<DailyQuestData> (dailyQuestData);
			}

			//Listen to Stage Change event
			RGame.getInstance ().getEventDispatcher().addListener<StageChangeEvent> ((e)=> {
				if (this == null) {
					return;
				}
				checkClaimableMilestone(e.currentStage);
			});

			RGame.getInstance ().getEventDispatcher ().addListener<EndOfDayEvent> ((e) => {
				if (this == null) {
					return;
				}
				setNewDailyQuest ();
			});

		}

		/// <summary>
		/// Adds the count.
		/// </summary>
		/// <param name="achievementId">Achievement identifier.</param>
		/// <param name="count">Count.</param>
		public void addAchievementCount(int achievementId, int count){
			// A missing id is logged, but the claimable check still runs.
			var achievementData = achievementsData.getDataById<AchievementData>(achievementId);
			if (achievementData != null) {
				achievementData.addCount (count);
			}else {
				Debug.LogError ("Achievement " + achievementId + " is null");
			}
			checkClaimableObjective ();
		}

		/// <summary>
		/// Sets the count.
		/// </summary>
		/// <param name="achievementId">Achievement identifier.</param>
		/// <param name="count">Count.</param>
		public void setAchievementCount(int achievementId, int count){
			var achievementData = achievementsData.getDataById<AchievementData>(achievementId);
			if (achievementData != null) {
				achievementData.setCount (count);
			}else {
				Debug.LogError ("Achievement " + achievementId + " is null");
			}
			checkClaimableObjective ();
		}

		public void addDailyQuestCount(int dailyQuestId, int value){
			// dailyQuestId must name an existing quest; the result is used directly.
			var dailyQuestData = dailyQuestsData.getDataById<DailyQuestData> (dailyQuestId);
			dailyQuestData.addCount (value);
			checkClaimableObjective ();
		}

		/// <summary>
		/// Gold feeds achievement 12 only; unlike the count methods, this does not recheck
		/// claimability.
		/// </summary>
		public void addAchievementGoldCount(NetBigInteger gold){
			var achievementData = achievementsData.getDataById<AchievementData>(12);
			if (achievementData != null) {
				achievementData.addGoldCount (gold);
			}
		}

		/// <summary>
		/// Achievements are scanned first, so a claimable achievement reports type 3 even when a
		/// daily quest is also claimable; daily quests report 1. The event is raised on every call,
		/// with -1 when nothing can be claimed, so listeners also learn when nothing is pending.
		/// </summary>
		public void checkClaimableObjective(){
			bool hasClaimableObjective = false;
			int objectiveType = -1;
			//checkClaimableAchievement
			foreach (AchievementData achievementData in achievementsData.getChildDatas()) {
				if (achievementData.getCurrentProgress () >= 1 && !achievementData.isFinished ()) {
					hasClaimableObjective = true;
					objectiveType = 3;
					break;
				}
			}

			if (!hasClaimableObjective) {
				foreach (DailyQuestData dailyQuestData in dailyQuestsData.getChildDatas()) {
					if (dailyQuestData.getCurrentProgress () >= 1 && !dailyQuestData.isFinished ()) {
						hasClaimableObjective = true;
						objectiveType = 1;
						break;
					}
				}
			}

			EventDispatcher eventDispatcher = RGame.getInstance ().getEventDispatcher ();
			FinishedObjectiveEvent e = new FinishedObjectiveEvent ();
			if (hasClaimableObjective) {
				e.objectiveType = objectiveType;
			}else {
				e.objectiveType = -1;
			}
			eventDispatcher.raise (e);
		}

		/// <summary>
		/// Raises an event for at most one milestone: the first in child order whose stage pStage
		/// has reached, whose progress is complete and which is unclaimed.
		/// </summary>
		public void checkClaimableMilestone(int pStage){
			foreach (MilestoneData milestoneData in milestonesData.getChildDatas()) {
				if (pStage >= milestoneData.stage && milestoneData.getCurrentProgress () >= 1 && !milestoneData.isFinished ()){
					RGame.getInstance ().getEventDispatcher().raise (new FinishedMilestoneEvent(){ milestoneData = milestoneData});
					break;
				}
			}
		}

		/// <summary>
		/// Same scan without the stage condition; MilestoneData.claim calls it after finishing a
		/// milestone.
		/// </summary>
		public void checkClaimableMilestone(){
			foreach (MilestoneData milestoneData in milestonesData.getChildDatas()) {
				if (milestoneData.getCurrentProgress () >= 1 && !milestoneData.isFinished ()){
					RGame.getInstance ().getEventDispatcher().raise (new FinishedMilestoneEvent(){ milestoneData = milestoneData});
					break;
				}
			}
		}

		/// <summary>
		/// With the default of -1, every listed achievement is recomputed from current state; any
		/// other id refreshes only that one. Counts are set rather than added, so unchanged state
		/// gives the same counts on repeat calls.
		/// </summary>
		public void checkAchievements(int pObjectiveId = -1){
			var gameData = GameData.getInstance ();
			var alliesGroup = gameData.getAlliesGroup ();
			var currentWave = GameData.getInstance ().getGamePlayGroup ().getCurrentWave ();
			var stage = LogicGeneral.calcStage(currentWave);

			//Count unlocked allies ------------------------
			if (pObjectiveId == -1 || pObjectiveId == 3) {
				var achievementCountHiredAllie = achievementsData.getDataById<AchievementData>(3);
				if (achievementCountHiredAllie != null) {
					achievementCountHiredAllie.setCount (alliesGroup.countUnlocked());
				}else {
					Debug.LogError ("Achievement " + 3 + " is null");
				}
			}
				
			


			//Count highestStage Achievements -------------------------------------------------
			if (pObjectiveId == -1 || pObjectiveId == 4) {
				var achievementData = achievementsData.getDataById<AchievementData>(4);
				if (achievementData != null) {
					achievementData.setCount (stage);
				}else {
					Debug.LogError ("Achievement " + 4 + " is null");
				}
			}


			//Count MaximumRank Achievements -------------------------------------------------
			if (pObjectiveId == -1 || pObjectiveId == 2) {
				var achievementData = achievementsData.getDataById<AchievementData>(2);
				if (achievementData != null) {
					achievementData.setCount (alliesGroup.getHighestRank());
				}else {
					Debug.LogError ("Achievement " + 2 + " is null");
				}
			}


			//Count MaximumLevel Achievements -------------------------------------------------
			if (pObjectiveId == -1 || pObjectiveId == 1) {
				var achievementData = achievementsData.getDataById<AchievementData>(1);
				if (achievementData != null) {
					achievementData.setCount (alliesGroup.getHighestLevel());
				}else {
					Debug.LogError ("Achievement " + 1 + " is null");
				}
			}
			
			if (pObjectiveId == -1 || pObjectiveId == 11) {
				var achievementData = achievementsData.getDataById<AchievementData>(11);
				if (achievementData != null) {
					// Achievements 11, 10 and 9 pass the values 2, 1 and 0 plus their current tier
					// target to countCharactersHigherRank. Their progress then divides the result
					// by 2, 3 and 5.
					achievementData.setCount (alliesGroup.countCharactersHigherRank(2,achievementData.getNextTarget()));
				}else {
					Debug.LogError ("Achievement " + 11 + " is null");
				}
			}

			if (pObjectiveId == -1 || pObjectiveId == 10) {
				var achievementData = achievementsData.getDataById<AchievementData>(10);
				if (achievementData != null) {
					achievementData.setCount (alliesGroup.countCharactersHigherRank(1,achievementData.getNextTarget()));
				}else {
					Debug.LogError ("Achievement " + 10 + " is null");
				}
			}

			if (pObjectiveId == -1 || pObjectiveId == 9) {
				var achievementData = achievementsData.getDataById<AchievementData>(9);
				if (achievementData != null) {
					achievementData.setCount (alliesGroup.countCharactersHigherRank(0,achievementData.getNextTarget()));
				}else {
					Debug.LogError ("Achievement " + 9 + " is null");
				}
			}
			checkClaimableObjective ();
		}

		public MilestoneData getMileStoneById(int id){
			return milestonesData.getDataById<MilestoneData> (id);
		}

		/// <summary>
		/// Picks the milestone with the highest stage strictly below pStage; id stays -1 when none
		/// is lower.
		/// </summary>
		public MilestoneData getPreviousMilestone(int pStage){
			int stage = -1;
			int id = -1;
			foreach (MilestoneData m in milestonesData.getChildDatas()) {
				if (m.stage < pStage && m.stage > stage) {
					stage = m.stage;
					id = m.getId ();
				}
			}
			return milestonesData.getDataById<MilestoneData>(id);
		}

		/// <summary>
		/// Returns a new list sorted by ascending stage; the stored order is unchanged.
		/// </summary>
		public List<MilestoneData> getMilestones(){
			var milestones = new List<MilestoneData> ();
			foreach (MilestoneData milestone in milestonesData.getChildDatas()) {
				milestones.Add (milestone);
			}
			return milestones.OrderBy(m=>m.stage).ToList();
		}

		/// <summary>
		/// Runs on EndOfDayEvent and clears each quest's counter and finished flag.
		/// </summary>
		public void setNewDailyQuest(){
			foreach (DailyQuestData quest in dailyQuestsData.getChildDatas()) {
				quest.setNewDay (true);
			}
		}

		/// <summary>
		/// Resets milestones, achievements and daily quests in that order, then saves the whole
		/// group.
		/// </summary>
		public void reset(bool pAllCount){
			resetMilestone (pAllCount);
			resetAchievement (pAllCount);
			resetDailyQuests (pAllCount);
			save ();
		}

		public void resetMilestone(bool pAllCount){
			foreach (MilestoneData milestone in milestonesData.getChildDatas()) {
				milestone.reset (pAllCount);
			}
		}

		public void resetAchievement(bool pAllCount){
			foreach (AchievementData achievement in achievementsData.getChildDatas()) {
				achievement.reset (pAllCount);
			}
		}

		public void resetDailyQuests(bool pAllCount){
			foreach (DailyQuestData dailyQuest in dailyQuestsData.getChildDatas()) {
				dailyQuest.reset (pAllCount);
			}
		}

		/// <summary>
		/// Sets every daily quest's counter to its count without marking it finished, which leaves
		/// each one claimable.
		/// </summary>
		public void finishAllDailyQuest(){
			foreach (DailyQuestData dailyQuest in dailyQuestsData.getChildDatas()) {
				dailyQuest.cheatFinish ();
			}
		}
	}
}
