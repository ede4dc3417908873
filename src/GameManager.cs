using UnityEngine;
using System.Text;
using WelbeVel.Events;

//This script holds all the settings for the game, but is not responsible for changing the gameworld itself.
public class GameManager : Singleton<GameManager> {	
	/// <summary>
	/// -5 marks "no scene yet"; switching to PREVIOUS_SCENE before any switch hits the range check
	/// in SwitchScene and only logs a warning.
	/// </summary>
	private int previousSceneIndex = -5;
	public int PreviousSceneIndex { get{return previousSceneIndex;} }
	private Bus_UI.TypeOfScene previousScene;
	public Bus_UI.TypeOfScene PreviousScene { get{return previousScene;} }
	private int currentSceneIndex;
	public int CurrentSceneIndex { get{return currentSceneIndex;} }
	private Bus_UI.TypeOfScene currentScene;
	public Bus_UI.TypeOfScene CurrentScene { get{return currentScene;} }

	private int nextSceneIndex;
	public int NextSceneIndex { get{return nextSceneIndex;} }

	private Bus_UI.TypeOfScene nextScene;
	public Bus_UI.TypeOfScene NextScene { get{return nextScene;} }

	/// <summary>
	/// Order matters: array positions are the pack indexes written into save data, and index 0 is
	/// treated as the tutorial pack by HasFinishedTutorial.
	/// </summary>
	[SerializeField] private LevelPack[] allLevelPacks;
	public LevelPack[] AllLevelPacks {
		get{ return allLevelPacks; }
	}
	private LevelPack currentLevelPack = null;
	public LevelPack CurrentLevelPack { get{ return currentLevelPack; } }
	private int currentLevelPackIndex = 0;
	public int CurrentLevelPackIndex { get { return currentLevelPackIndex; } }
	/// <summary>
	/// Cached length of the current pack's level array; kept at 0 while no pack is selected, which
	/// makes the level selectors do nothing.
	/// </summary>
	private int amountOfLevelsInThisPack = 0;

	private Level currentLevel = null;
	public Level CurrentLevel { get{ return currentLevel; } }

	private Bus_UI.TypeOfPanel forcedStartingPanel = Bus_UI.TypeOfPanel.NONE;
	public Bus_UI.TypeOfPanel ForcedStartingPanel { get { return forcedStartingPanel; } set { forcedStartingPanel = value; } }

