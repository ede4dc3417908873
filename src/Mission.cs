/*
 * Describes one mission as a ScriptableObject: a list of goals compared against gameplay numbers,
 * a list of rewards, and a duration rule that decides how goal results become success or failure.
 * IsMissionCompleted is the evaluation path. It bumps the level and level pack counters, asks
 * every MissionGoal.IsMatched, then moves CompletedState and raises MissionCompletionEvent when
 * the outcome settles. Only a mission already in Completable is evaluated, so that state must be
 * set before checks count. The two counters persist through GetSaveString and SetSaveString, while
 * goals and rewards have their own type/value strings, and Clone builds a copy that shares no goal
 * or reward objects.
 */
using System.Text;
using WelbeVel.Events;
using UnityEngine;

public class Mission : ScriptableObject {
	
	[SerializeField] private int missionIndex;
	public int MissionIndex { get { return missionIndex; } }
	/// <summary>
	/// These three lists of mission indices are only exposed here; nothing in this class reads
	/// them, and Clone does not copy them.
	/// </summary>
	[SerializeField] private int[] notAvailableWhenTheseMissionsAreCurrentlyPlayed;
	public int[] NotAvailableWhenTheseMissionsAreCurrentlyPlayed { get { return notAvailableWhenTheseMissionsAreCurrentlyPlayed; } }
	[SerializeField] private int[] notAvailableWhenTheseMissionsHaveBeenPlayed;
	public int[] NotAvailableWhenTheseMissionsHaveBeenPlayed { get { return notAvailableWhenTheseMissionsHaveBeenPlayed; } }
	[SerializeField] private int[] notAvailableWhenTheseMissionsHaveNotBeenPlayed;
	public int[] NotAvailableWhenTheseMissionsHaveNotBeenPlayed { get { return notAvailableWhenTheseMissionsHaveNotBeenPlayed; } }
	public bool DailyMission;
	public string NameOfMission;
	public string MissionDescription;
	public string CompleteDescription;
	public MissionGoal[] AllMissionGoalsOfThisMission;
	public MissionReward[] AllMissionRewardsOfThisMission;
	public enum CheckTime{NeverCheck,CheckAtStartOfGame,CheckDuringGameUpdate,CheckAtEndOfLevelPart,CheckAtEndOfLevel,CheckAtEndOfLevelPack};
	public CheckTime CheckThisMissionAtThisTime;
	/// <summary>
	/// Duration picks the branch in IsMissionCompleted: Always fails on any check that is not fully
	/// matched, Once completes on the first fully matched check, and Never fails on a fully matched
	/// check. Always and Never complete only on the last check.
	/// </summary>
	public enum Duration{Never,Once,Always};
	public Duration TheMissionGoalsShouldBeMatchedDuringThisDuration;

	// Use this for initialization
	public Mission(int _missionIndex){ 
		missionIndex = _missionIndex;
	}

