/*
 * Pushes driving values onto dashboard widgets: speed, time left, passengers, gold, bus stops and
 * brake position. Each method is called separately by other code and only writes its own widget.
 * Most of them return without doing anything when their main Text is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace Bus_UI
{
    public class DashboardUIHandler : MonoBehaviour
    {

        [SerializeField]
        private Text kmCounter;
        [SerializeField]
        private Text timeRemainingCounter;
        [SerializeField]
        private Color inTimeColor;
        [SerializeField]
        private Color tooLateColor;
        [SerializeField]
        private Text passengerCounter;
        [SerializeField]
        private Image happinessIcon;
        [SerializeField]
        private Text goldEarnedText;
        [SerializeField]
        private Text goldEarnedDollarText;
        [SerializeField]
        private Color positiveGold;
        [SerializeField]
        private Color negativeGold;
        [SerializeField]
        private Image brakePointer;
        [SerializeField]
        private Vector3 brakeStart;
        [SerializeField]
        private Vector3 brakeEnd;
        [SerializeField]
        private Text BusStopsToGo;
        [SerializeField]
        private Sprite happySprite;
        [SerializeField]
        private Sprite angrySprite;

        /// <summary>
        /// The "F0" format rounds to a whole number, so 42.6 is shown as "43".
        /// </summary>
        public void UpdateDashBoardKMPerHour(float kilometersPerHour)
        {
            if (kmCounter != null)
            {
                kmCounter.text = kilometersPerHour.ToString("F0");
            }
        }

        public void UpdatePassengerCounter(int amountOfPassengers)
        {
            if (passengerCounter != null)
            {
                passengerCounter.text = amountOfPassengers.ToString();
                // The icon shows the happy sprite at zero and above and the angry sprite only for
                // negative counts. The icon itself is not null-checked; only the counter is.
                if (amountOfPassengers >= 0)
                {
                    happinessIcon.sprite = happySprite;
                }
                else
                {
                    happinessIcon.sprite = angrySprite;
                }
            }
        }

        public void UpdateTimeRemainingCounter(float timeRemaining)
        {
            if (timeRemainingCounter != null)
            {
                StringBuilder builder = new StringBuilder();
                // Negative time is overdue time. For -75.4 the text turns tooLateColor, the value
                // flips to 75.4 and gets a "-" prefix, and after rounding it shows "-01:15".
                if (timeRemaining < 0)
                {
                    timeRemainingCounter.color = tooLateColor;
                    timeRemaining *= -1;
                    builder.Append("-");
                }
                else
                {
                    timeRemainingCounter.color = inTimeColor;
                }
                // Rounded to whole seconds first, so 59.6 s shows as "01:00", not "00:60".
                timeRemaining = Mathf.Round(timeRemaining);
                // Splits the rounded seconds: 75 gives 1 minute and 75 - 60 = 15 seconds, each
                // padded to two digits.
                float minutes = Mathf.Floor(timeRemaining / 60);
                float seconds = timeRemaining - 60 * minutes;
                builder.Append(minutes.ToString("00"));
                builder.Append(":");
                builder.Append(seconds.ToString("00"));
                timeRemainingCounter.text = builder.ToString();
            }
        }

        /// <summary>
        /// Only values above the maximum are clamped. The fraction is currentBrake divided by the
        /// width of the range, so with min 0, max 10 and current 5 the pointer sits halfway between
        /// brakeStart and brakeEnd.
        /// </summary>
        public void UpdateBrakePointer(float minimumBrake, float maximumBrake, float currentBrake)
        {
            if(currentBrake > maximumBrake)
            {
                currentBrake = maximumBrake;
            }
            float brakeFraction = currentBrake / (maximumBrake - minimumBrake);
            brakePointer.rectTransform.localPosition = brakeStart + brakeFraction * (brakeEnd - brakeStart);
        }

        /// <summary>
        /// Zero counts as positive gold. The dollar label only gets recoloured, never given text,
        /// and only when goldEarnedText is assigned.
        /// </summary>
        public void UpdateGold(int gold)
        {
            if (goldEarnedText != null)
            {
                if (gold < 0)
                {
                    goldEarnedText.color = negativeGold;
                }
                else
                {
                    goldEarnedText.color = positiveGold;
                }
                goldEarnedText.text = gold.ToString();
                if (goldEarnedDollarText != null)
                {
                    if (gold < 0)
                    {
                        goldEarnedDollarText.color = negativeGold;
                    }
                    else
                    {
                        goldEarnedDollarText.color = positiveGold;
                    }
                }
            }
        }

        public void UpdateBusStops(int amountOfBusStopsToGo)
        {
            if (BusStopsToGo != null)
            {
                BusStopsToGo.text = amountOfBusStopsToGo.ToString();
            }
        }
    }
}
