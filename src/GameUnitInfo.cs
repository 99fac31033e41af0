/*
 * Holds a unit's networked stats: hit points, armor, level, kill count and visibility. Points
 * setters clamp and then route through Update*Points. On the online owner, that method sends an
 * RPC to all clients; otherwise the handler runs locally. The handlers store the value, show
 * losses as floating text, refresh a pet's HP indicator and trigger death handling. OnDead credits
 * the killing side through UpKillCount on that unit's owner, whose KillCount setter sends a
 * buffered RPC to the others. Experience lives in Settings.PlayerExp; AddExp recomputes the level
 * and grants level-up rewards.
 */
using UnityEngine;

public class GameUnitInfo : Photon.MonoBehaviour
{
    public CharacterAnimation characterAnimation;
    public BaseMOBAnimation mobAnimation;
    public PetInfo petInfo;
    public Transform visualRoot;
    public GameUnit gameUnit;
    public int maxHitPoints;
    public int maxArmorPoints = 100;
    public bool isVisible = true;
    public int lastAttackerViewId;
    public string displayName;
    public Transform topTransform;
    public bool isPokemon;
    public bool isAttackable = true;
    public int PlayerId;
    private int killCount;
    private int armorPoints;
    private int hitPoints = 1;
    private int lastMobCount;
    public ExpTableType expTableType;
    private int previousLevel = -1;
    private int level;

    /// <summary>
    /// Scales a base stat by 1.1 per level above 1: base 100 at level 3 gives round(100 × 1.21) =
    /// 121, and level 1 returns the base.
    /// </summary>
    public static int CalcLevelParams(int baseValue, int unitLevel)
    {
        return Mathf.RoundToInt(baseValue * Mathf.Pow(1.1f, unitLevel - 1));
    }

    private void Start()
    {
        // A unit with a mob animation that still uses the Player table is switched to the Pet
        // table. On its owner, or offline, it is linked to PetInfo by its GameObject name, which
        // turns the HP indicator on.
        if (mobAnimation && expTableType == ExpTableType.Player)
        {
            expTableType = ExpTableType.Pet;
            if (PhotonNetwork.offlineMode || photonView.isMine)
            {
                petInfo = PetManager.instance.GetPetInfoByName(base.gameObject.name);
                if (petInfo.indicatorHP)
                {
                    petInfo.indicatorHP.gameObject.SetActive(true);
                    petInfo.petActiveSprite.spriteName = "pet_CallSelector";
                }
            }
        }
        if (photonView.isMine && characterAnimation)
        {
            LoadPlayerExp();
        }
    }

    public void LoadPlayerExp()
    {
        // Both start at the loaded level, so the first AddExp reports only levels gained after
        // loading.
        previousLevel = GameUnitExp.GetLevelByExp(Settings.PlayerExp, expTableType);
        level = GameUnitExp.GetLevelByExp(Settings.PlayerExp, expTableType);
    }

    private void OnDestroy()
    {
        // Repeats the owner/offline test from Start, since petInfo is only assigned under it.
        if (expTableType == ExpTableType.Pet && (PhotonNetwork.offlineMode || photonView.isMine) && petInfo.indicatorHP)
        {
            petInfo.indicatorHP.gameObject.SetActive(false);
            petInfo.petActiveSprite.spriteName = "healthShield";
        }
    }

    private void Update()
    {
        int enemyCount = 0;
        if (GameController.enemyGameUnits != null)
        {
            enemyCount = GameController.enemyGameUnits.Count;
        }
        // Whenever the enemy list changes size, the local player re-sends its unchanged hit points
        // with no HUD popup. The handler still applies the max HP it carries.
        if (lastMobCount != enemyCount)
        {
            lastMobCount = enemyCount;
            if (photonView.isMine && GameController.player.gameUnitInfo == this)
            {
                UpdateHitPoints(hitPoints, mustBeShown: false);
            }
        }
    }

    public int ArmorPoints
    {
        get
        {
            return armorPoints;
        }
        set
        {
            // Clamps to 0..maxArmorPoints (130 becomes 100 when the max is 100) and skips sending
            // when nothing changes.
            int clamped = Mathf.Clamp(value, 0, maxArmorPoints);
            if (clamped != armorPoints)
            {
                UpdateArmorPoints(clamped, mustBeShown: true);
            }
        }
    }

    /// <summary>
    /// Sends the value unclamped and with the HUD popup suppressed.
    /// </summary>
    public void SetArmorPoints(int points)
    {
        UpdateArmorPoints(points, mustBeShown: false);
    }

