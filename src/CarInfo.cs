/*
 * Pairs a car's controller with its player variables in one holder.
 */
using UnityEngine;

public class CarInfo
{
	public RCCCarControllerV2 Controller;
	public PlayerVariables PlayerVariables;
}
