namespace Traffic
{
	/// <summary>
	/// What a person is doing; each has its own clips. Inside namespace Traffic this name wins over
	/// UnityEngine.Behaviour.
	/// </summary>
	public enum Behaviour
	{
		NoBehaviour,
		Idle,
		Walk,
		WalkPanic,
		Run,
		RunPanic,
		SitDown,
		Sit
	}
}