    public int HitPoints
    {
        get
        {
            return hitPoints;
        }
        set
        {
            int clamped = Mathf.Clamp(value, 0, maxHitPoints);
            if (clamped != hitPoints)
            {
                UpdateHitPoints(clamped, mustBeShown: true);
            }
        }
    }

    public void SetHitPoints(int points)
    {
        UpdateHitPoints(points, mustBeShown: false);
    }

    public float ArmorFraction
    {
        get
        {
            if (maxArmorPoints <= 0)
            {
                return 0f;
            }
            return (float)armorPoints / (float)maxArmorPoints;
        }
    }

    public float HitPointsFraction => (float)hitPoints / (float)maxHitPoints;

    public int Level => level;

    // portrait sprite, named as the pet buttons name theirs
    public string iconName => "Icon_" + displayName;

    // only the local player's experience is known here
    public float levelProgress => gameUnit != null && gameUnit == GameController.player ? GameUnitExp.GetProgressToNextLevel(Settings.PlayerExp, expTableType) : 0f;

    /// <summary>
    /// Only losses are shown, as red floating text, and not while the main menu exists.
    /// </summary>
    private void ShowHealthChangeHUD(int change)
    {
        if (WorldHUD.instance != null && change < 0)
        {
            string color = ((change < 0) ? "[FF0000]" : "[00FF00]");
            if (MainMenuController.instance == null)
            {
                WorldHUD.instance.AddPlayerFlyHUD(gameUnit, color + change, 0.5f);
            }
        }
    }

    public void AddExp(int exp)
    {
        // Starts from the stored value read through ProtectedPrefs and caps it at the table's
        // maximum experience.
        Settings.PlayerExp = Mathf.Clamp(ProtectedPrefs.LoadInt("PlayerExp") + exp, 0, GameUnitExp.MaxExp[(int)expTableType]);
        level = GameUnitExp.GetLevelByExp(Settings.PlayerExp, expTableType);
        // Crossing several levels in one call still opens a single window, rewarded for the final
        // level. Going from level 2 to 4 grants CoinRewardByLevel[4], which is 150 coins.
        if (previousLevel < level)
        {
            GetNewLevel(level);
        }
        previousLevel = level;
        if (!PhotonNetwork.offlineMode)
        {
            // The exp argument is sent but the handler keeps only the level.
            photonView.RPC("UpdateLevelRPC", PhotonTargets.Others, Settings.PlayerExp, level);
        }
    }

    private void GetNewLevel(int newLevel)
    {
        // The level field already equals newLevel here, since AddExp passes it.
        LevelUpWindow.coinsReward = GameUnitExp.CoinRewardByLevel[level];
        LevelUpWindow.crystalsReward = GameUnitExp.DefaultCrystalReward;
        LevelUpWindow.level = newLevel;
        Settings.CoinsCount = ProtectedPrefs.LoadInt("CoinsCount_") + GameUnitExp.CoinRewardByLevel[level];
        Settings.CrystalCount = ProtectedPrefs.LoadInt("CrystalCount_") + GameUnitExp.DefaultCrystalReward;
        WindowManager.instance.ShowWindow(typeof(LevelUpWindow), false);
    }

    [RPC]
    private void UpdateLevelRPC(int exp, int newLevel)
    {
        level = newLevel;
    }

    public void SetVisible(bool visible)
    {
        if (isVisible != visible)
        {
            isVisible = visible;
            if (visualRoot != null)
            {
                visualRoot.gameObject.SetActive(isVisible);
            }
            // Others apply the change through SetVisibleRPC, so the local object is not toggled
            // twice.
            photonView.RPC("SetVisibleRPC", PhotonTargets.Others, visible);
        }
    }

    [RPC]
    public void SetVisibleRPC(bool visible)
    {
        isVisible = visible;
        if (visualRoot != null)
        {
            visualRoot.gameObject.SetActive(isVisible);
        }
    }

    public void ResetHitPoints()
    {
        // Goes through the clamping setters, so the values are sent only if they differ from the
        // current ones.
        HitPoints = maxHitPoints;
        ArmorPoints = maxArmorPoints;
    }

    private void UpdateArmorPoints(int points, bool mustBeShown)
    {
        // The online owner broadcasts to all clients, itself included. A non-owner or an offline
        // game changes only its own copy.
        if (photonView.isMine && !PhotonNetwork.offlineMode)
        {
            photonView.RPC("UpdateArmorPointsRPC", PhotonTargets.All, points, mustBeShown);
        }
        else
        {
            UpdateArmorPointsRPC(points, mustBeShown);
        }
    }

    [RPC]
    public void UpdateArmorPointsRPC(int points, bool showChange)
    {
        if (armorPoints == points)
        {
            return;
        }
        int change = points - armorPoints;
        if (showChange && change != 0)
        {
            ShowHealthChangeHUD(change);
        }
        armorPoints = points;
    }

