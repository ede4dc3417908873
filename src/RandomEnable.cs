/*
 * On Start, keeps the object active with probability chanceOnEnable and otherwise deactivates it;
 * a chance of 0 or below always deactivates.
 */
using UnityEngine;

public class RandomEnable : MonoBehaviour
{
	[SerializeField]
	private float chanceOnEnable = 0.5f;

	#region Unity messages

	private void Start()
	{
		if(Random.Range(0f, 1f) < chanceOnEnable) 
		{
			UtilityFunctions.ChangeActiveState(gameObject, true);
		} 
		else 
		{
			UtilityFunctions.ChangeActiveState(gameObject, false);
		}
	}

	#endregion
}
