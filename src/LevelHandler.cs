using UnityEngine;
using WelbeVel.Events;
using System.Collections.Generic;

/// <summary>
/// This is the core of the game with is handling the logic behind a level.
/// </summary>
public class LevelHandler : MonoBehaviour
{

    /// <summary>
    /// Defines the amount of times the player has to stop.
    /// </summary>
    private int timesParked;

    /// <summary>
    /// Array containing all possible passengers.
    /// </summary>
    [SerializeField]
    private Traffic.Passenger[] allPossiblePassengers = default(Traffic.Passenger[]);

    /// <summary>
    /// The current level the player has to complete. Since we spawn an instance of the level prefab, this level can differ from the global level because of the difficulty.
    /// </summary>
    private Level currentLevel;

    /// <summary>
    /// Defines if this level is the last level of it's pack.
    /// </summary>
    private bool currentLevelIsLastLevel = false;

    /// <summary>
    /// The current level part the player is traveling transportation towards.
    /// </summary>
    private LevelPart currentLevelPart;

    /// <summary>
    /// The index of the current level part the player is traveling for.
    /// </summary>
    private int currentLevelPartIndex;

    /// <summary>
    /// The total amount of time the player has to complete this level. This should be the sum of all cars in this level.
    /// </summary>
    private float totalTimeForLevel = 0;

    /// <summary>
    /// The current difficulty for this level.
    /// </summary>
    private Difficulty currentDifficulty;

    /// <summary>
    /// The passengers that are being transported by the player during this level part.
    /// </summary>
    private List<Traffic.Passenger> passengersInWorld = new List<Traffic.Passenger>();

    /// <summary>
    /// This list contains the passengers that are absent for 1 stop but need to join a stop later on. 
    /// </summary>
    private List<Traffic.Passenger> passengersOfThisLevelPart = new List<Traffic.Passenger>();

    /// <summary>
    /// The current happiness of the playing.
    /// </summary>
    private float currentHappiness = 0;

    /// <summary>
    /// The current fee that is being paid per passenger.
    /// </summary>
    private int feePerPassenger = 100;

    /// <summary>
    /// The amount of times the player has arrived in time at a parking spot.
    /// </summary>
    private int onTime;

    /// <summary>
    /// The current load state of the player. This state can adjust the amount of happiness for the travelling passengers.
    /// </summary>
    private Difficulty.HappinessLevel currentHappinessLevel;

    /// <summary>
    /// The amount of passengers the passenger is carrying on this level part.
    /// </summary>
    private int currentAmountOfPassengers;

    /// <summary>
    /// The total amount of passengers the player is carrying on the whole level.
    /// </summary>
    private int totalAmountOfPassengersTransported;

    /// <summary>
    /// The total amount of gold penalties the player has earned on this level.
    /// </summary>
    private float totalPenaltyAmount;

    /// <summary>
    /// The total amount of mistakes that the player has made in this level.
    /// </summary>
    private int totalAmountOfMistakes;

    /// <summary>
    /// The total amount of gold bonusses the player has earned on this level.
    /// </summary>
    private float totalGoldBonusAmount;

    /// <summary>
    /// The reference of the dashboard handler.
    /// </summary>
    [SerializeField]
    private Bus_UI.DashboardUIHandler theDashboardHandler;

    /// <summary>
    /// The controls handler.
    /// </summary>
    [SerializeField]
    private ControllsUIHandler theControllsHandler;

    /// <summary>
    /// The penalty reward handler.
    /// </summary>
    [SerializeField]
    private PenaltyRewardHandler thePenaltyRewardHandler;

    /// <summary>
    /// reference to the level complete panel
    /// </summary>
    [SerializeField]
    private Bus_UI.LevelCompletePanel theLevelCompletePanel;

    /// <summary>
    /// reference to the traffic manager
    /// </summary>
    [SerializeField]
    private Traffic.TrafficManager theTrafficManager;

    /// <summary>
    /// The controller the player is currently using. Use this if you want to get information from the player for a level.
    /// </summary>
    private RCCCarControllerV2 currentController;

    /// <summary>
    /// The player camera which will follow the player around.
    /// </summary>
    [SerializeField]
    private PlayerCamera theCamera;

    /// <summary>
    /// Camera for the minimap
    /// </summary>
    private MiniMapCamera miniMapCam;

    private CarInfo carFromTruck;
    private PlayerVariables currentPlayerVariables;
    private RCCCarControllerV2 truckCarController;
    private PlayerVariables truckPlayerVariables;
    private int currentCar;
    private Traffic.AnimatedPerson theDriver;
    private float brakeLevel;
    private bool brakePenaltyReceived;
    private int cameraPosition;

    private LevelState currentLevelState;

    //not to be confused with actual game pause. Stops the level.
    private bool pause;
    private bool pauzeTimer;

    public static LevelHandler levelHandler;

