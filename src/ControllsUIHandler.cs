/*
 * Links the on-screen driving controls to a car and shows only the controls that match the saved
 * control setting. It also shows or hides the open-doors button and starts or stops its blinking.
 * Awake requires openDoorsButton to carry a BlinkingButton, and blinking starts switched off.
 */
using UnityEngine;
using Bus_UI;

public class ControllsUIHandler : MonoBehaviour {

    [SerializeField]
    private RCCUIController gas;
    [SerializeField]
    private RCCUIController brake;
    [SerializeField]
    private RCCUIController left;
    [SerializeField]
    private RCCUIController right;
    [SerializeField]
    private RCCUIController handbrake;
    [SerializeField]
    private RectTransform steeringWheel;
    [SerializeField]
    private GameObject openDoorsButton;

    private BlinkingButton blinkingButton;

    private void Awake()
    {
        blinkingButton = openDoorsButton.GetComponent<BlinkingButton>();
        blinkingButton.enabled = false;
    }

    /// <summary>
    /// Hands the car the UI pedal and arrow controllers, then hides controls based on
    /// ControlSettings. A value of 0 hides the wheel, 1 hides the arrows and 2 hides both. Any
    /// other value leaves everything visible.
    /// </summary>
    public void SetGuiControllsForCar (RCCCarControllerV2 theCar)
    {
        theCar.gasPedalUI = gas;
        theCar.brakePedalUI = brake;
        theCar.leftArrowUI = left;
        theCar.rightArrowUI = right;
        theCar.handbrakeUI = handbrake;
        if (Singleton<SaveScore>.Instance.ControlSettings == 0)
        {
            steeringWheel.gameObject.SetActive(false);
        }
        else if (Singleton<SaveScore>.Instance.ControlSettings == 1)
        {
            left.gameObject.SetActive(false);
            right.gameObject.SetActive(false);
        }
        else if (Singleton<SaveScore>.Instance.ControlSettings == 2)
        {
            steeringWheel.gameObject.SetActive(false);
            left.gameObject.SetActive(false);
            right.gameObject.SetActive(false);
        }
    }

    public void SwitchEnabledStateButton(bool activity)
    {
        if (openDoorsButton != null)
        {
            UtilityFunctions.ChangeActiveState(openDoorsButton, activity);
            // Hiding the button also stops its blinking. When the button is shown again it stays
            // still until SwitchBlinkingButton(true) is called.
            if (!activity && blinkingButton != null)
            {
                blinkingButton.enabled = false;
            }
        }
    }

    public void SwitchBlinkingButton(bool activity)
    {
        if (blinkingButton != null)
        {
            blinkingButton.enabled = activity;
        }
    }

}