	/// <summary>
	/// A single comparison of one gameplay number against MissionBorder. The comparisons are
	/// strict, so a value equal to the border fails both the Less_Than and the More_Than variant.
	/// </summary>
	[System.Serializable] public class MissionGoal {
		public enum TypeOfMissionGoal {
			None,
			Less_Than_This_Mistakes,
			More_Than_This_Mistakes,
			Less_Than_This_Passengers,
			More_Than_This_Passengers,
			Less_Than_This_Speed,
			More_Than_This_Speed,
			Less_Than_This_Time_Left_For_Level,
			More_Than_This_Time_Left_For_Level,
			Less_Than_This_Time_Left_For_Level_Part,
			More_Than_This_Time_Left_For_Level_Part,
			Less_Than_This_Happiness,
			More_Than_This_Happiness,
			More_Than_This_Levels_Completed,
			More_Than_This_Level_Packs_Completed
		}
		/// <summary>
		/// Both fields are value types, so this member-wise copy yields a goal fully independent of
		/// the original.
		/// </summary>
		public MissionGoal Clone(){
			var newGoal = new MissionGoal();
			newGoal.MyTypeOfMission = MyTypeOfMission;
			newGoal.MissionBorder = MissionBorder;
			return newGoal;
		}
		public TypeOfMissionGoal MyTypeOfMission;
		public int MissionBorder;

		/// <summary>
		/// Returns false only when the selected value breaks its bound, and true otherwise, so None
		/// and any unhandled type always count as matched. Example: Less_Than_This_Mistakes with
		/// MissionBorder 3 matches 2 mistakes but not 3.
		/// </summary>
		public bool IsMatched(int amountOfLevelsFinished, int amountOfLevelPacksFinished,int amountOfMistakes, int amountOfPassengers, int amountOfSpeed, int amountOfTimeForLevel, int amountOfTimeForLevelPart, int amountOfHappiness){
			switch(MyTypeOfMission){
			case TypeOfMissionGoal.Less_Than_This_Happiness:
				if( amountOfHappiness >= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.More_Than_This_Happiness:
				if( amountOfHappiness <= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.Less_Than_This_Mistakes:
			Debug.Log(amountOfMistakes+"  "+MissionBorder);
				if( amountOfMistakes >= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.More_Than_This_Mistakes:
				if( amountOfMistakes <= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.Less_Than_This_Passengers:
				if( amountOfPassengers >= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.More_Than_This_Passengers:
				if( amountOfPassengers <= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.Less_Than_This_Speed:
				if( amountOfSpeed >= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.More_Than_This_Speed:
				if( amountOfSpeed <= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.Less_Than_This_Time_Left_For_Level:
				if( amountOfTimeForLevel >= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.More_Than_This_Time_Left_For_Level:
				if( amountOfTimeForLevel <= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.Less_Than_This_Time_Left_For_Level_Part:
				if( amountOfTimeForLevelPart >= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.More_Than_This_Time_Left_For_Level_Part:
				if( amountOfTimeForLevelPart <= MissionBorder ){
					return false;
				}
				break;
			// These two counts are the mission's running totals passed in by IsMissionCompleted,
			// not values for one level, and only More_Than variants exist for them.
			case TypeOfMissionGoal.More_Than_This_Levels_Completed:
				if( amountOfLevelsFinished <= MissionBorder ){
					return false;
				}
				break;
			case TypeOfMissionGoal.More_Than_This_Level_Packs_Completed:
				if( amountOfLevelPacksFinished <= MissionBorder ){
					return false;
				}
				break;
			default:
				break;
			}
			return true;
		}
	}
	/// <summary>
	/// AmountOrIndex is read as an amount or an index depending on MyTypeOfReward; in this class
	/// only Gold uses it, as an amount.
	/// </summary>
	[System.Serializable] public class MissionReward {
		public enum TypeOfReward {
			None,
			Gold,
			Free_Paint,
			Free_Car,
			Free_Driver,
			Specific_Car,
			Specific_Driver
		}
		public MissionReward Clone(){
			var newReward = new MissionReward();
			newReward.MyTypeOfReward = MyTypeOfReward;
			newReward.AmountOrIndex = AmountOrIndex;
			return newReward;
		}
		public TypeOfReward MyTypeOfReward;
		public int AmountOrIndex;
	}

	/// <summary>
	/// Adds the AmountOrIndex of every Gold reward and ignores the rest. For rewards Gold 50,
	/// Free_Car 2 and Gold 25 the result is 75, and a mission with an empty reward array yields 0.
	/// </summary>
	public int MissionRewardInGold(){
		int amount = 0;
		foreach( MissionReward reward in AllMissionRewardsOfThisMission ){
			if(reward.MyTypeOfReward == MissionReward.TypeOfReward.Gold ){
				amount += reward.AmountOrIndex;
			}
		}
		return amount;
	}

	/// <summary>
	/// Not_Completable is the first value and so the default, which means a new Mission, including
	/// one made by Clone, starts there until CompletedState is set.
	/// </summary>
	public enum Completion{ Not_Completable, Failed_Mission, Completable, Completed };
	public Completion CompletedState {
		get;
		set;
	}

	/// <summary>
	/// Copies texts, the daily flag, check time and duration, and clones each goal and reward so
	/// the arrays are not shared. The level counters, CompletedState and the three availability
	/// arrays are not copied, so the copy starts with zero counts and Not_Completable.
	/// </summary>
	public Mission Clone(){
		var newMission = CreateInstance<Mission>();
		newMission.missionIndex = this.missionIndex;
		//clean slate of variables
		newMission.NameOfMission = NameOfMission;
		newMission.MissionDescription  = MissionDescription;
		newMission.CompleteDescription = CompleteDescription;
		newMission.DailyMission = this.DailyMission;
		
		//copy them over from where weve got them
		int amountOfGoals = this.AllMissionGoalsOfThisMission.Length;
		newMission.AllMissionGoalsOfThisMission = new MissionGoal[amountOfGoals];
		for(var g=0; g<amountOfGoals;g++){
			newMission.AllMissionGoalsOfThisMission[g] = this.AllMissionGoalsOfThisMission[g].Clone();
		}
		int amountOfRewards = this.AllMissionRewardsOfThisMission.Length;
		newMission.AllMissionRewardsOfThisMission = new MissionReward[amountOfRewards];
		for(var r=0; r<amountOfRewards;r++){
			newMission.AllMissionRewardsOfThisMission[r] = this.AllMissionRewardsOfThisMission[r].Clone();
		}
		newMission.CheckThisMissionAtThisTime = this.CheckThisMissionAtThisTime;
		newMission.TheMissionGoalsShouldBeMatchedDuringThisDuration = this.TheMissionGoalsShouldBeMatchedDuringThisDuration;
		return newMission;
	}
	/// <summary>
	/// Running totals, advanced by IsMissionCompleted and restored by SetSaveString; they belong to
	/// each instance, so every clone counts on its own.
	/// </summary>
	private int currentAmountOfLevelsCompleted = 0;
	public int CurrentAmountOfLevelsCompleted { get{ return currentAmountOfLevelsCompleted; } }
	private int currentAmountOfLevelPacksCompleted = 0;
	public int CurrentAmountOfLevelPacksCompleted { get{return currentAmountOfLevelPacksCompleted; } }

	#region savedata management
	/// <summary>
	/// Writes the two counters as levels_packs; for example, 4 levels and 1 pack give 4_1, the
	/// format SetSaveString reads back.
	/// </summary>
	public string GetSaveString(){
		var builder = new StringBuilder();
		builder.Append( this.CurrentAmountOfLevelsCompleted.ToString());
		builder.Append("_");
		builder.Append( this.CurrentAmountOfLevelPacksCompleted.ToString());
		return builder.ToString();
	}
	/// <summary>
	/// Joins the goals as type/border pairs separated by semicolons, with the enum stored as its
	/// integer; 2/5 means More_Than_This_Mistakes with border 5.
	/// </summary>
	private string GetMissionGoalSaveData(){
		var builder = new StringBuilder();
		for(var i=0;i<this.AllMissionGoalsOfThisMission.Length;i++){
			if(i>0){
				builder.Append(";");
			}
			var goal = this.AllMissionGoalsOfThisMission[i];
			builder.Append( ((int)goal.MyTypeOfMission).ToString());
			builder.Append("/");
			builder.Append( goal.MissionBorder.ToString());
		}
		return builder.ToString();
	}
	/// <summary>
	/// Uses the same layout for rewards: the type integer, a slash, then AmountOrIndex. Gold is 1,
	/// so a reward of 50 gold is written 1/50.
	/// </summary>
	private string GetMissionRewardSaveData(){
		var builder = new StringBuilder();
		for(var i=0;i<this.AllMissionRewardsOfThisMission.Length;i++){
			if(i>0){
				builder.Append(";");
			}
			var reward = this.AllMissionRewardsOfThisMission[i];
			builder.Append( ((int)reward.MyTypeOfReward).ToString());
			builder.Append("/");
			builder.Append( reward.AmountOrIndex.ToString());
		}
		return builder.ToString();
	}
	/// <summary>
	/// Accepts exactly two parts only; anything else is logged, and the counters keep their
	/// previous values. A part that fails to parse becomes 0.
	/// </summary>
	public void SetSaveString( string saveString ){
		string[] keyValuePairs = saveString.Split('_');
		if( keyValuePairs.Length == 2){
			if(!int.TryParse( keyValuePairs[0], out currentAmountOfLevelsCompleted)){
				currentAmountOfLevelsCompleted = 0;
			}
			if(!int.TryParse( keyValuePairs[1], out currentAmountOfLevelPacksCompleted)){
				currentAmountOfLevelPacksCompleted = 0;
			}
		} else {
			Debug.LogError("Save String Array length is not 5. Save String is: "+saveString);
		}
	}
	/// <summary>
	/// Replaces the whole goal array with one entry per semicolon-separated part. A malformed part
	/// still yields a goal with type None and border 0, which IsMatched treats as matched. An empty
	/// string also yields one such goal, because Split returns a single empty element.
	/// </summary>
	private void SetMissionGoalSaveData(string saveString){
		var missiongoalStrings = saveString.Split(';');
		var amountOfGoals = missiongoalStrings.Length;
		this.AllMissionGoalsOfThisMission = new MissionGoal[amountOfGoals];
		for(var i=0;i<amountOfGoals;i++){
			var savedMissionGoal = new MissionGoal();
			string[] keyValuePairs = missiongoalStrings[i].Split('/');
			if( keyValuePairs.Length == 2){
				int input =0;
				// An integer with no named enum member still casts; it then lands in the default
				// case of IsMatched and counts as matched.
				if(int.TryParse( keyValuePairs[0], out input)){
					savedMissionGoal.MyTypeOfMission = (MissionGoal.TypeOfMissionGoal)input;
				} else {
					savedMissionGoal.MyTypeOfMission = MissionGoal.TypeOfMissionGoal.None;
				}
				// When parsing fails, TryParse writes 0 into MissionBorder.
				int.TryParse( keyValuePairs[1], out savedMissionGoal.MissionBorder  );
			} else {
				Debug.LogError("Save String Array length is not 2. Save String is: "+missiongoalStrings[i]+" of: "+saveString);
			}
			this.AllMissionGoalsOfThisMission[i] = savedMissionGoal;
		}
	}
	/// <summary>
	/// Mirrors SetMissionGoalSaveData for rewards; a malformed or empty part becomes a None reward
	/// with amount 0, which MissionRewardInGold ignores.
	/// </summary>
	private void SetMissionRewardSaveData(string saveString){
		var missionrewardStrings = saveString.Split(';');
		var amountOfRewards = missionrewardStrings.Length;
		this.AllMissionRewardsOfThisMission = new MissionReward[amountOfRewards];
		for(var i=0;i<amountOfRewards;i++){
			var savedMissionReward = new MissionReward();
			string[] keyValuePairs = missionrewardStrings[i].Split('/');
			if( keyValuePairs.Length == 2){
				int input =0;
				if(int.TryParse( keyValuePairs[0], out input)){
					savedMissionReward.MyTypeOfReward = (MissionReward.TypeOfReward)input;
				} else {
					savedMissionReward.MyTypeOfReward = MissionReward.TypeOfReward.None;
				}
				int.TryParse( keyValuePairs[1], out savedMissionReward.AmountOrIndex  );
			} else {
				Debug.LogError("Save String Array length is not 2. Save String is: "+missionrewardStrings[i]+" of: "+saveString);
			}
			this.AllMissionRewardsOfThisMission[i] = savedMissionReward;
		}
	}
	#endregion
	//break out call
	public bool IsMissionCompleted(bool lastCheck, bool justFinishedLevel, bool justFinishedLevelPack, int amountOfMistakes, int amountOfPassengers, int amountOfSpeed, int amountOfTimeForLevel, int amountOfTimeForLevelPart, int amountOfHappiness){
		// The counters advance before any goal is checked, even if the mission then fails. Each
		// call with justFinishedLevel set adds one, so passing it twice for the same level counts
		// that level twice.
		if(CompletedState==Completion.Completable){
			bool allGoalsMatched = true;
			//level was just finished so the levels completed go up by one
			if(justFinishedLevel){
				currentAmountOfLevelsCompleted++;
			}
			if(justFinishedLevelPack){
				currentAmountOfLevelPacksCompleted++;
			}
			//loop through all the goals of this mission
			foreach(MissionGoal goal in AllMissionGoalsOfThisMission){
				//check if the goal is met
				if(!goal.IsMatched( CurrentAmountOfLevelsCompleted, CurrentAmountOfLevelPacksCompleted, amountOfMistakes, amountOfPassengers, amountOfSpeed, amountOfTimeForLevel, amountOfTimeForLevelPart, amountOfHappiness)){
					// Stops at the first goal that is not met. With no goals at all the flag stays
					// true, so Once completes on the first check and Never fails on it.
					allGoalsMatched = false;
					//break the current loop here because we are looking for AT LEAST if any is not met than the whole mission is not met
					break;
				}
			}
			switch(TheMissionGoalsShouldBeMatchedDuringThisDuration){
			// Example: with the single goal Less_Than_This_Mistakes and border 3, any check with 3
			// or more mistakes fails the mission at once, while staying below 3 until the
			// lastCheck call completes it.
			case Duration.Always:
				//all goals should always match
				if(!allGoalsMatched){
					//some time along the way one went wrong so we can directly set it to failed
					CompletedState = Completion.Failed_Mission;
					EventSystem.Instance.Raise(new MissionCompletionEvent(this));
				} else {
					//if it is the last check and no goal has failed than its completed
					if(lastCheck){
						//last check -> end of game so mission must be complete otherwise it would be failed
						CompletedState = Completion.Completed;
						EventSystem.Instance.Raise(new MissionCompletionEvent(this));
					}
					//else it doesnt do anything at all!
				}
				break;
			// A check where not all goals match leaves the state at Completable, so later checks
			// can still complete the mission.
			case Duration.Once:
				//all goals should match once -> after that it shouldnt be able to be checked
				if(allGoalsMatched){//it means that all goals are met
					//they have been met so it should be unable to be checked from nowon
					CompletedState = Completion.Completed;
					EventSystem.Instance.Raise(new MissionCompletionEvent(this));
				}
				//else it probably wasnt met at the right time and just continues to be checked.
				break;
			// Failure needs every goal matched at the same check. With goals
			// More_Than_This_Mistakes 5 and More_Than_This_Speed 10, 6 mistakes at speed 8 does
			// not fail the mission.
			case Duration.Never:
				//all goals should never be met, if the are met the level is failed
				if(allGoalsMatched){//all are met so no bueno
					//failed because it shouldnt have happened
					CompletedState = Completion.Failed_Mission;
					EventSystem.Instance.Raise(new MissionCompletionEvent(this));
				} else {
					//if it is the last check and no goal has happen than its completed
					if(lastCheck){
						//last check -> end of game so mission must be complete otherwise it would be failed
						CompletedState = Completion.Completed;
						EventSystem.Instance.Raise(new MissionCompletionEvent(this));
					}
				}
				break;
			}
			//something is determined up there above; only a completed mission reports true
			return CompletedState==Completion.Completed;
		} else if(CompletedState==Completion.Completed){
			return true;
		}
		// Not_Completable and Failed_Mission missions return false and leave the counters
		// untouched.
		return false;
	}
}
