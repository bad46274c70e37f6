/*
 * Holds the in-game menu's widget references, assigned in the inspector. It exposes the most
 * recently awakened instance through a static accessor so other code can reach those widgets.
 */
using UnityEngine;

public class GameMenuHelper : MonoBehaviour
{
    public UIWidget UIBase;

    public UIButton ExitButton;
    public UIButton QuitYes;
    public UIButton QuitNo;
    public UIButton HelpButton;
    public UIButton DriverCamera;
    public UIButton DevCompleteMission;
    public GameObject QuitConfirm;
    public UILabel CameraName;
    public UIButton Headlights;
    public UIButton GPS;
    public UIButton MinimapBtn;

    public UILabel Debug;
    public UILabel RouteDistance;

    public UILabel Funds;
    public UISprite Fuel;
    public UIButton FuelBtn;
    public BuyFuelUI BuyFuel;
    public HelpUI Help;
    public RewardUI Reward;
    public GameObject Network;
    public UIButton CruiseControl;
    public UIButton Wipers;
    public UIButton HeadlightBeam;
    public UIButton TollBtn;
    public TollUI Toll;
    public UILabel Speed;
    public UIButton CarwashBtn;
    public CarwashUI Carwash;
    public UILabel LifeSupportAmount;
    public UISlider LifeSupport;
    public SimpleGPSUI SimpleGPS;

    public UIButton BeaconsBtn;
    public UIButton DepotBtn;
    public UIButton PatientBtn;
    public PatientUI PatientUI;
    public UIButton HospitalBtn;

    public TweenScale TWFunds;
    public TweenScale TWPatient;

    /// <summary>
    /// Set only in Awake. It stays null until a GameMenuHelper has awakened, and a later instance's
    /// Awake overwrites it.
    /// </summary>
    static GameMenuHelper _instance;

    public static GameMenuHelper Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        // Empties the click handler lists of the exit, quit-yes, quit-no, driver camera and
        // mission-complete buttons, so only handlers added after this point remain on them.
        ExitButton.onClick.Clear();
        QuitNo.onClick.Clear();
        QuitYes.onClick.Clear();
        DriverCamera.onClick.Clear();
        DevCompleteMission.onClick.Clear();

        _instance = this;
    }
}
