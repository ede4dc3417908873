/*
 * Groups traffic lights and lists the groups it cancels out. Its public Passable flag is what
 * TrafficLight.CheckIfTurnedOn reads, turning a member light red whenever any group it belongs to
 * is not passable.
 */
using UnityEngine;

namespace Traffic
{
    /// <summary>
    /// Group class used specifically for the regular traffic lights.
    /// <para>Lights of different traffic light that are on the same road can make one group.</para>
    /// </summary>
    public class TrafficLightGroup : MonoBehaviour
    {
        [SerializeField]
        private TrafficLight[] theTrafficLightsOfThisGroup;
        [SerializeField]
        private TrafficLightGroup[] cancelsOutTheseTrafficGroups;

        /// <summary>
        /// Defaults to true, so lights stay green until this is set false and the light's
        /// CheckIfTurnedOn runs.
        /// </summary>
        public bool Passable = true;

        #region Properties

        public TrafficLight[] TheTrafficLightsOfThisGroup
        {
            get
            {
                return theTrafficLightsOfThisGroup;
            }
        }
        public TrafficLightGroup[] CancelsOutTheseTrafficGroups
        {
            get
            {
                return cancelsOutTheseTrafficGroups;
            }
        }

        #endregion
    }
}