    private void UpdateHitPoints(int points, bool mustBeShown)
    {
        if (photonView.isMine && !PhotonNetwork.offlineMode)
        {
            photonView.RPC("UpdateHitPointsRPC", PhotonTargets.All, points, maxHitPoints, mustBeShown);
        }
        else
        {
            UpdateHitPointsRPC(points, maxHitPoints, mustBeShown);
        }
    }

    [RPC]
    public void UpdateHitPointsRPC(int points, int maxPoints, bool showChange)
    {
        // Max HP is applied before the equality check, so a re-send with unchanged points still
        // updates the max.
        maxHitPoints = maxPoints;
        if (hitPoints == points)
        {
            return;
        }
        int change = points - hitPoints;
        if (showChange && change != 0)
        {
            ShowHealthChangeHUD(change);
        }
        hitPoints = points;
        // The HP indicator tracks only the owner's pet whose parent is not a bot; the test reads
        // the pet's parent unit.
        if (expTableType == ExpTableType.Pet && photonView.isMine && petInfo.indicatorHP && !gameUnit.parentGameUnit.characterMotor.isBot)
        {
            petInfo.indicatorHP.value = HitPointsFraction;
        }
        // Every client that receives a lethal value calls OnDead, but only the owner acts on it.
        // Afterwards, if the parent unit's last attacker is this unit, that record is reset to 0.
        if (hitPoints <= 0)
        {
            OnDead();
            if (gameUnit.parentGameUnit != null && gameUnit.parentGameUnit.gameUnitInfo != null && gameUnit.parentGameUnit.gameUnitInfo.lastAttackerViewId == photonView.viewID)
            {
                gameUnit.parentGameUnit.gameUnitInfo.lastAttackerViewId = 0;
            }
        }
    }

    public void OnDead()
    {
        // Kill credit is handled only by the owner of a unit with a character motor. A non-bot
        // owner also clears the selected pet index.
        if (photonView.isMine && gameUnit.characterMotor != null)
        {
            PhotonView attackerView = PhotonView.Find(lastAttackerViewId);
            if (!gameUnit.characterMotor.isBot)
            {
                GameWindow.instance.lastPetIdx = -1;
            }
            if (attackerView != null)
            {
                GameUnit gu = FindParentByPhotonView(attackerView);
                if (gu != null)
                {
                    if (!PhotonNetwork.offlineMode)
                    {
                        // The increment runs on the killer's owner, whose KillCount setter then
                        // shares the new count.
                        gu.photonView.RPC("UpKillCount", gu.photonView.owner);
                    }
                    else
                    {
                        gu.gameUnitInfo.UpKillCount();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps an attacker's view to the unit that gets credit. The local pet maps to the local
    /// player, and an enemy or enemy pet maps to its parent when it has one. Returns null if no
    /// match is found, and then no kill is credited.
    /// </summary>
    private GameUnit FindParentByPhotonView(PhotonView view)
    {
        if (GameController.player != null && GameController.player.photonView == view)
        {
            return GameController.player;
        }
        if (GameController.playerPet != null && GameController.playerPet.photonView == view)
        {
            return GameController.player;
        }
        if (GameController.enemyGameUnits != null)
        {
            foreach (GameUnit enemy in GameController.enemyGameUnits)
            {
                if (enemy.photonView == view)
                {
                    return (enemy.parentGameUnit != null) ? enemy.parentGameUnit : enemy;
                }
            }
        }
        if (GameController.enemyPokemonGameUnits != null)
        {
            foreach (GameUnit pet in GameController.enemyPokemonGameUnits)
            {
                if (pet.photonView == view)
                {
                    return (pet.parentGameUnit != null) ? pet.parentGameUnit : pet;
                }
            }
        }
        return null;
    }

    public int KillCount
    {
        get
        {
            return killCount;
        }
        set
        {
            killCount = value;
            // OthersBuffered lets clients that join later also receive the latest count. On those
            // clients isMine is false, so they do not resend it.
            if (photonView.isMine)
            {
                gameUnit.photonView.RPC("UpKillCountOtherPlayer", PhotonTargets.OthersBuffered, killCount);
            }
            if (expTableType == ExpTableType.Player && photonView.isMine && !gameUnit.characterMotor.isBot && GameWindow.instance != null)
            {
                GameWindow.instance.lbCountOurKill.text = killCount.ToString();
            }
        }
    }

    [RPC]
    private void UpKillCountOtherPlayer(int count)
    {
        KillCount = count;
    }

    [RPC]
    private void UpKillCount()
    {
        KillCount++;
    }
}
