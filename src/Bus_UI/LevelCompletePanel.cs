/*
 * Fills the level complete screen with the passenger count, fee, happiness percentage, driving
 * bonus or penalty and total gold. It also keeps the shown gold so that amount can be credited a
 * second time.
 */
namespace Bus_UI {

	public class LevelCompletePanel : Panel {

		[UnityEngine.SerializeField]
		UnityEngine.UI.Text amountOfPassengerText;

		[UnityEngine.SerializeField]
		UnityEngine.UI.Text feeEarnedText;

		[UnityEngine.SerializeField]
		UnityEngine.UI.Text happinessBonusText;

		[UnityEngine.SerializeField]
		UnityEngine.UI.Text penaltyOrBonusText;

		[UnityEngine.SerializeField]
		UnityEngine.UI.Text totalPenaltyOrBonusText;

		[UnityEngine.SerializeField]
		UnityEngine.UI.Text totalGoldEarnedText;

		[UnityEngine.SerializeField]
		HouseAd theHouseAd;

		[UnityEngine.SerializeField]
		UnityEngine.Color bonus;

		[UnityEngine.SerializeField]
		UnityEngine.Color penalty;

		/// <summary>
		/// The gold last shown as the total, which onRVAdCreditedEvent reads.
		/// </summary>
		private int currentGold;

		void OnEnable()
		{
		}

		void OnDisable()
		{
		}

		void onRVAdCreditedEvent(int obj)
		{
			// Adds the shown gold to Money once more and shows the doubled figure; for example,
			// 150 shown becomes 300.
			SaveScore.Instance.Money += currentGold;
			SetTotalGoldAmount(currentGold * 2);
		}

		public void SetLevelCompleteScreen(int amountOfPassengers, int onTimeBonus, float happinessMultiplier, int totalPenaltyOrBonus, int totalGold)
		{
			amountOfPassengerText.text = amountOfPassengers.ToString();
			feeEarnedText.text = onTimeBonus.ToString();
			// The multiplier becomes a percentage change: 1.5 gives "+50%", 0.5 gives "-50%", and
			// 1 gives "0" with no percent sign.
			happinessMultiplier--;
			happinessMultiplier *= 100;
			System.Text.StringBuilder theText = new System.Text.StringBuilder();
			if (happinessMultiplier > 0)
			{
				theText.Append("+");
			}
			theText.Append(happinessMultiplier.ToString());
			if (happinessMultiplier != 0)
			{
				theText.Append("%");
			}
			happinessBonusText.text = theText.ToString();
			theText = new System.Text.StringBuilder();

			// Zero counts as a bonus and shows "+0", while negative values take their minus sign
			// from ToString.
			if (totalPenaltyOrBonus >= 0)
			{
				penaltyOrBonusText.text = "Driving Bonus";
				totalPenaltyOrBonusText.color = bonus;
				theText.Append("+");
			}
			else
			{
				penaltyOrBonusText.text = "Driving Penalty";
				totalPenaltyOrBonusText.color = penalty;
			}
			theText.Append(totalPenaltyOrBonus.ToString());
			totalPenaltyOrBonusText.text = theText.ToString();

			SetTotalGoldAmount(totalGold);

			// The house ad banner is loaded once the level's results are shown.
			if (theHouseAd != null)
			{
				theHouseAd.StartAds();
			}
		}

		void SetTotalGoldAmount(int totalGold)
		{
			currentGold = totalGold;
			totalGoldEarnedText.text = totalGold.ToString();
		}
	}
}