    /// <summary>
    /// Only the first enabled handler is stored in the static reference; later instances still
    /// subscribe to events but never replace it.
    /// </summary>
    private void OnEnable()
    {
        if (levelHandler == null)
        {
            levelHandler = this;
        }

        // Every listener added here has a matching removal in OnDisable, so keep both lists in
        // step when adding handlers.
        EventSystem.Instance.AddListener<EnteredParkingSpotEvent>(EnteredParkingSpot);
        EventSystem.Instance.AddListener<Bus_UI.SelectCameraEvent>(HandleSelectCameraEvent);
        EventSystem.Instance.AddListener<Bus_UI.SucceededSwitchPanelEvent>(OnOpenCloseRampSwitch);
        EventSystem.Instance.AddListener<ThroughRedLightEvent>(HandleThroughRedLight);
        EventSystem.Instance.AddListener<ThroughGreenLightEvent>(HandleThroughGreenLight);
        EventSystem.Instance.AddListener<RestartEvent>(HandleRestartEvent);
        EventSystem.Instance.AddListener<Bus_UI.PauseEvent>(HandlePauseEvent);
        EventSystem.Instance.AddListener<CausedTrafficAccident>(HandleTrafficAccident);
    }

    private void OnDisable()
    {
        EventSystem.Instance.RemoveListener<EnteredParkingSpotEvent>(EnteredParkingSpot);
        EventSystem.Instance.RemoveListener<Bus_UI.SelectCameraEvent>(HandleSelectCameraEvent);
        EventSystem.Instance.RemoveListener<Bus_UI.SucceededSwitchPanelEvent>(OnOpenCloseRampSwitch);
        EventSystem.Instance.RemoveListener<ThroughRedLightEvent>(HandleThroughRedLight);
        EventSystem.Instance.RemoveListener<ThroughGreenLightEvent>(HandleThroughGreenLight);
        EventSystem.Instance.RemoveListener<RestartEvent>(HandleRestartEvent);
        EventSystem.Instance.RemoveListener<Bus_UI.PauseEvent>(HandlePauseEvent);
        EventSystem.Instance.RemoveListener<CausedTrafficAccident>(HandleTrafficAccident);
    }

    /// <summary>
    /// This pause only stops the level logic, the car controller and the camera. It is separate
    /// from the game's global pause.
    /// </summary>
    private void HandlePauseEvent(Bus_UI.PauseEvent e)
    {
        switch (e.SetPauseToActivity)
        {
            case Bus_UI.SetToActivity.Active:
                pause = true;
                break;
            case Bus_UI.SetToActivity.Inactive:
                pause = false;
                break;
            case Bus_UI.SetToActivity.Toggle:
                pause = !pause;
                break;
        }

        if (currentController != null)
        {
            if (pause)
                currentController.Pause();
            else
                currentController.ContinueFromPause();
        }

        if (theCamera != null)
        {
            theCamera.Pause = pause;
        }
    }

    /// <summary>
    /// The level, the cars and the counters are torn down first, then Start runs again. That
    /// rebuilds the truck, a fresh level copy and the spawn position exactly as on first load.
    /// </summary>
    private void HandleRestartEvent(RestartEvent e)
    {
        EventSystem.Instance.Raise(new Bus_UI.RequestSwitchPanelEvent(Bus_UI.TypeOfPanel.GAME_SCREEN_CONTROLS, false));
        DestroyCurrentLevel();

        Start();
    }

    /// <summary>
    /// Sets the new car controller which will be used throughout the level. Handles the changing of the camera, the minimap, the input and others.
    /// </summary>
    /// <param name="controller">The new car controller for the player.</param>
    public void SetNewController(RCCCarControllerV2 controller)
    {
        // If the controller is null, the current one stays active and nothing is switched.
        if (controller == null)
        {
            Debug.LogWarning("Controller is null");
            return;
        }

        // The previous vehicle is frozen before control moves. Its rigidbody is made kinematic,
        // its arrow and minimap icon are hidden and its controller is disabled, so only one
        // vehicle responds to input.
        if (currentController != null)
        {
            currentPlayerVariables.TheDirectionalArrow.TurnOff();
            currentController.enabled = false;
            DisableRigidBody(currentController, true);
            if (currentPlayerVariables.minimapIconMediator != null)
            {
                currentPlayerVariables.minimapIconMediator.gameObject.SetActive(false);
            }
        }

        currentController = controller;
        // These settings route input through the on-screen UI controls rather than a steering
        // wheel. They must be set before Initialize runs.
        currentController.mobileController = true;
        currentController.steeringWheelControl = false;
        currentController._mobileControllerType = RCCCarControllerV2.MobileGUIType.UIController;
        currentController.enabled = true;

        theControllsHandler.SetGuiControllsForCar(controller);
        controller.Initialize();

        currentPlayerVariables = controller.gameObject.GetComponent<PlayerVariables>();
        currentPlayerVariables.TheDirectionalArrow.TurnOn();
        if (currentPlayerVariables.minimapIconMediator != null)
        {
            currentPlayerVariables.minimapIconMediator.gameObject.SetActive(true);
        }

        // The minimap, the physics state, the camera view and the camera's rigidbody all follow
        // the new vehicle. The view is reset to index 0.
        miniMapCam.SetTarget(controller.transform);
        DisableRigidBody(controller, false);
        setCameraPosition(0);
        theCamera.playerRigid = controller.playerRigid;
    }

