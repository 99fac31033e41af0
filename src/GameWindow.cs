/*
 * Drives the in-battle HUD. Each frame Update shows or hides the health and chat widgets from
 * Settings, refills the player, pet and enemy state bars from GameController, shows the pet attack
 * button, runs the match countdown and keeps the pet summon buttons in step with PetManager. A
 * summon goes through SummonPet, which starts a coroutine that refills that button over 30 seconds
 * and blocks it until the fill is full. When the countdown ends it marks the game over, opens
 * StatisticsWindow and deactivates this window; OnEnable then resets the per-match state. A static
 * list of finger ids, shared by all instances, records touches the HUD has claimed.
 */
using UnityEngine;

public class GameWindow : BaseWindow
{

    /// <summary>
    /// Creates the shared list on first use and skips ids already present, so each id is stored at
    /// most once; IsFingerBusy and RemoveFinger read the same static list.
    /// </summary>
    public static void AddFinger(int fingerId)
    {
        if(fingers == null)
        {
            fingers = new System.Collections.Generic.List<int>();
        }

        if(!fingers.Contains(fingerId)) fingers.Add(fingerId);
    }

    /// <summary>
    /// One ready flag per pet slot, indexed like PetButtons and PetButtonFill; false while that
    /// slot's refill coroutine runs. Slots 0 to 4 come from the OnBtnSummonPet handlers.
    /// </summary>
    private bool[] petButtonsIsReady = new bool[] { true,true,true,true,true};
    
    /// <summary>
    /// Seconds a summon button takes to refill, passed to UpdatePetChangeButtons as maxDeltaTime.
    /// </summary>
    private const float petReloadTimePerButton = 30.0f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static GameWindow instance;

    public UIButton btnMenu;

    public UIButton btnPetDefenseMode;
    public UIButton btnPetAttackMode;

    public StateBar ourPlayerStateBar;
    public StateBar ourPetStateBar;
    public StateBar[] enemyStateBars;

    public Animator animatorAim;

    public UIButton[] PetButtons;
    public UISprite[] PetButtonFill, PetButtonIconBg, PetButtonBg;
    public UISlider[] PetHPBacks;
    public UIWidget HealthWidget, EnemyHealthWidget, ChatWidget;
    public UILabel timerLabel, lbCountOurKill;
    public UISprite aimSprite, aimGalo1, aimGalo2, aimLeftDown, aimLeftUp, aimRightDown, aimRightUp;
    public static bool isAttackMode;

    /// <summary>
    /// Static, so every GameWindow shares it; null until the first AddFinger.
    /// </summary>
    private static System.Collections.Generic.List<int> fingers;

    /// <summary>
    /// -1 until the first summon; SummonPet rejects a slot equal to this, so the same slot is never
    /// summoned twice in a row.
    /// </summary>
    public int lastPetIdx = -1;

    private int petIdxToSummon;

    /// <summary>
    /// Start point of the countdown, compared with PhotonNetwork.time online or Time.time offline;
    /// a value of 0 or less hides the timer label, and Hide resets it to 0.
    /// </summary>
    public double timerEndTime;

    private float timerAnimFromRed;

    /// <summary>
    /// Read and then cleared by SetAimState, so it affects at most one call.
    /// </summary>
    public static bool isRedFromTimer;

    /// <summary>
    /// Counts 5 down to 1 through the final-statistics steps in UpdateLevelTimer.
    /// </summary>
    int finalStatisticsStepsLeft;
    bool isGameTutorialDone;

    /// <summary>
    /// While true, OnBtnPetRespawnClick ignores clicks; Update clears it one second after the click
    /// that set it.
    /// </summary>
    private bool isProgressAnimated;
    private float progressAnimTimer;

