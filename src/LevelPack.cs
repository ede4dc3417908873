/*
 * Asset describing a level pack, with a display name, colour, picture and levels, that converts
 * its unlock flag and each level's data into one string and back.
 */
using UnityEngine;
using System.Text;

public class LevelPack : ScriptableObject
{
	[SerializeField]
	private string 		nameOfPack;
	[SerializeField]
	private Color 		colorOfPack;
	[SerializeField]
	private Texture 	pictureOfPack;

	[SerializeField]
	private Level[] 	levelsOfThisPack;
    public bool Unlocked = true;

	#region Properties

	public string NameOfPack{get{return nameOfPack;}}
	public Color ColorOfPack{get{return colorOfPack;}}
	public Texture PictureOfPack{get{return pictureOfPack;}}

	public Level[] LevelsOfThisPack{get{return levelsOfThisPack;}}

	#endregion

	#region Saving & Loading

	/// <summary>
	/// Times played the levels + Levels unlocked are saved in this script.
	/// </summary>
	public string GetSaveData()
	{
		// The string is the unlock flag followed by one "|index=levelData" part per level, so an
		// unlocked pack with two levels gives "1|0=a|1=b", where a and b come from
		// Level.GetSaveData.
		StringBuilder saveString = new StringBuilder();
		saveString.Append(Unlocked ? 1 : 0);

		var length = levelsOfThisPack.Length;
		for(int i=0; i<length; i++)
		{
			saveString.Append("|");
			Level currentLevel = levelsOfThisPack[i];
			saveString.Append(i);
			saveString.Append("=");
			saveString.Append(currentLevel.GetSaveData());
		}

		return saveString.ToString();
	}

	public void SetSaveData(string saveString)
	{
        var levelParts = saveString.Split("|"[0]);
        var levelPartsCount = levelParts.Length;

        if (levelPartsCount >= 1)
        {
            var unlockFlag = 0;

            // A flag that does not parse leaves Unlocked as it was; any nonzero number unlocks the
            // pack.
            if (int.TryParse(levelParts[0], out unlockFlag))
            {
                if (unlockFlag == 0)
                    Unlocked = false;
                else
                    Unlocked = true;
            }

            var levelsOfThisPackCount = levelsOfThisPack.Length;

            for (int i = 1; i < levelPartsCount; i++)
            {
                var indexAndData = levelParts[i].Split("="[0]);
                var length = indexAndData.Length;

                // Some parts are skipped and leave their level unchanged: those with a bad or
                // out-of-range index, and those whose level data contains "=" and so splits into
                // more than two pieces.
                var levelIndex = 0;
                if (length == 2 && int.TryParse(indexAndData[0], out levelIndex) && levelIndex >= 0 && levelIndex < levelsOfThisPackCount)
                    levelsOfThisPack[levelIndex].SetData(indexAndData[1]);
            }
        }
	}

	#endregion
}