    /// <summary>
    /// When value is true, the vehicle and its trailer (if any) are made kinematic. When value is
    /// false, they are made dynamic again.
    /// </summary>
    public void DisableRigidBody(RCCCarControllerV2 controller, bool value)
    {
        Rigidbody rg = controller.GetComponent<Rigidbody>();
        rg.isKinematic = value;
        PlayerVariables pv = controller.GetComponent<PlayerVariables>();
        if (pv.Trailer != null)
        {
            // Before physics is re-enabled on a vehicle with a trailer, it is lifted by one unit.
            // This lets it settle onto the ground instead of starting inside it.
            if (!value)
            {
                Vector3 pos = controller.transform.position;
                pos.y += 1;
                controller.transform.position = pos;
            }
            Rigidbody rg2 = pv.Trailer.GetComponent<Rigidbody>();
            rg2.isKinematic = value;
        }
    }

    /// <summary>
    /// The view distance depends on the quality setting: 500 units on high quality, 125 otherwise.
    /// </summary>
    private void InitializingCameras()
    {
        miniMapCam = FindObjectOfType<MiniMapCamera>();
        theCamera = GameObject.Find("Camera").GetComponent<PlayerCamera>();
        Camera camera = theCamera.GetComponent<Camera>();
        if (Singleton<SaveScore>.Instance.QualityHigh)
        {
            camera.farClipPlane = 500f;
        }
        else
        {
            camera.farClipPlane = 125f;
        }
    }

    /// <summary>
    /// This is also run on restart, after DestroyCurrentLevel has reset all state.
    /// </summary>
    private void Start()
    {
        InitializingCameras();
        // Without a selected car, the level is not built at all and the method returns early.
        if (Singleton<CustomizationManager>.Instance.CurrentCar != null)
        {
            GameObject truck = Singleton<CustomizationManager>.Instance.CurrentCar.QuickInstantiateCar();
            truckCarController = truck.GetComponent<RCCCarControllerV2>();
            truckPlayerVariables = truck.GetComponent<PlayerVariables>();
            SetNewController(truckCarController);
            if (theTrafficManager != null)
            {
                theTrafficManager.PlayerCar = truck.transform;
            }
            theControllsHandler.SwitchEnabledStateButton(false);
            theDriver = Singleton<CustomizationManager>.Instance.CurrentDriver.InstantiateDriverClass();
            theDriver.MySeat = truckPlayerVariables.PlaceForDriverToSit;
            theDriver.SitDown(false);
        }
        else
        {
            Debug.LogError("No Car Controller is selected");
            return;
        }


        // The level prefab is instantiated and the copy is used from here on. Part timers are
        // decremented during play, so the prefab's own values stay untouched for the next run.
        currentLevel = Singleton<GameManager>.Instance.CurrentLevel;
        if (currentLevel != null)
        {
            totalTimeForLevel = 0;
            currentLevelIsLastLevel = Singleton<GameManager>.Instance.LevelIsLastLevel(currentLevel);
            GameObject instantiatedLevel = (GameObject)Instantiate(currentLevel.gameObject);
            currentLevel = instantiatedLevel.GetComponent<Level>();

            currentDifficulty = currentLevel.MyDifficulty;
            currentHappiness = currentLevel.MyDifficulty.StartingHappiness;

            // All parking triggers start hidden and report to this handler. SetNextParkingSpot
            // turns on only the spot that is currently needed. Null car spots are skipped.
            for (int i = 0; i < currentLevel.TheLevelParts.Count; i++)
            {
                LevelPart levelPart = currentLevel.TheLevelParts[i];
                for (int q = 0; q < levelPart.carParkingSpot.Length; q++)
                {
                    ParkingSpotTrigger trigger = levelPart.carParkingSpot[q];
                    if (trigger == null) continue;
                    trigger.theLevelManager = this;
                    trigger.gameObject.SetActive(false);
                }
                if (levelPart.truckParkingSpot != null)
                {
                    levelPart.truckParkingSpot.theLevelManager = this;
                    levelPart.truckParkingSpot.gameObject.SetActive(false);

                }
                // The total time is the sum of every part's time. For example, three parts of 60,
                // 45 and 30 seconds give 135.
                totalTimeForLevel += levelPart.TimeForThisLevelPart;
            }

            // This starts the first level part, since currentLevelPartIndex is 0 here.
            SetNextParkingSpot();
            CheckMissions(Mission.CheckTime.CheckAtStartOfGame);
        }
        else
        {
            UpdateLevelTimeText(0);
            UpdateStopText(0);
        }

        SetCarStartPosition();
        currentLevelState = LevelState.InGame;
    }

    private void HandleSelectCameraEvent(Bus_UI.SelectCameraEvent e)
    {
        // The new index is applied only if it falls inside the current vehicle's list of view
        // points. An index past either end is ignored.
        int lowerIndex = 0;
        int upperIndex = currentPlayerVariables.TheCameraViewPoints.Length;
        int selectedIndex = UtilityFunctions.CalculateSelectedId(e.index, e.stopAtEnd, lowerIndex, upperIndex, e.addToCurrentSelectedId, cameraPosition);
        if (selectedIndex >= lowerIndex && selectedIndex < upperIndex)
        {
            setCameraPosition(selectedIndex);
        }
    }

    /// <summary>
    /// The directional arrow is re-parented to the view's look-at point. Its offset is applied
    /// locally, so it moves with that point.
    /// </summary>
    private void setCameraPosition(int _cameraPosition)
    {
        PlayerVariables.CameraViewPoint _view = currentPlayerVariables.TheCameraViewPoints[_cameraPosition];
        theCamera.ChangeCameraViewPoint(_view);
        if (_view.ShowArrow)
        {
            currentPlayerVariables.TheDirectionalArrow.TurnOn();
        }
        else
        {
            currentPlayerVariables.TheDirectionalArrow.TurnOff();
        }
        currentPlayerVariables.TheDirectionalArrow.transform.parent = _view.ToLookAtPoint;
        currentPlayerVariables.TheDirectionalArrow.transform.localPosition = _view.ArrowOffset;
        cameraPosition = _cameraPosition;
    }