    public void sadfasf() 
    {
        WindowManager.instance.ShowWindow(typeof(RewardWindow), false);
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void OnEnable()
    {
        // Runs on every activation, including after UpdateLevelTimer deactivated the window, so
        // each match starts its statistics steps again at 5.
        finalStatisticsStepsLeft = 5;
        isGameTutorialDone = Settings.isGameTutorialDone();
    }

    void Update()
    {
        if (isProgressAnimated)
        {
            // Counts frame time since the last accepted respawn click; at 1 second the button
            // takes clicks again.
            progressAnimTimer += Time.deltaTime;
            if (progressAnimTimer >= 1.0f)
            {
                isProgressAnimated = false;
            }
        }

        if (Settings.isUIHPBarEnabled)
        {
            // Alpha 1 shows both health widgets and 0 hides them, rechecked every frame so a
            // settings change shows at once.
            int alpha = 1;
            HealthWidget.alpha = alpha;
            EnemyHealthWidget.alpha = alpha;
        }
        else
        {
            int alpha = 0;
            HealthWidget.alpha = alpha;
            EnemyHealthWidget.alpha = alpha;
        }

        if (Settings.isUIChatEnabled)
        {
            // Chat alpha snaps fully on or off; the thresholds skip the assignment when it is
            // already near the target.
            if (ChatWidget.alpha < 0.95f)
                ChatWidget.alpha = 1.0f;
        }
        else
        {
            if (ChatWidget.alpha > 0.05f)
                ChatWidget.alpha = 0.0f;
        }

        UpdateHelthBars();
        UpdatePetModButtons();
        UpdatePetAttackButtons();

        // Match length is 180 seconds, shown as 03:00 at the start.
        UpdateLevelTimer(180.0f);

        UpdateSummonButtonsState();
    }

    /// <summary>
    /// Disables a slot's button once its pet has neither hit points nor lives left, and sets a
    /// disabled button back to Normal once it regains either. The loop runs to
    /// PetManager.LengthPetInfo, so PetButtons needs at least that many entries.
    /// </summary>
    void UpdateSummonButtonsState()
    {
        for (int i = 0; i < PetManager.LengthPetInfo; i++)
        {
            if (PetButtons[i].state != UIButtonColor.State.Disabled &&
                PetManager.instance.petInfos[i].hitPoints == 0 &&
                PetManager.instance.petInfos[i].lifeCount == 0)
            {
                PetButtons[i].state = UIButtonColor.State.Disabled;
            }
            else
            {
                if (PetButtons[i].state == UIButtonColor.State.Disabled)
                {
                    if (PetManager.instance.petInfos[i].hitPoints > 0 ||
                        PetManager.instance.petInfos[i].lifeCount > 0)
                    {
                        PetButtons[i].state = UIButtonColor.State.Normal;
                    }
                }
            }
        }
    }

    public override void Hide()
    {
        // Zeroing the end time stops the countdown until a new end time is set.
        timerEndTime = 0.0d;
        timerLabel.alpha = 0.0f;
        base.Hide();
    }

    /// <summary>
    /// Marks the slot not ready and fills its button from 0 to 1 over maxDeltaTime seconds; with 30
    /// s, after 15 s the fill is (30 - 15) / 30 = 0.5. SummonPet needs both the ready flag and a
    /// full fill.
    /// </summary>
    System.Collections.IEnumerator UpdatePetChangeButtons(int petIdx, float maxDeltaTime)
    {
        petButtonsIsReady[petIdx] = false;
        float deltaTime = maxDeltaTime;

        while (deltaTime > 0.0f)
        {
            if (GameController.playerPet != null &&
                GameController.playerPet.gameUnitInfo.HitPointsFraction > 0.0f)
            {
                deltaTime -= Time.deltaTime;
            }
            else
            {
                // pet is dead. update time regular.
                deltaTime -= Time.deltaTime;
            }
            if (deltaTime <= 0.0f)
            {
                // Clamping keeps the last frame's fill at exactly 1 rather than above it.
                deltaTime = 0.0f;
            }

            PetButtonFill[petIdx].fillAmount = (maxDeltaTime - deltaTime) / maxDeltaTime;
            yield return null;
        }

        petButtonsIsReady[petIdx] = true;
    }

    public void SetAimState(bool isRed)
    {
        // In both branches the animator's IsAim follows isRedFromTimer as it was before this call,
        // and the flag is then cleared; the branch only picks the normal or red sprite set, and
        // each sprite name is set only when it differs.
        if (isRed == false)
        {
            if (isRedFromTimer == false)
                animatorAim.SetBool("IsAim", false);
            else
                animatorAim.SetBool("IsAim", true);

            isRedFromTimer = false;

            if (aimSprite.spriteName != "aimcenter")
                aimSprite.spriteName = "aimcenter";
            if (aimGalo1.spriteName != "galo")
                aimGalo1.spriteName = "galo";
            if (aimGalo2.spriteName != "galo")
                aimGalo2.spriteName = "galo";

            if (aimLeftDown.spriteName != "aim")
                aimLeftDown.spriteName = "aim";
            if (aimLeftUp.spriteName != "aim")
                aimLeftUp.spriteName = "aim";
            if (aimRightDown.spriteName != "aim")
                aimRightDown.spriteName = "aim";
            if (aimRightUp.spriteName != "aim")
                aimRightUp.spriteName = "aim";
        }
        else
        {
            if (isRedFromTimer == false)
            {
                animatorAim.SetBool("IsAim", false);
                isRedFromTimer = false;
            }
            else
            {
                animatorAim.SetBool("IsAim", true);
                isRedFromTimer = false;
            }
            if (aimSprite.spriteName != "aimcenterRed")
                aimSprite.spriteName = "aimcenterRed";
            if (aimGalo1.spriteName != "galoRed")
                aimGalo1.spriteName = "galoRed";
            if (aimGalo2.spriteName != "galoRed")
                aimGalo2.spriteName = "galoRed";

            if (aimLeftDown.spriteName != "aimred")
                aimLeftDown.spriteName = "aimred";
            if (aimLeftUp.spriteName != "aimred")
                aimLeftUp.spriteName = "aimred";
            if (aimRightDown.spriteName != "aimred")
                aimRightDown.spriteName = "aimred";
            if (aimRightUp.spriteName != "aimred")
                aimRightUp.spriteName = "aimred";
        }
    }

    void UpdateLevelTimer(float limitTime)
    {
        // Runs only when hosting locally or once the game tutorial is done. actualTime is the time
        // elapsed since timerEndTime minus one second, so the clock shows the full limit during
        // the first second.
        if (Settings.isRunningWithIntegratedLocalHost || isGameTutorialDone)
        {
            if (timerEndTime > 0.0d)
            {
                double actualTime;
                if (!PhotonNetwork.offlineMode)
                    actualTime = PhotonNetwork.time - timerEndTime - 1.0;
                else
                    actualTime = Time.time - timerEndTime - 1.0;
                
                // At the limit the label is not updated: the method returns after the statistics
                // window opens and this window is deactivated.
                if (actualTime >= limitTime)
                {
                    actualTime = limitTime;

                    if(GameController.instance != null ) GameController.instance.isGameOver = true;

                    WindowManager.instance.ShowWindow(typeof(StatisticsWindow));
                    this.gameObject.SetActive(false);
                    
                    return;
                }
                else if (actualTime >= limitTime - 5)
                {
                    // Online, the last five seconds step through the statistics once per second:
                    // StatisticsUpdate at 5 seconds left, then FinalStatistics at 4, 3, 2 and 1. A
                    // step runs only when StatisticsPlayers.instance exists and waits otherwise.
                    // The checks run in sequence, so after a slow frame several steps can run in
                    // the same frame.
                    if (!PhotonNetwork.offlineMode)
                    {
                        if (finalStatisticsStepsLeft == 5)
                        {
                            if (StatisticsPlayers.instance != null)
                            {
                                StatisticsPlayers.instance.StatisticsUpdate();
                                finalStatisticsStepsLeft--;
                            }
                        }
                        if (finalStatisticsStepsLeft == 4 && actualTime >= limitTime - 4)
                        {
                            if (StatisticsPlayers.instance != null)
                            {
                                StatisticsPlayers.instance.FinalStatistics();
                                finalStatisticsStepsLeft--;
                            }
                        }
                        if (finalStatisticsStepsLeft == 3 && actualTime >= limitTime - 3)
                        {
                            if (StatisticsPlayers.instance != null)
                            {
                                StatisticsPlayers.instance.FinalStatistics();
                                finalStatisticsStepsLeft--;
                            }
                        }
                        if (finalStatisticsStepsLeft == 2 && actualTime >= limitTime - 2)
                        {
                            if (StatisticsPlayers.instance != null)
                            {
                                StatisticsPlayers.instance.FinalStatistics();
                                finalStatisticsStepsLeft--;
                            }
                        }
                        if (finalStatisticsStepsLeft == 1 && actualTime >= limitTime - 1)
                        {
                            if (StatisticsPlayers.instance != null)
                            {
                                StatisticsPlayers.instance.FinalStatistics();
                                finalStatisticsStepsLeft--;
                            }
                        }
                    }
                    else
                    {
                        // Offline, StatisticsUpdate runs on every frame of the last five seconds.
                        StatisticsPlayers.instance.StatisticsUpdate();
                    }
                }
                
                // Remaining time is truncated to whole seconds and then split; with 65.4 s
                // elapsed, 180 - 65.4 gives 114, so mins is 1 and secs is 54.
                int mins = ((int)(limitTime - actualTime)) / 60;
                int secs = ((int)(limitTime - actualTime)) - mins * 60;

                timerLabel.alpha = 1.0f;
                // Padding keeps two digits, giving "01:54" for the example above.
                timerLabel.text = mins.ToString().PadLeft(2, '0') + ":" + secs.ToString().PadLeft(2, '0');
            }
            else
            {
                timerLabel.alpha = 0.0f;
            }
        }
    }

    void UpdateHelthBars()
    {
        // player state bar
        if (GameController.player == null || GameController.instance.isBattleStarted == false)
        {
            // With no player or before the battle starts, only the health bar is zeroed; armor,
            // level, icon and name keep their last values.
            ourPlayerStateBar.SetHealthProgress(0.0f);
        }
        else
        {
            ourPlayerStateBar.SetHealthProgress(GameController.player.gameUnitInfo.HitPointsFraction);
            ourPlayerStateBar.SetArmorProgress(GameController.player.gameUnitInfo.ArmorFraction);
            ourPlayerStateBar.SetLevelProgress(GameController.player.gameUnitInfo.levelProgress);
            ourPlayerStateBar.SetIcon(GameController.player.gameUnitInfo.iconName);
            if (ourPlayerStateBar != null && GameController.player.gameUnitInfo.photonView.owner != null)
            {
                ourPlayerStateBar.SetName(GameController.player.gameUnitInfo.photonView.owner.name);
            }
        }

        // player pet state bar
        if (GameController.playerPet == null ||
        GameController.playerPet.gameObject == null ||
        GameController.instance.isBattleStarted == false)
        {
            ourPetStateBar.SetHealthProgress(0.0f);
        }
        else
        {
            ourPetStateBar.SetHealthProgress(GameController.playerPet.gameUnitInfo.HitPointsFraction);
            ourPetStateBar.SetArmorProgress(GameController.playerPet.gameUnitInfo.ArmorFraction);
            ourPetStateBar.SetLevelProgress(GameController.playerPet.gameUnitInfo.levelProgress);
            ourPetStateBar.SetIcon(GameController.playerPet.gameUnitInfo.iconName);
            // The pet's display name comes from its GameObject name, looked up in the
            // prefab-to-item-name dictionary.
            string petName = ShopPreloader.dictionaryPrefabNameItemName[GameController.playerPet.gameObject.name];
            ourPetStateBar.SetName(petName);
        }

        // find current enemies
        GameUnitInfo enemyInfo = null;
        if (GameController.player != null &&
            GameController.player.characterMotor != null &&
            GameController.player.characterMotor.lastTargetProp != null)
        {
            enemyInfo = GameController.player.characterMotor.lastTargetProp.gameUnitInfo;
        }

        // The second enemy bar shows the unit the player's own pet is attacking, not the player's
        // target.
        GameUnitInfo enemyPet = GameController.playerPet != null ? GameController.playerPet.baseMOBAI.attackedGameUnitInfo : null;

        if (enemyInfo == null || GameController.instance.isBattleStarted == false)
        {
            enemyStateBars[0].SetHealthProgress(0.0f);
        }
        else
        {
            enemyStateBars[0].SetHealthProgress(enemyInfo.HitPointsFraction);
            enemyStateBars[0].SetArmorProgress(enemyInfo.ArmorFraction);
            enemyStateBars[0].SetIcon(enemyInfo.iconName);
            enemyStateBars[0].SetLevelProgress(enemyInfo.levelProgress);
            string enemyName;
            // Units with a baseMOBMotor are named through the prefab dictionary; other units use
            // offlineName offline or the Photon owner's name online.
            if (enemyInfo.gameUnit.baseMOBMotor != null)
            {
                enemyName = ShopPreloader.dictionaryPrefabNameItemName[enemyInfo.gameObject.name];
            }
            else if (PhotonNetwork.offlineMode)
            {
                enemyName = enemyInfo.gameUnit.offlineName;
            }
            else
            {
                enemyName = enemyInfo.photonView.owner.name;
            }
            enemyStateBars[0].SetName(enemyName);
        }

        if (enemyPet == null || GameController.instance.isBattleStarted == false)
        {
            enemyStateBars[1].SetHealthProgress(0.0f);
        }
        else
        {
            enemyStateBars[1].SetHealthProgress(enemyPet.HitPointsFraction);
            enemyStateBars[1].SetArmorProgress(enemyPet.ArmorFraction);
            enemyStateBars[1].SetIcon(enemyPet.iconName);
            enemyStateBars[1].SetLevelProgress(enemyPet.levelProgress);
            string enemyName;
            if (enemyPet.gameUnit.baseMOBMotor != null)
            {
                enemyName = ShopPreloader.dictionaryPrefabNameItemName[enemyPet.gameObject.name];
            }
            else if (PhotonNetwork.offlineMode)
            {
                enemyName = enemyPet.gameUnit.offlineName;
            }
            else
            {
                enemyName = enemyPet.photonView.owner.name;
            }
            enemyStateBars[1].SetName(enemyName);
        }
    }

    public void OpenChat()
    {
        if (ChatController.instance == null)
        {
            return;
        }
        ChatController.instance.OpenKeyboard();
    }

    public static bool IsFingerBusy(int fingerId)
    {
        if (fingers == null)
        {
            return false;
        }
        // Lets input code skip touches the HUD has claimed; false when no finger was ever added.
        return fingers.Contains(fingerId);
    }

    public static void RemoveFinger(int fingerId)
    {
        if (fingers == null)
        {
            return;
        }
        fingers.Remove(fingerId);
    }

    public void SetAimEnabled(bool enable)
    {
        this.aimSprite.enabled = enable;
    }

    public override void OnShow(object parametr)
    {
        // Re-enables the menu button that OnBtnMenuClick disabled.
        this.btnMenu.enabled = true;
        this.gameObject.SetActive(true);
    }

    public void OnBtnMenuClick()
    {
        // Stays disabled until the next OnShow, so further taps do nothing while the pause window
        // is up.
        this.btnMenu.enabled = false;
        WindowManager.instance.ShowWindow(typeof(PauseWindow));
    }

    public void OnBtnPetDefenseModeClick()
    {
        Debug.Log("Pet Defense Mode");
        PetsWindow.instance.camera1.SetActive(false);
        PetsWindow.instance.camera2.SetActive(true);

        if (GameController.player != null)
            GameController.player.characterMotor.SetMONDefensiveMode();
    }

    public void OnBtnPetAttackModeClick()
    {

    }

    public void OnBtnPetRespawnClick()
    {
        // Allows at most one respawn request per second, through the isProgressAnimated timer in
        // Update.
        if (isProgressAnimated)
            return;

        isProgressAnimated = true;

        progressAnimTimer = 0.0f;

        GameController.player.characterMotor.CreateMON(-1);
    }

    System.Collections.IEnumerator DeactivateDamageAbility()
    {
        // wait!
        yield return new WaitForSeconds(0.3f);
    }

    void SummonPet(int petIdx)
    {
        // Rejects the request if the slot was the last one summoned, is still refilling, has a pet
        // with no hit points and no lives, or its fill is not yet full. Otherwise it records the
        // slot, starts the summon and starts the 30 second refill.
        if (lastPetIdx == petIdx || 
            petButtonsIsReady[petIdx] == false ||
            (PetManager.instance.petInfos[petIdx].hitPoints == 0 && PetManager.instance.petInfos[petIdx].lifeCount == 0) ||
            PetButtonFill[petIdx].fillAmount < 1.0f) return;
        
        lastPetIdx = petIdx;
        PetManager.instance.StartSummon(petIdx, GameController.player.characterMotor);
        StartCoroutine(UpdatePetChangeButtons(petIdx, petReloadTimePerButton));
    }

    public static float Berp(float start, float end, float t)
    {
        // The damped sine makes the result overshoot end and then settle: t = 0.5 gives about
        // 1.05, and t = 1 gives exactly 1 because the Pow term becomes 0, so the result is end.
        t = Mathf.Clamp01(t);
        t = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1 - t, 2.2f) + t) * (1 + (1.2f * (1 - t)));
        return start + (end - start) * t;
    }

    public static float Hermite(float start, float end, float value)
    {
        // Smoothstep easing: a value of 0.25 becomes 0.0625 × 2.5 = 0.15625, and 0.5 stays 0.5;
        // Mathf.Lerp clamps the eased value to the 0 to 1 range.
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    void UpdatePetModButtons()
    {
    }

    void UpdatePetAttackButtons()
    {
        // The attack-mode button shows only while the player's pet exists and has at least one
        // weapon.
        if (GameController.playerPet != null && 
            GameController.playerPet.baseMOBMotor.weapons.Length > 0)
        {
            btnPetAttackMode.gameObject.SetActive(true);
        }
        else
        {
            btnPetAttackMode.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The five summon handlers map to pet slots 0 to 4.
    /// </summary>
    public void OnBtnSummonPet1()
    {
        SummonPet(0);
    }
    public void OnBtnSummonPet2()
    {
        SummonPet(1);
    }
    public void OnBtnSummonPet3()
    {
        SummonPet(2);
    }
    public void OnBtnSummonPet4()
    {
        SummonPet(3);
    }
    public void OnBtnSummonPet5()
    {
        SummonPet(4);
    }
    
    System.Collections.IEnumerator SetPositionForPetButton(int petID, float newVertical, float speed)
    {
        yield return null;
        yield return null;

        // The start height is read only after two frames have passed. The button then moves by
        // Berp until time reaches 1, about 0.5 s at speed 2, passing newVertical before settling
        // on it.
        float defaultVertical = PetButtons[petID].transform.localPosition.y;
        float time = 0.0f;
        while (time < 1.0f)
        {
            time += Time.deltaTime * speed;
            float y = Berp(defaultVertical, newVertical, time);
            PetButtons[petID].transform.localPosition = 
                new Vector3(PetButtons[petID].transform.localPosition.x, y, 
                    PetButtons[petID].transform.localPosition.z);

            yield return null;
        }
    }

    public void RotatePlayerToPet()
    {
        if( GameController.playerPet != null && GameController.player != null)
            GameController.player.characterMotor.LookAt(GameController.playerPet.gameObject.transform.position);
    }

    public void RotatePlayerToEnemy()
    {
        // Only enemy number 0 is considered; nothing happens when it is null.
        GameUnitInfo enemy = GameController.GetEnemyByNum(0);
        if (enemy != null)
        {
            GameController.player.characterMotor.LookAt(enemy.gameObject.transform.position);
        }
    }

    public void RotatePlayerToEnemyPet()
    {
        GameUnitInfo petInfo = GameController.GetEnemyPetByNum(0);
        if (petInfo != null)
        {
            GameController.player.characterMotor.LookAt(petInfo.gameObject.transform.position);
        }
    }
}
