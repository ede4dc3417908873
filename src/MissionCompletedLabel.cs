/*
 * Slides a "Mission Completed" banner in when a completed mission is reported through the event
 * system, holds it, then slides it back out. The listener is registered only while the component
 * is enabled. The banner's x and z stay as they are; only y moves between startY and endY using
 * LeanTween tweens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Events;

public class MissionCompletedLabel : MonoBehaviour {

    [SerializeField]
    private RectTransform missionCompletedContainer;
    [SerializeField]
    private Text missionTitle;
    [SerializeField]
    private float transitionTime;
    [SerializeField]
    private float timeToStayInScreen;
    [SerializeField]
    private float startY, endY;

    /// <summary>
    /// OnEnable and OnDisable pair up, so a disabled banner neither receives events nor stays
    /// registered.
    /// </summary>
    private void OnEnable()
    {
        EventSystem.Instance.AddListener <MissionCompletionEvent>(HandleMissionCompletionEvent);
    }

    private void OnDisable()
    {
        EventSystem.Instance.RemoveListener<MissionCompletionEvent>(HandleMissionCompletionEvent);
    }

    /// <summary>
    /// Puts the banner at its hidden starting height before the first completion.
    /// </summary>
    private void Start()
    {
        missionCompletedContainer.localPosition = new Vector3(missionCompletedContainer.localPosition.x, startY, missionCompletedContainer.localPosition.z);
    }

    private void HandleMissionCompletionEvent(MissionCompletionEvent e)
    {
        // Events for missions that are not marked Completed are ignored.
        if (e.TheMission.CompletedState == Mission.Completion.Completed)
        {
            missionTitle.text = "Mission Completed:\n" + e.TheMission.NameOfMission;
            // Stops an earlier banner's slide and hold, then snaps back to the start, so a new
            // completion starts from the same place and gets its full time on screen.
            StopAllCoroutines();
            LeanTween.cancel(missionCompletedContainer.gameObject);
            missionCompletedContainer.localPosition = new Vector3(missionCompletedContainer.localPosition.x, startY, missionCompletedContainer.localPosition.z);
            LeanTween.move(missionCompletedContainer, new Vector3(missionCompletedContainer.localPosition.x, endY, missionCompletedContainer.localPosition.z), transitionTime);
            // The return is scheduled after the slide-in plus the hold time. For example, with
            // transitionTime 0.5 and timeToStayInScreen 2, the banner arrives at 0.5 s, starts
            // back at 2.5 s and is hidden again at 3.0 s.
            StartCoroutine(goBack(transitionTime + timeToStayInScreen));
        }
    }

    /// <summary>
    /// Waits the given seconds, then tweens the banner back to startY over transitionTime.
    /// </summary>
    private IEnumerator goBack(float time)
    {
        yield return new WaitForSeconds(time);
        LeanTween.move(missionCompletedContainer, new Vector3(missionCompletedContainer.localPosition.x, startY, missionCompletedContainer.localPosition.z), transitionTime);
    }
}