    private void Update()
    {
        // While the level is paused, the timer, the brake meter and the speedometer are all
        // frozen.
        if (pause) return;

        if (theDriver != null)
            theDriver.AnimatedPersonUpdate();

        if (currentLevel != null)
        {
            switch (currentLevelState)
            {
                case LevelState.InGame:
                    // The part timer stops while waiting for the ramp to be switched after all
                    // cars are handled. Brake tracking keeps running.
                    if (!pauzeTimer)
                    {
                        UpdateLevelTime();
                    }
                    UpdateBrake();
                    CheckMissions(Mission.CheckTime.CheckDuringGameUpdate);
                    break;
            }
        }
        UpdateKM();
    }

    private void HandleThroughGreenLight(ThroughGreenLightEvent e)
    {
        if (currentLevelPart != null)
        {
            RewardPlayer(currentLevel.MyDifficulty.HappinessRewardForRidingThroughGreenLight, currentLevel.MyDifficulty.GoldRewardForRidingThroughGreenLight, "Through a green light!");
        }
    }

    private void HandleThroughRedLight(ThroughRedLightEvent e)
    {
        if (currentLevelPart != null)
        {
            RewardPlayer(-currentLevel.MyDifficulty.HappinessPenaltyForRidingThroughRedLight, -currentLevel.MyDifficulty.GoldPenaltyForRidingThroughRedLight, "Through a red light!");
        }
    }

    /// <summary>
    /// An accident is penalised only while a level part is active.
    /// </summary>
    private void HandleTrafficAccident(CausedTrafficAccident e)
    {
        if (currentLevelPart != null)
        {
            RewardPlayer(-currentLevel.MyDifficulty.HappinessPenalyForCausingAccident, -currentLevel.MyDifficulty.GoldPenaltyForCausingAccident, "Caused a Traffic Accident!");
        }
    }

    //Brake calculation
    private float maxBrakeLevel = 0.7f;

    /// <summary>
    /// The brake meter fills only while the brake input is strictly between 0.3 and 2. Otherwise it
    /// drains at one unit per second.
    /// </summary>
    private void UpdateBrake()
    {
        float controllerBrakeLevel = currentController.brakeLevel();
        if (controllerBrakeLevel > 0.3f && controllerBrakeLevel < 2f)
        {
            brakeLevel += currentController.brakeLevel() * Time.deltaTime;
        }
        else
        {
            brakeLevel -= Time.deltaTime;
            // The meter is clamped at zero, and only there is a new hard-brake penalty allowed
            // again.
            if (brakeLevel <= 0)
            {
                brakeLevel = 0;
                brakePenaltyReceived = false;
            }
        }

        // At most one penalty is given per hard-brake episode. For example, a brake input of 1.0
        // reaches the 0.7 threshold after about 0.7 seconds. No further penalty follows until the
        // meter has drained back to 0.
        if (brakeLevel >= maxBrakeLevel && !brakePenaltyReceived)
        {
            brakePenaltyReceived = true;
            RewardPlayer(-currentLevel.MyDifficulty.HappinessPenaltyForHardBreak, -currentLevel.MyDifficulty.GoldPenaltyForHardBreak, "Hard Brake!");
        }

        if (theDashboardHandler != null)
        {
            theDashboardHandler.UpdateBrakePointer(0, maxBrakeLevel, brakeLevel);
        }
    }

    private void UpdateKM()
    {
        if (theDashboardHandler != null && currentController != null)
        {
            theDashboardHandler.UpdateDashBoardKMPerHour(currentController.speed);
        }
    }
    private void UpdateGoldEarned()
    {
        if (theDashboardHandler != null)
        {
            // Penalties are stored as negative values, so this sum is the net gold. For example, a
            // penalty of -50 and a bonus of 120 display 70.
            theDashboardHandler.UpdateGold((int)(totalPenaltyAmount + totalGoldBonusAmount));
        }
    }

    /// <summary>
    /// Update the time of the level. Also used for timers.
    /// </summary>
    private void UpdateLevelTime()
    {
        if (currentLevelPart == null) return;
        // The timer does not run while a score pop-up is showing.
        if (Singleton<SaveScore>.Instance.ThePopUpState == SaveScore.PopUpState.NoPopUp)
        {
            float oldTime = currentLevelPart.TimeForThisLevelPart;
            // Both the part timer and the level total keep counting below zero once the time is
            // up.
            currentLevelPart.TimeForThisLevelPart -= Time.deltaTime;
            totalTimeForLevel -= Time.deltaTime;
            UpdateLevelTimeText(currentLevelPart.TimeForThisLevelPart);
            // The late penalty fires only on the frame the timer crosses from zero or above to
            // below zero. It therefore fires once per part.
            if (oldTime >= 0 && currentLevelPart.TimeForThisLevelPart < 0)
            {
                RewardPlayer(-currentLevel.MyDifficulty.HappinessPenaltyForArrivingTooLate, -currentLevel.MyDifficulty.GoldPenaltyForArrivingTooLate, "You're late !");
                // The on-time counter may go negative, but the time bonus in EndLevel clamps it at
                // zero.
                onTime--;
                theDashboardHandler.UpdatePassengerCounter(onTime);
            }
        }
    }
    /// <summary>
    /// Updates the text of the timer in the UI.
    /// </summary>
    private void UpdateLevelTimeText(float time)
    {
        if (theDashboardHandler != null)
        {
            theDashboardHandler.UpdateTimeRemainingCounter(time);
        }
    }

