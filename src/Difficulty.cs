/*
 * Holds the tuning values for one difficulty: gold and happiness amounts for each driving event, a
 * mistake limit, a starting happiness and a table of happiness levels. As a ScriptableObject it
 * lives as an asset. Values are set only through serialized private fields and are read through
 * read-only properties, so running code cannot reassign them.
 */
using UnityEngine;

[System.Serializable]
public class Difficulty : ScriptableObject
{
	/// <summary>
	/// Each event below has an int gold amount and a float happiness amount. No sign is enforced,
	/// so the reading code decides whether a value is added or subtracted.
	/// </summary>
	[SerializeField]
	private int goldPenaltyForRidingThroughRedLight;
	[SerializeField]
	private float happinessPenaltyForRidingThroughRedLight;

	[SerializeField]
	private int goldRewardForRidingThroughGreenLight;
	[SerializeField]
	private float happinessRewardForRidingThroughGreenLight;

	[SerializeField]
	private int goldPenaltyForCausingAccident;
	[SerializeField]
	private float happinessPenalyForCausingAccident;

	[SerializeField]
	private int goldPenaltyForHardBreak;
	[SerializeField]
	private float happinessPenaltyForHardBreak;

	[SerializeField]
	private int goldPenaltyForArrivingTooLate;
	[SerializeField]
	private float happinessPenaltyForArrivingTooLate;

	[SerializeField]
	private int goldRewardForArrivingInTime;
	[SerializeField]
	private float happinessRewardForArrivingInTime;

	/// <summary>
	/// Stored as entered, with no range check, so zero or negative values reach callers unchanged.
	/// </summary>
	[SerializeField]
	private int maxAmountOfMistakesAllowed;

	[SerializeField]
	private float startingHappiness;
	/// <summary>
	/// The inspector sets the order and count of entries. Because arrays are references, callers of
	/// HappinessLevels get this same array, not a copy.
	/// </summary>
	[SerializeField]
	private HappinessLevel[] happinessLevels;

    public int GoldPenaltyForRidingThroughRedLight => goldPenaltyForRidingThroughRedLight;

    public float HappinessPenaltyForRidingThroughRedLight => happinessPenaltyForRidingThroughRedLight;

    public int GoldRewardForRidingThroughGreenLight => goldRewardForRidingThroughGreenLight;

    public float HappinessRewardForRidingThroughGreenLight => happinessRewardForRidingThroughGreenLight;

    public int GoldPenaltyForCausingAccident => goldPenaltyForCausingAccident;

    public float HappinessPenalyForCausingAccident => happinessPenalyForCausingAccident;

    public int GoldPenaltyForHardBreak => goldPenaltyForHardBreak;

    public float HappinessPenaltyForHardBreak => happinessPenaltyForHardBreak;

    public int GoldPenaltyForArrivingTooLate => goldPenaltyForArrivingTooLate;

    public float HappinessPenaltyForArrivingTooLate => happinessPenaltyForArrivingTooLate;

    public int GoldRewardForArrivingInTime => goldRewardForArrivingInTime;

    public float HappinessRewardForArrivingInTime => happinessRewardForArrivingInTime;

    public int MaxAmountOfMistakesAllowed => maxAmountOfMistakesAllowed;

    public float StartingHappiness => startingHappiness;

    public HappinessLevel[] HappinessLevels => happinessLevels;

    [System.Serializable]
    public class HappinessLevel
    {
		[SerializeField]
		private Sprite happinessIcon;
		[SerializeField]
		private float happinessBorder;
		[SerializeField]
		private float happinessMultiplier;

        public Sprite HappinessIcon => happinessIcon;

        public float HappinessBorder => happinessBorder;

        public float HappinessMultiplier => happinessMultiplier;
    }
}
