namespace Traffic
{
	/// <summary>
	/// A person whose clips follow its Behaviour: AnimatedPerson and Pedestrian.
	/// </summary>
	public interface IAnimateBehaviour
	{
		void SwitchAnimation(Behaviour newBehaviour);
		void SwitchAnimation();
	}
}