    /// <summary>
    /// Called when the player entered a parking spot and is ready to go to the next level part.
    /// </summary>
    /// <param name="e"></param>
    public void EnteredParkingSpot(EnteredParkingSpotEvent e)
    {
        // Only loading parts react to this event. The money for the part is paid for each car, the
        // next car index is taken, and the next spot is set after a 1.5 second delay.
        if (currentLevelPart.parkingType == Level.ParkingType.TruckLoadCars)
        {
            if (currentLevelPart.money > 0)
            {
                RewardPlayer(0, currentLevelPart.money, "");
            }
            currentCar++;
            Singleton<AudioManager>.Instance.PlayCheckPoint();
            Invoke("SetNextParkingSpot", 1.5f);
        }
    }

    /// <summary>
    /// The reaction depends on the part type. In loading and unloading parts, reaching the truck
    /// spot enables the ramp button. A park-spot part completes immediately and advances to the
    /// next part.
    /// </summary>
    public void EnteredBothHitSpots(ParkingSpotTrigger sender, bool rightDirection)
    {
        switch (currentLevelPart.parkingType)
        {
            case Level.ParkingType.TruckLoadCars:
                {
                    if (sender.parkingType == ParkingSpotTrigger.ParkingType.Truck)
                    {
                        theControllsHandler.SwitchEnabledStateButton(true);
                    }
                }
                break;
            case Level.ParkingType.ParkSpot:
                {
                    UtilityFunctions.ChangeActiveState(currentLevelPart.carParkingSpot[0].gameObject, false);
                    theControllsHandler.SwitchEnabledStateButton(false);
                    currentLevelPartIndex++;
                    RewardPlayerIsOnTime();
                    SetNextParkingSpot();
                }
                break;
            case Level.ParkingType.UnLoadcars:
                {
                    if (sender.parkingType == ParkingSpotTrigger.ParkingType.Truck)
                    {
                        theControllsHandler.SwitchEnabledStateButton(true);
                    }
                    // Each unloaded car pays the part's money. It hides its spot, freezes the car
                    // and clears carFromTruck, so the next call to GetCarFromTruck fetches the
                    // next car.
                    if (sender.parkingType == ParkingSpotTrigger.ParkingType.Car)
                    {
                        if (currentLevelPart.money > 0)
                        {
                            RewardPlayer(0, currentLevelPart.money, "");
                        }
                        // This index must be taken before currentCar is incremented, because it
                        // refers to the car just parked.
                        UtilityFunctions.ChangeActiveState(currentLevelPart.carParkingSpot[currentCar].gameObject, false);
                        currentCar++;
                        DisableRigidBody(carFromTruck.Controller, true);
                        carFromTruck = null;
                        Singleton<AudioManager>.Instance.PlayCheckPoint();
                        Invoke("SetNextParkingSpot", 1.5f);
                    }
                }
                break;
            default:
                SetNextParkingSpot();
                break;
        }
    }
    private void SetCurrentLevel(int index)
    {
        if (index > currentLevel.TheLevelParts.Count)
        {
            currentLevelPart = currentLevel.TheLevelParts[currentLevelPartIndex];
            currentLevelPartIndex = index;
        }
    }

