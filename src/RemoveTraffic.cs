/*
 * Hands any TrafficCar whose collider enters this trigger to
 * TrafficManager.Instance.RemoveTraffic.
 */
using Traffic;
using UnityEngine;

public class RemoveTraffic : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        TrafficCar car = other.gameObject.GetComponentInParent<TrafficCar>();
        if (car != null)
        {
            TrafficManager.Instance.RemoveTraffic(car, null);
        }
    }
}
