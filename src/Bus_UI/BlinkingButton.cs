/*
 * Swaps a UI Image between two sprites on a fixed period for as long as the component is enabled.
 * Awake saves the Inspector period so that each countdown restarts from it. Blinking is switched
 * on and off by setting enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bus_UI
{
    public class BlinkingButton : MonoBehaviour
    {
        [SerializeField]
        private Image buttonImageToChange;
        [SerializeField]
        private float timeToSwitch;
        [SerializeField]
        private Sprite imageOne;
        [SerializeField]
        private Sprite imageTwo;

        /// <summary>
        /// The countdown length saved from the Inspector. For example, 0.5 swaps the sprite about
        /// every half second.
        /// </summary>
        private float baseTimeToSwitch;
        private bool previousImageActive;

        private void Awake()
        {
            baseTimeToSwitch = timeToSwitch;
        }

        private void Update()
        {
            timeToSwitch -= Time.deltaTime;
            if (timeToSwitch <= 0)
            {
                timeToSwitch = baseTimeToSwitch;
                // The flag starts false, so imageTwo is shown first, then imageOne, and the two
                // alternate after that.
                if (previousImageActive)
                {
                    buttonImageToChange.sprite = imageOne;
                }
                else
                {
                    buttonImageToChange.sprite = imageTwo;
                }
                previousImageActive = !previousImageActive;
            }
        }
    }
}
