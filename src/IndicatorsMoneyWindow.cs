/// <summary>
/// Shows the coin and crystal counts from Settings and opens the bank. Each frame Update disables
/// the bank button and sets forceHideMoneyWindow when there is no top window or the top window is
/// the bank, and ShowBank then does nothing. Otherwise ShowBank sends a shop or scene-change window
/// on top back to its menu, hides the 3D lobby and shows BankWindow.
/// </summary>
public class IndicatorsMoneyWindow : BaseWindow
{

    public static IndicatorsMoneyWindow instance;

    public UIButton btnShowBank;
    public UILabel coinValueLabel, crystalValueLabel;
    bool forceHideMoneyWindow;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UpdateLabelCoinsAndCrystal();
    }

    void Update()
    {
        // These early returns leave forceHideMoneyWindow at its last value.
        if (btnShowBank == null)
        {
            return;
        }

        if (WindowManager.instance == null)
        {
            return;
        }

        BaseWindow wnd = WindowManager.instance.GetTopWindow();

        if (wnd != null && !(wnd is BankWindow))
        {
            btnShowBank.state = UIButtonColor.State.Normal;
            forceHideMoneyWindow = false;
        }
        else
        {
            forceHideMoneyWindow = true;
            btnShowBank.state = UIButtonColor.State.Disabled;
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    public override void OnInit()
    {

    }

    public override void OnPreShow(object parametr = null)
    {
        // The labels refresh only on Start, on each pre-show and on direct calls to
        // UpdateLabelCoinsAndCrystal.
        UpdateLabelCoinsAndCrystal();
    }

    public override void OnShow(object parametr = null)
    {

    }

    public override void OnHide()
    {

    }

    public void UpdateLabelCoinsAndCrystal()
    {
        coinValueLabel.text = Settings.CoinsCount.ToString();
        crystalValueLabel.text = Settings.CrystalCount.ToString();
    }

    public void ShowBank()
    {
        if (forceHideMoneyWindow)
        {
            return;
        }

        BaseWindow wnd = WindowManager.instance.GetTopWindow();

        if (wnd != null)
        {
            if (wnd is WindowShopCategory)
            {
                WindowShopCategory.Instance.BackToMenu();
            }
            else if (wnd is WindowShopGun)
            {
                WindowShopGun.instance.BackToMenu();
            }
            else if (wnd is ChangeSceneWindow)
            {
                ChangeSceneWindow.Instance.OnBtnBackClick();
            }
        }

        MainMenuController.instance.HideLobby3D();
        WindowManager.instance.ShowWindow(typeof(BankWindow), new WindowShowParams(true));
    }
}