	/// <summary>
	/// Requires a selected pack with at least one level; with none selected the count is 0 and the
	/// lookup reads index -1.
	/// </summary>
	public bool LevelIsLastLevel( Level theLevel ){
		if(currentLevelPack.LevelsOfThisPack[amountOfLevelsInThisPack-1] == theLevel){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns null past the end instead of wrapping. Example: 5 levels, current index 3, step 2
	/// gives index 5, so null.
	/// </summary>
	public Level GetNextLevel( int step = 1 ){
		int nextLevelIndex = currentLevelIndex + step;
		if( nextLevelIndex < amountOfLevelsInThisPack ){
			return currentLevelPack.LevelsOfThisPack[nextLevelIndex];
		}
		return null;
	}
	/// <summary>
	/// Set to -5 when the pack is cleared, so it is not always a valid index.
	/// </summary>
	private int currentLevelIndex = 0;
	public int CurrentLevelIndex { get { return currentLevelIndex; } }

	private bool pause = false;
	public bool Pause { get { return pause; } }

	void OnEnable(){
		EventSystem.Instance.AddListener< Bus_UI.RequestSwitchSceneEvent >( HandleSwitchSceneEvent );
		EventSystem.Instance.AddListener< SelectLevelEvent >( HandleSelectLevelEvent );
		EventSystem.Instance.AddListener< SelectLevelPackEvent >( HandleSelectLevelPackEvent );
		EventSystem.Instance.AddListener< Bus_UI.PauseEvent >( HandlePauseEvent );
	}
	void OnDisable(){
		EventSystem.Instance.RemoveListener< Bus_UI.RequestSwitchSceneEvent >( HandleSwitchSceneEvent );
		EventSystem.Instance.RemoveListener< SelectLevelEvent >( HandleSelectLevelEvent );
		EventSystem.Instance.RemoveListener< SelectLevelPackEvent >( HandleSelectLevelPackEvent );
		EventSystem.Instance.RemoveListener< Bus_UI.PauseEvent >( HandlePauseEvent );
	}

	private void HandlePauseEvent( Bus_UI.PauseEvent e ){
		switch( e.SetPauseToActivity ){
		case Bus_UI.SetToActivity.Active:
			pause = true;
			break;
		case Bus_UI.SetToActivity.Inactive:
			pause = false;
			break;
		case Bus_UI.SetToActivity.Toggle:
			pause = !pause;
			break;
		}
	}

	private void HandleSwitchSceneEvent( Bus_UI.RequestSwitchSceneEvent e ){
		if(e!= null){
			SwitchScene( e.theTypeOfScene );
		}
	}

	/// <summary>
	/// Unlisted scene types (such as NONE) leave the index at -5 and end in the warning branch.
	/// </summary>
	public void SwitchScene( Bus_UI.TypeOfScene theType ){
		int newSceneIndex = -5;
		switch( theType ){
		case Bus_UI.TypeOfScene.GAME:
			newSceneIndex = Constants.GAME_LEVEL_1_SCENE_NUMBER;
			break;
		case Bus_UI.TypeOfScene.MAIN_MENU:
			newSceneIndex = Constants.MENU_SCREEN_SCENE_NUMBER;
			break;
		case Bus_UI.TypeOfScene.PREVIOUS_SCENE:
			newSceneIndex = previousSceneIndex;
			break;
		case Bus_UI.TypeOfScene.THIS_SCENE:
			newSceneIndex = currentSceneIndex;
			break;
		}
		//since we now have hardcoded the scenes, we have to check if they exist	
		if(newSceneIndex>=0 && newSceneIndex<Application.levelCount){
			SwitchScene( newSceneIndex , theType ); 
		} else {
			Debug.LogWarning("A scene is requested that doesnt exist. Request Scene Index is: "+newSceneIndex+" while there are "+Application.levelCount+" scenes in total.");
		}
	}

	/// <summary>
	/// Pauses first, then records the target and loads the loading scene additively; SwitchToNext
	/// later promotes the recorded target, and OnLevelWasLoaded lifts the pause again.
	/// </summary>
	public void SwitchScene( int newScene, Bus_UI.TypeOfScene theType ){
		EventSystem.Instance.Raise(new Bus_UI.PauseEvent(Bus_UI.SetToActivity.Active));
		nextScene = theType;
		nextSceneIndex = newScene;
		Application.LoadLevelAdditive(Constants.LOADING_SCREEN_SCENE_NUMBER);
	}

	/// <summary>
	/// Order matters: the current values must be copied to previous before being overwritten by
	/// next.
	/// </summary>
	public void SwitchToNext(){
		//set the variables corresponding to the current scene to the previous scene variables
		previousScene = currentScene;
		previousSceneIndex = currentSceneIndex;
		//set the variables corresponding to the next scene to the current scene variables
		currentScene = nextScene;
		currentSceneIndex = nextSceneIndex;
		
	}

	/// <summary>
	/// The level is selected before the unlocked check, so a locked level still becomes current
	/// even though no scene or panel switch follows.
	/// </summary>
	private void HandleSelectLevelEvent( SelectLevelEvent e ){
		if(e!=null){
			SelectLevel( e.index , e.addToCurrentSelectedId, e.stopAtEnd);
			//additionally, raise a switch panel event
			if(currentLevel!=null && currentLevel.Unlocked){
				// A scene request wins over a panel request when both are set.
				if(e.GoToScene!=Bus_UI.TypeOfScene.NONE){
					//load the game with this level as seen above
					SwitchScene( e.GoToScene );
                } else if(e.GoToPanel!=Bus_UI.TypeOfPanel.NONE){
					//go to a level pack
					EventSystem.Instance.Raise(new Bus_UI.RequestSwitchPanelEvent(e.GoToPanel, false) );
                }
            }
        }
	}

	/// <summary>
	/// Does nothing without a selected pack or with an empty one. The clamp-or-wrap logic mirrors
	/// SetLevelPack for level indexes.
	/// </summary>
	private void SelectLevel( int id, bool addToCurrentSelected, bool stopAtEnd){
		if(currentLevelPack != null){
			int nextIndex = 0;
			if(addToCurrentSelected){
				//add the id to the current selected index
				nextIndex = currentLevelIndex + id;
			} else {
				//else just go to the specified index
				nextIndex = id;
			}
			//make sure the index is within the bounds of all the levels of this pack
			int length = amountOfLevelsInThisPack;
			if(length>0){
				if(stopAtEnd){
					//make sure the index is within the bounds of all the level packs
					if(nextIndex>=length){
						//set the index to the end
						nextIndex = length-1;
					} 
					//and not below zero
					if(nextIndex<0){
						//set the index to the beginning
						nextIndex = 0;
					}
				} else {
					// Wrapping, e.g. with 4 levels, index 9 becomes 5 then 1, and index -5 becomes
					// -1 then 3.
					while(nextIndex>=length){
						//see how much the index is too high and remove that amount from back to the beginning
						//for instance: if there are 4 packs and the index is 6 then
						// var tooHigh = 6-4 = 2;
						// the new index is back to the beginning again +2 -> 0+2 = 2
						//we do that looping
						nextIndex -= length;
					}
					while(nextIndex<0){
						//similarly if the index is too low. This now represents the index -1, -2 --> backwards from the end to the beginning
						//for instance if there are 4 packs and the index = -1 then
						// var tooLow = (-1 + 4) = 3; 
						// the new index is back to the end again -1 -> 3
						nextIndex += length;
					}
				}
				//call for the addression select
				SelectLevel( nextIndex );
			}
		}
	}
	
	/// <summary>
	/// Expects an index already brought into range by the caller.
	/// </summary>
	private void SelectLevel( int levelId ) {
		//get the next level
		var level = currentLevelPack.LevelsOfThisPack[levelId];
		//set this level
		SetLevel(level,levelId);
	}
	
	/// <summary>
	/// Nothing changes when the same level is passed again, even with a different number. An
	/// invalid number falls back to a search; if the level is not in the pack, the index keeps its
	/// old value while the level changes.
	/// </summary>
	public void SetLevel( Level _level , int _levelNumber = -5 ) {
		if(_level!=currentLevel){
			currentLevel = _level;
			if(_levelNumber<0 || _levelNumber>=amountOfLevelsInThisPack){
				for(var i=0;i<amountOfLevelsInThisPack;i++){
					//the specified number is not a valid index in this pack, so look the level up
					if(_level == currentLevelPack.LevelsOfThisPack[i]){
						//id has been found so break
						//we have found the current level which is not equal to null
						currentLevelIndex = i;
						break;
					}
				}
			} else {
				//this is the next selected level
				currentLevelIndex = _levelNumber;
			}
		}
	}

	/// <summary>
	/// Only the first level of pack 0 counts; no packs or an empty first pack count as finished.
	/// </summary>
	public bool HasFinishedTutorial(){
		if(this.AllLevelPacks.Length>0){
			var tutorial = AllLevelPacks[0];
			if(tutorial.LevelsOfThisPack.Length>0){
				if(!tutorial.LevelsOfThisPack[0].Completed){
					//tutorial not finished
					return false;
				}
			}
		}
		//finished or no tutorial levels at all
		return true;
	}

	/// <summary>
	/// Assumes the event is not null, unlike the other handlers.
	/// </summary>
	public void HandleSelectLevelPackEvent( SelectLevelPackEvent e ){
		if(e.IsNull){
			//set current to null
			SetLevelPack( (LevelPack)null , -5 );
		} else {
			SetLevelPack( e.index , e.addToCurrentSelectedId , e.stopAtEnd );
		}
	}

	/// <summary>
	/// Does nothing when there are no packs at all; the current pack is left as it was.
	/// </summary>
	public void SetLevelPack( int id, bool addToCurrentSelected, bool stopAtEnd ){
		//add or subtract from current selected level pack depending on the bool
		int nextIndex = 0;
		if(addToCurrentSelected){
			//add the id to the current selected index
			nextIndex = currentLevelPackIndex + id;
		} else {
			//else just go to the specified index
			nextIndex = id;
		}
		//make sure the index is within the bounds of all the level packs
		int length = allLevelPacks.Length;
		if(length>0){
			if(stopAtEnd){
				//make sure the index is within the bounds of all the level packs
				if(nextIndex>=length){
					//set the index to the end
					nextIndex = length-1;
				} 
				//and not below zero
				if(nextIndex<0){
					//set the index to the beginning
					nextIndex = 0;
				}
			} else {
				while(nextIndex>=length){
					//see how much the index is too high and remove that amount from back to the beginning
					//for instance: if there are 4 packs and the index is 6 then
					// var tooHigh = 6-4 = 2;
					// the new index is back to the beginning again +2 -> 0+2 = 2
					//we do that looping
					nextIndex -= length;
				}
				while(nextIndex<0){
					//similarly if the index is too low. This now represents the index -1, -2 --> backwards from the end to the beginning
					//for instance if there are 4 packs and the index = -1 then
					// var tooLow = (-1 + 4) = 3; 
					// the new index is back to the end again -1 -> 3
					nextIndex += length;
				}
			}
			//call for the addression select
			SetLevelPack(nextIndex);
		}
	}

	/// <summary>
	/// Any index outside the array clears the selection rather than failing.
	/// </summary>
	public void SetLevelPack( int index ){
		//want to do this by array index ( debug purposes )
		if(index>=0 && index<allLevelPacks.Length){
			//as received
			var pack = allLevelPacks[index];
			//select this level pack
			SetLevelPack(pack,index);
		} else {
			//index out of bounds, so clear the current level pack
			SetLevelPack((LevelPack)null , -5);
		}
	}

	/// <summary>
	/// The event is raised only on an actual change, so reselecting the same pack keeps the current
	/// level. The passed index is stored as given, even -5 for null.
	/// </summary>
	public void SetLevelPack( LevelPack _levelPack, int index ){
		if(currentLevelPack != _levelPack ){
			//in both cases
			currentLevelPack = _levelPack;
			currentLevelPackIndex = index;
			if(_levelPack == null){
				//set the current level to null
				currentLevel = null;
				currentLevelIndex = -5;
				amountOfLevelsInThisPack = 0;
			} else{
				//get the amount of levels belonging to this pack
				amountOfLevelsInThisPack = _levelPack.LevelsOfThisPack.Length;
			} 
			EventSystem.Instance.Raise(new SucceedSwitchLevelPackEvent(_levelPack));
		}
		
	}

	#region save data
	/// <summary>
	/// Format: packIndex#levelIndex#0:packData#1:packData... The pack data must not contain '#' or
	/// ':' or reading it back would split it wrongly.
	/// </summary>
	public string GetLevelPackSaveData(){
		var saveString = new StringBuilder();
		//set the index of the level pack
		saveString.Append(this.currentLevelPackIndex.ToString());
		//go to the next
		saveString.Append("#");
		//set the index of the level
		saveString.Append(this.currentLevelIndex.ToString());
		int amountOfPacks = allLevelPacks.Length;
		for(var p=0;p<amountOfPacks;p++){
			//go to the next string
			saveString.Append("#");
			var pack = allLevelPacks[p];
			//add the keyvalue pair
			//e.g. 1:unlocked|0|xxxx|xxxxx|xxxx|xx|xxx|xxxxx
			saveString.Append(p.ToString());
			saveString.Append(":");
			saveString.Append(pack.GetSaveData());
		}
		return saveString.ToString();
	}

	/// <summary>
	/// Short or malformed input is skipped piece by piece: unparsable indexes become 0, entries
	/// without exactly one ':' or with an out-of-range key are ignored. This only restores stored
	/// indexes; Initialize applies them afterwards.
	/// </summary>
	public void SetLevelPackSaveData( string saveString ){
		//set the save data and apply everything the way it was saved

		//first split the keyvalues
		string[] keyValuePairs = saveString.Split('#');
		int arraySize = keyValuePairs.Length;
		//there should be at least the two indexes in there
		if(arraySize>=2){
			//the first two are the indexes of the current level pack and the current level the player was playing
			if(!int.TryParse(keyValuePairs[0], out currentLevelPackIndex)){
				currentLevelPackIndex=0;
			}
			if(!int.TryParse(keyValuePairs[1], out currentLevelIndex)){
				currentLevelIndex=0;
			}
			//get the amount of packs
			int amountOfPacks = allLevelPacks.Length;
			//for each level pack we have to read its save data
			for(var p=2; p<arraySize;p++){
				//loop through all savedata
				string[] savedata = keyValuePairs[p].Split(':');
				int dataLength =  savedata.Length;
				//a pack must only have key-value pairs
				if(dataLength==2){
					//the key is an index of a level pack
					int index=0;
					if(int.TryParse(savedata[0],out index)){
						//if the parsing has succeed the following setup must work out fine, otherwise don't even try
						//but make sure we dont go off bounds (negative numbers are not allowed and inidices out of bounds)
						if(index>=0 && index<amountOfPacks){
							//fill its save data with the string
							allLevelPacks[index].SetSaveData(savedata[1]);
						}
					}
				}
			}
		}
	}
	#endregion
	public void GetCompleteGame(int score) {
		SetVariables (score, true);
	}

	/// <summary>
	/// Applies the same unlocked flag and score to every pack and every level.
	/// </summary>
	public void SetVariables(int score, bool unlocked){
		for (int i = 0; i < allLevelPacks.Length; i++) {
			allLevelPacks [i].Unlocked = unlocked;
			for (int j = 0; j< allLevelPacks[i].LevelsOfThisPack.Length; j++){
				allLevelPacks [i].LevelsOfThisPack [j].Unlocked = unlocked;
				allLevelPacks [i].LevelsOfThisPack [j].Score = score;
            }
        }
    }

	protected override void Awake(){
		base.Awake();
	}

	/// <summary>
	/// Runs after save data is loaded; wrapping mode turns a stored index outside the pack's range
	/// back into a valid one instead of clamping it.
	/// </summary>
	public void Initialize(){
		SetLevelPack( currentLevelPackIndex, false , false );
		SelectLevel( currentLevelIndex , false , false);
	}
	
	/// <summary>
	/// Ends the pause raised by SwitchScene once the new scene has loaded.
	/// </summary>
	private void OnLevelWasLoaded(){
		EventSystem.Instance.Raise(new Bus_UI.PauseEvent(Bus_UI.SetToActivity.Inactive));
	}
}