    /// <summary>
    /// Sets the parking spot for the given level part.
    /// </summary>
    public void SetNextParkingSpot()
    {
        // When the parts are exhausted, this path ends the level instead of indexing past the
        // list.
        if (currentLevelPartIndex >= currentLevel.TheLevelParts.Count)
        {
            DisableRigidBody(currentController, true);
            EndLevel(true);
            return;
        }

        pauzeTimer = false;
        currentLevelPart = currentLevel.TheLevelParts[currentLevelPartIndex];
        // This is the number of stops still to visit. For example, with 4 parts and
        // currentLevelPartIndex at 1, it shows 3.
        int amountOfLevelsToGo = currentLevel.TheLevelParts.Count - currentLevelPartIndex;
        UpdateStopText(amountOfLevelsToGo);

        switch (currentLevelPart.parkingType)
        {
            case Level.ParkingType.TruckLoadCars:
                // With the ramp closed, the player is guided to the truck spot. With the ramp
                // open, the player takes control of the next car to be loaded.
                if (truckPlayerVariables.rampState == PlayerVariables.RampType.Close)
                {
                    UtilityFunctions.ChangeActiveState(currentLevelPart.truckParkingSpot.gameObject, true);
                    currentPlayerVariables.TheDirectionalArrow.Target = currentLevelPart.truckParkingSpot.transform;
                }
                else if (currentCar < currentLevelPart.cars.Length && currentLevelPart.cars[currentCar] != null)
                {
                    UtilityFunctions.ChangeActiveState(currentLevelPart.truckParkingSpot.gameObject, false);
                    SetNewController(currentLevelPart.cars[currentCar]);
                    truckPlayerVariables.setParkingSpotActive(currentCar);
                    currentPlayerVariables.TheDirectionalArrow.Target = truckPlayerVariables.loadCarTrigger[currentCar].transform;
                }
                else
                {
                    // All cars are loaded. The car index is reset for the next part, the ramp
                    // button blinks and the timer stops until the ramp is closed.
                    currentCar = 0;
                    theControllsHandler.SwitchBlinkingButton(true);
                    pauzeTimer = true;
                    RewardPlayerIsOnTime();
                    // The post-increment is what advances currentLevelPartIndex to the next part here.
                    SetCurrentLevel(currentLevelPartIndex++);
                }
                break;
            case Level.ParkingType.ParkSpot:
                UtilityFunctions.ChangeActiveState(currentLevelPart.carParkingSpot[0].gameObject, true);
                currentPlayerVariables.TheDirectionalArrow.Target = currentLevelPart.carParkingSpot[0].transform;
                break;
            case Level.ParkingType.UnLoadcars:
                // With the ramp open, cars are taken from the truck one by one. When the truck has
                // no car left, or the part has no spot for the current index, this part is
                // finished.
                if (truckPlayerVariables.rampState == PlayerVariables.RampType.Close)
                {
                    UtilityFunctions.ChangeActiveState(currentLevelPart.truckParkingSpot.gameObject, true);
                    UtilityFunctions.ChangeActiveState(currentLevelPart.carParkingSpot[currentCar].gameObject, false);
                    currentPlayerVariables.TheDirectionalArrow.Target = currentLevelPart.truckParkingSpot.transform;
                }
                else
                {
                    if (carFromTruck == null)
                    {
                        carFromTruck = truckPlayerVariables.GetCarFromTruck();
                    }
                    if (carFromTruck != null && currentCar < currentLevelPart.carParkingSpot.Length && currentLevelPart.carParkingSpot[currentCar] != null)
                    {
                        SetNewController(carFromTruck.Controller);
                        UtilityFunctions.ChangeActiveState(currentLevelPart.truckParkingSpot.gameObject, false);
                        UtilityFunctions.ChangeActiveState(currentLevelPart.carParkingSpot[currentCar].gameObject, true);
                        currentPlayerVariables.TheDirectionalArrow.Target = currentLevelPart.carParkingSpot[currentCar].transform;

                    }
                    else
                    {
                        currentCar = 0;
                        pauzeTimer = true;
                        theControllsHandler.SwitchBlinkingButton(true);
                        RewardPlayerIsOnTime();
                        // The post-increment moves currentLevelPartIndex to the next part, as in the
                        // loading case.
                        SetCurrentLevel(currentLevelPartIndex++);
                    }
                }
                break;
        }

        // This check is repeated because the branches above may have advanced past the last part.
        if (currentLevelPartIndex >= currentLevel.TheLevelParts.Count)
        {
            DisableRigidBody(currentController, true);
            EndLevel(true);
        }
    }

    private void OnOpenCloseRampSwitch(Bus_UI.SucceededSwitchPanelEvent e)
    {
        // The ramp is toggled only when the passengers panel was opened. The toggle is ignored
        // during the two-second cinematic, so repeated presses cannot interrupt it.
        if (truckPlayerVariables == null ||
            e.theTypeOfPanelItWasChangedTo != Bus_UI.TypeOfPanel.GAME_SCREEN_PASSENGERS ||
            currentLevelState == LevelState.Cinematic)
        {
            return;
        }

        switch (truckPlayerVariables.rampState)
        {
            case PlayerVariables.RampType.Close:
                // The truck is frozen while the ramp opens, and the camera is pointed at the door.
                DisableRigidBody(truckCarController, true);
                theCamera.ChangeCameraViewPoint(truckPlayerVariables.LookAtDoorViewPoint);
                truckPlayerVariables.OpenRamp();
                UtilityFunctions.ChangeActiveState(truckPlayerVariables.RemoveTrafficTrigger, true);
                currentLevelState = LevelState.Cinematic;
                Invoke("EndCinematicMode", 2f);
                break;
            case PlayerVariables.RampType.Open:
                // When the ramp closes, control returns to the truck, whichever car was being
                // driven.
                SetNewController(truckCarController);
                truckPlayerVariables.CloseRamp();
                theCamera.ChangeCameraViewPoint(truckPlayerVariables.LookAtDoorViewPoint);
                if (truckPlayerVariables.RemoveTrafficTrigger != null)
                {
                    UtilityFunctions.ChangeActiveState(truckPlayerVariables.RemoveTrafficTrigger, false);
                }
                theControllsHandler.SwitchEnabledStateButton(false);
                currentLevelState = LevelState.Cinematic;
                Invoke("EndCinematicMode", 2f);
                break;
        }
    }

    /// <summary>
    /// This is invoked two seconds after a ramp change. It restores the default camera and
    /// controls, then routes to the next spot for the new ramp state.
    /// </summary>
    public void EndCinematicMode()
    {
        currentLevelState = LevelState.InGame;
        setCameraPosition(0);
        EventSystem.Instance.Raise(new Bus_UI.RequestSwitchPanelEvent(Bus_UI.TypeOfPanel.GAME_SCREEN_CONTROLS, false));
        SetNextParkingSpot();
    }

