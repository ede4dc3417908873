/*
 * Shows a short popup with an event label and a gold amount in the reward or penalty colour.
 * ShowPopUpText fills the texts and zeroes both timers. Update then grows the texts from
 * startScale to endScale over the transition time while sliding the amount between two positions,
 * holds them for the stay time and hides them by scaling to zero. Reset sets the timers to their
 * full values so nothing animates, and both methods look the texts up again by their saved names
 * if a reference has become null.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class PenaltyRewardHandler : MonoBehaviour
{
    [SerializeField]
    private Color penaltyColor;
    [SerializeField]
    private Color rewardColor;

    [SerializeField]
    private Text displayEventText;
    [SerializeField]
    private Text penaltyRewardText;

    [SerializeField]
    private float startScale;
    [SerializeField]
    private float endScale;

    /// <summary>
    /// At Start, startPosition is taken from the label and endPosition from the amount text.
    /// </summary>
    private Vector3 endPosition;
    private Vector3 startPosition;

    [SerializeField]
    private float transitionTimer;
    /// <summary>
    /// The inspector durations are copied into these base fields, and the serialized fields then
    /// act as elapsed-time counters.
    /// </summary>
    private float baseTransitionTimer;

    [SerializeField]
    private float stayInScreenTimer;
    private float baseStayInScreenTimer;

    private string displayName, penaltyName;

    void Start()
    {
        baseTransitionTimer = transitionTimer;
        baseStayInScreenTimer = stayInScreenTimer;
        endPosition = penaltyRewardText.rectTransform.localPosition;
        startPosition = displayEventText.rectTransform.localPosition;

        displayEventText.rectTransform.localScale = Vector3.zero;
        penaltyRewardText.rectTransform.localScale = Vector3.zero;

        // The names are saved only when both texts exist; Reset and ShowPopUpText use them for the
        // FindChild lookup.
        if (!CheckIfNull())
        {
            displayName = displayEventText.transform.name;
            penaltyName = penaltyRewardText.transform.name;
        }
    }

    public bool CheckIfNull()
    {
        if (displayEventText == null || penaltyRewardText == null)
        {
            Debug.LogError("Could not find one of the popuptext. Dispay text is: " + displayEventText + " Penalty Reward Text is: " + penaltyRewardText +".");
            return true;
        }
        return false;
    }

    public void Reset()
    {
        // Looks a text up again by name under this object if its reference is null.
        if (CheckIfNull())
        {
            Transform displayText = this.transform.FindChild(displayName);
            if (displayText != null)
            {
                displayEventText = displayText.GetComponent<Text>();
            }
            Transform penaltyText = this.transform.FindChild(penaltyName);
            if (penaltyText != null)
            {
                penaltyRewardText = penaltyText.GetComponent<Text>();
            }
        }
        // Full timers make Update skip both phases, which leaves the popup hidden at scale zero
        // with the amount at startPosition.
        transitionTimer = baseTransitionTimer;
        stayInScreenTimer = baseStayInScreenTimer;

        float scale = 0;
        displayEventText.rectTransform.localScale = new Vector3(scale, scale, scale);
        penaltyRewardText.rectTransform.localScale = new Vector3(scale, scale, scale);

        Vector3 newPosition = new Vector3(startPosition.x + (endPosition.x - startPosition.x) * scale, startPosition.y + (endPosition.y - startPosition.y) * scale, startPosition.z + (endPosition.z - startPosition.z) * scale);
        penaltyRewardText.rectTransform.localPosition = newPosition;
    }

    public void ShowPopUpText(string displayText, int rewardOrPenalty)
    {
        if (CheckIfNull())
        {
            Transform displayTextTransform = this.transform.FindChild(displayName);
            if (displayTextTransform != null)
            {
                displayEventText = displayTextTransform.GetComponent<Text>();
            }
            Transform penaltyTextTransform = this.transform.FindChild(penaltyName);
            if (penaltyTextTransform != null)
            {
                penaltyRewardText = penaltyTextTransform.GetComponent<Text>();
            }
        }
        transitionTimer = 0;
        stayInScreenTimer = 0;
        displayEventText.text = displayText;
        // A negative amount uses the penalty colour; zero and positive amounts use the reward
        // colour.
        Color textColor = rewardOrPenalty < 0 ? penaltyColor : rewardColor;
        displayEventText.rectTransform.localScale = Vector3.zero;
        penaltyRewardText.rectTransform.localScale = Vector3.zero;

        penaltyRewardText.rectTransform.localPosition = startPosition;
        displayEventText.color = textColor;
        StringBuilder theText = new StringBuilder();
        // Only positive amounts get "+": 50 shows "+50 Gold", -20 shows "-20 Gold" and 0 shows "0
        // Gold".
        if(rewardOrPenalty > 0)
        {
            theText.Append("+");
        }
        theText.Append(rewardOrPenalty);
        theText.Append(" Gold");
        penaltyRewardText.text = theText.ToString();
        penaltyRewardText.color = textColor;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (transitionTimer < baseTransitionTimer)
        {
            transitionTimer += Time.deltaTime;
            if (transitionTimer > baseTransitionTimer)
            {
                transitionTimer = baseTransitionTimer;
            }
            // Scale grows linearly with elapsed time; for example, with startScale 0, endScale 1
            // and a 0.5 second transition, the scale is 0.5 after 0.25 seconds.
            float scale = startScale + ((endScale - startScale) * transitionTimer / baseTransitionTimer);
            displayEventText.rectTransform.localScale = new Vector3(scale, scale, scale);
            penaltyRewardText.rectTransform.localScale = new Vector3(scale, scale, scale);

            // The position factor is the scale itself, so the amount is halfway to endPosition at
            // scale 0.5 and reaches it only at scale 1.
            Vector3 newPosition = new Vector3(startPosition.x + (endPosition.x - startPosition.x) * scale, startPosition.y +(endPosition.y - startPosition.y) * scale, startPosition.z + (endPosition.z - startPosition.z) * scale);
            penaltyRewardText.rectTransform.localPosition = newPosition;

        }
        else if(stayInScreenTimer < baseStayInScreenTimer)
        {
            stayInScreenTimer += Time.deltaTime;
            // Once the hold time ends, both texts are hidden by zero scale, and later frames do
            // nothing until the next show.
            if(stayInScreenTimer >= baseStayInScreenTimer)
            {
                displayEventText.rectTransform.localScale = Vector3.zero;
                penaltyRewardText.rectTransform.localScale = Vector3.zero;
            }
        }
	}
}