    /// <summary>
    /// Called when the car has left the parking spots. Returns the level to the in-game state and disables the ramp button.
    /// </summary>
    /// <param name="sender"></param>
    public void LeftParkingSpots(ParkingSpotTrigger sender)
    {
        currentLevelState = LevelState.InGame;
        theControllsHandler.SwitchEnabledStateButton(false);
    }

    /// <summary>
    /// Sets the start position of the car controllers.
    /// </summary>
    public void SetCarStartPosition()
    {
        Transform spawnPoint = currentLevel != null ? currentLevel.spawnPoint : null;

        if (spawnPoint != null)
        {
            currentController.transform.position = spawnPoint.position;
            currentController.transform.rotation = spawnPoint.rotation;
        }
        else
        {
            Debug.LogWarning("No Spawn point found");
        }
    }

    /// <summary>
    /// Checks if the player has to end the level (he's reached the last parking spot to visit).
    /// </summary>
    /// <returns></returns>
    public bool CheckIfEndLevelPhase()
    {
        // timesParked is only reset, never incremented.
        if (timesParked >= currentLevel.TheLevelParts.Count)
        {
            EndLevel(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calculates the amount of damage the car has received and is throwing an end event if his health meter is 0.
    /// </summary>
    /// <param name="remainingLife"></param>
    /// <param name="maxLife"></param>
    public void CarIsDamaged(float remainingLife, float maxLife)
    {
        // A level ends only when the remaining life is strictly below zero. Zero does not end it.
        if (remainingLife < 0)
        {
            EndLevel(true);
        }
    }

    protected virtual void RewardPlayerIsOnTime()
    {
        // A part finished with exactly zero seconds left still counts as on time. Arriving late
        // costs one on-time point but no extra gold here.
        if (currentLevelPart.TimeForThisLevelPart >= 0)
        {
            RewardPlayer(currentLevel.MyDifficulty.HappinessRewardForArrivingInTime, currentLevel.MyDifficulty.GoldRewardForArrivingInTime, "Right on time!");
            onTime++;
            theDashboardHandler.UpdatePassengerCounter(onTime);
        }
        else
        {
            onTime--;
            theDashboardHandler.UpdatePassengerCounter(onTime);
        }
        // This is called exactly when a level part ends.
        CheckMissions(Mission.CheckTime.CheckAtEndOfLevelPart);
    }

    /// <summary>
    /// Hands the level's figures to the missions that are checked at this time.
    /// </summary>
    private void CheckMissions(Mission.CheckTime checkTime, bool finishedLevel = false, bool finishedLevelPack = false)
    {
        Singleton<MissionManager>.Instance.CheckMissionsDuringGameTime(finishedLevel, finishedLevelPack, totalAmountOfMistakes, totalAmountOfPassengersTransported, (int)currentController.speed, (int)totalTimeForLevel, (int)currentLevelPart.TimeForThisLevelPart, (int)currentHappiness, checkTime);
    }

    private void EndLevel(bool lost)
    {
        Debug.Log(totalPenaltyAmount);
        // The vehicle is frozen so that it cannot move behind the win panel.
        DisableRigidBody(currentController, true);
        Singleton<AudioManager>.Instance.PlayLevelCompleteSound();


        Rigidbody rg = currentController.GetComponent<Rigidbody>();
        rg.isKinematic = true;

        // Each on-time point is worth 25 gold. For example, 3 points give 75, and a negative count
        // gives 0.
        int timeBonus = Mathf.Max((onTime * 25), 0);
        // The net gold plus the time bonus, floored at 0. For example, -80 + 40 + 50 gives 10, and
        // a result below zero gives 0.
        int totalScore = (int)(totalPenaltyAmount + totalGoldBonusAmount + timeBonus);


        if (totalScore < 0)
        {
            totalScore = 0;
        }


        bool saveData = false;

        // The stored score is replaced only if it is beaten. The money below is added on every
        // finish, whether or not the score was beaten.
        if (totalScore > Singleton<GameManager>.Instance.CurrentLevel.Score)
        {
            Singleton<GameManager>.Instance.CurrentLevel.Score = totalScore;
            saveData = true;
        }
        // The next level in the pack is unlocked only if this is not the pack's last level. The
        // pack-finished event is sent only the first time the last level is completed.
        if (!currentLevelIsLastLevel)
        {
            Level nextLevel = Singleton<GameManager>.Instance.GetNextLevel(1);
            if (nextLevel != null && !nextLevel.Unlocked)
            {
                nextLevel.Unlocked = true;
                saveData = true;
            }
        }
        else if (!currentLevel.Completed)
        {
            Analytics.gua.sendEventHit
            (
                "Level Pack",
                "Level Pack " + Singleton<GameManager>.Instance.CurrentLevelPackIndex,
                "Finished Level Pack " + Singleton<GameManager>.Instance.CurrentLevelPackIndex,
                0
            );
            Debug.Log("Finished Level Pack " + Singleton<GameManager>.Instance.CurrentLevelPackIndex);
        }
        if (!Singleton<GameManager>.Instance.CurrentLevel.Completed)
        {
            Singleton<GameManager>.Instance.CurrentLevel.Completed = true;
            Analytics.gua.sendEventHit
                (
                    "Level Pack",
                    "Level Pack " + Singleton<GameManager>.Instance.CurrentLevelPackIndex,
                    "Finished Level " + Singleton<GameManager>.Instance.CurrentLevelIndex,
                    0
                );
            saveData = true;
        }

        // Level data is written once, and only if the score, an unlock or the completion flag
        // changed.
        if (saveData)
        {
            Singleton<SaveScore>.Instance.SaveLevelData();
        }


        Singleton<SaveScore>.Instance.Money += totalScore;

        EventSystem.Instance.Raise(new Bus_UI.RequestSwitchPanelEvent(Bus_UI.TypeOfPanel.GAME_SCREEN_WIN, false));

        if (theLevelCompletePanel != null)
        {
            theLevelCompletePanel.SetLevelCompleteScreen(0, timeBonus, 0, (int)(totalPenaltyAmount + totalGoldBonusAmount), totalScore);
        }

        // The level no longer runs in game; the missions get their last check, then are reset.
        currentLevelState = LevelState.FinishedLevel;
        CheckMissions(Mission.CheckTime.CheckAtEndOfLevel, true, currentLevelIsLastLevel);
        if (currentLevelIsLastLevel)
            CheckMissions(Mission.CheckTime.CheckAtEndOfLevelPack, true, true);
        Singleton<MissionManager>.Instance.CompleteMissions();
    }

    public void GoToNextLevel()
    {
        if (currentLevelIsLastLevel)
        {
            // return to mainmenu/level selecter with different windows
            EventSystem.Instance.Raise(new SelectLevelPackEvent(false, 0, true, true));
            Singleton<GameManager>.Instance.ForcedStartingPanel = Bus_UI.TypeOfPanel.LEVEL_SELECT;
            EventSystem.Instance.Raise(new Bus_UI.RequestSwitchSceneEvent(Bus_UI.TypeOfScene.MAIN_MENU));
        }
        else
        {
            EventSystem.Instance.Raise(new SelectLevelEvent(1, true, true, Bus_UI.TypeOfScene.GAME,  Bus_UI.TypeOfPanel.NONE));
        }
    }
    private void DestroyCurrentLevel()
    {
        // The handler stays paused during teardown so that Update does not touch destroyed
        // objects. Afterwards it keeps the game's pause, so a level restarted behind the loading
        // screen starts on the tap.
        pause = true;

        if (currentLevel != null)
            DestroyImmediate(currentLevel.gameObject);
        if (currentController != null)
            DestroyImmediate(currentController.gameObject);

        // The list is walked backwards and null entries are skipped.
        for (int i = passengersInWorld.Count - 1; i >= 0; i--)
        {
            Traffic.Passenger passenger = passengersInWorld[i];
            if (passenger != null)
                DestroyImmediate(passenger.gameObject);
        }

        if (truckCarController != null)
            DestroyImmediate(truckCarController.gameObject);

        if (theDriver != null)
            DestroyImmediate(theDriver.gameObject);
        ResetVariables();
        pause = Singleton<GameManager>.Instance.Pause;
    }

    private void ResetVariables()
    {
        // New lists are created rather than cleared, so any other holder of the old lists keeps
        // its contents.
        passengersInWorld = new List<Traffic.Passenger>();
        passengersOfThisLevelPart = new List<Traffic.Passenger>();

        currentLevel = null;
        currentLevelPart = null;
        currentDifficulty = null;
        currentHappiness = 0;
        currentHappinessLevel = null;
        currentAmountOfPassengers = 0;
        totalAmountOfPassengersTransported = 0;
        totalPenaltyAmount = 0;
        totalAmountOfMistakes = 0;
        totalGoldBonusAmount = 0;
        timesParked = 0;
        currentPlayerVariables = null;
        currentController = null;
        thePenaltyRewardHandler.Reset();
        theDriver = null;
        brakeLevel = 0;
        brakePenaltyReceived = false;
        currentCar = 0;
        onTime = 0;
        currentLevelPartIndex = 0;
    }

    private enum LevelState
    {
        None,
        InGame,
        LoadPassengers,
        FinishedLevelPhase,
        Cinematic,
        FinishedLevel
    }

    private void LoadNextLevelPhase()
    {
        int amountOfLevelsToGo = currentLevel.TheLevelParts.Count - timesParked;
        UpdateStopText(amountOfLevelsToGo);
    }

    private void UpdateStopText(int amountOfLevelsToGo)
    {
        if (theDashboardHandler != null)
        {
            theDashboardHandler.UpdateBusStops(amountOfLevelsToGo);
        }
    }

    /// <summary>
    /// A negative gold amount counts as a mistake and adds to the penalties. Zero or positive gold
    /// adds to the bonus. The pop-up shows the gold amount truncated to an integer.
    /// </summary>
    private void RewardPlayer(float happinessReward, float goldReward, string popUpText)
    {
        if (goldReward < 0)
        {
            totalAmountOfMistakes++;
            totalPenaltyAmount += goldReward;
            Debug.Log(totalPenaltyAmount + " " + goldReward);
        }
        else
        {
            totalGoldBonusAmount += goldReward;
        }
        // Any loss of happiness plays the audience scream, whatever the gold amount.
        if (happinessReward < 0)
        {
            Singleton<AudioManager>.Instance.PlayAudienceScreamSound();
        }
        currentHappiness += happinessReward;
        if (thePenaltyRewardHandler != null)
        {
            thePenaltyRewardHandler.ShowPopUpText(popUpText, (int)goldReward);
        }

        UpdateGoldEarned();
    }
}
