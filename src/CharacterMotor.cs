/*
 * Controls one networked character: movement state, death and respawn, pet spawning, target
 * selection and shooting. Start splits the locally owned player from remote copies and bots; only
 * the local player sets a resurrect point, resets hit points, activates the TPS mode, syncs the
 * level start time and gets a pet. Each Update runs animation, invulnerability, death visuals and
 * death handling for every copy. Only the local non-bot player then goes on to room time, gravity,
 * the camera mode, targeting, highlight, pet radius and the fall reset. The chosen lastTarget is
 * then used by Fire, StrikeFX and ContinueFireAfterAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This class is controller for player character
/// Move/Rotate/Fire/MOB AI
/// </summary>
public class CharacterMotor : Photon.MonoBehaviour
{
    private const float BroadcastUpdateTime = 0.1f;
    /// <summary>
    /// Upper distance for narrowing the targeting cone in CheckGameUnit: the cone is 45 degrees at
    /// distance 0 and 15 degrees at this distance or farther.
    /// </summary>
    private const float AimRayDistance = 30f;

    public CharacterController CharacterController;
    public GameUnitInfo gameUnitInfo;
    public DamageReciver damageReciver;
    public CharacterAnimation CharacterAnimation;
    /// <summary>
    /// Стоит ли персонаж
    /// </summary>
    public bool isStand = true;
    public float factorMobility = 1.0f;

    /// <summary>
    /// Pivot for rotate camera by mouse
    /// </summary>
    public Transform TPSCameraPivot;


    // Move
    public Vector2 HorizontalMove;
    /// <summary>
    /// Rotating. Left-Right
    /// </summary>
    public Vector2 DeltaRotation;
    /// <summary>
    /// Current speed. Left-Right move speed
    /// </summary>
    public float Speed;
    /// <summary>
    /// Gravity
    /// </summary>
    public float Gravity;

    /// <summary>
    /// Vertical Force
    /// Jumping
    /// </summary>
    public float VerticalSpeed;

    /// <summary>
    /// Flag isDead
    /// </summary>
    private bool _isDead = false;
    /// <summary>
    /// Set when the local death sequence starts and cleared by Restart; while it is set,
    /// CheckHitPoints does not repeat death handling even though HitPoints stay at 0.
    /// </summary>
    private bool _isRestarting;
    /// <summary>
    /// Seconds left during which damage is ignored. UpdateDamageReciver holds it at 0.5 every frame
    /// while HitPoints are 0 or less, and UpdateInvulnerabilityRestartTime counts it down to 0, so
    /// about half a second of protection follows a revival.
    /// </summary>
    public float _invulnerabilityRestartTime = 0;
    /// <summary>
    /// Grows while dead and hides the full body after 4 seconds; after revival it is capped at 1
    /// and counted down to 0, which drives the resurrect animation and makes the body visible
    /// again.
    /// </summary>
    private float _invisiblePartBodyTimeout;

    /// <summary>
    /// Current fire delay
    /// </summary>
    public float CurrentFireDelay;

    /// <summary>
    /// Previous position for velocity
    /// </summary>
    private Vector3 tmpPositionForVelocity;
    /// <summary>
    /// Character mode
    ///      [тут можно выбрать мод игры. сейчас только TPS поддерживается]
    ///      [можно еще что нибудь долабатывать и круть верть]
    /// </summary>
    public CharacterModeBase currectCharacterMode;

    /// <summary>
    /// Character mode - TPS
    /// [тут можно выбрать мод игры. сейчас только TPS поддерживается]
    /// [можно еще что нибудь долабатывать и круть верть]
    /// </summary>
    private CharacterModeTPS _tpsCharacterMode;

    public float CurrentSpeed;

    /// <summary>
    /// MOB AI
    /// </summary>
    public BaseMOBAI baseMOBAI;
    /// <summary>
    /// lastTarget is the enemy picked by LookForTarget this frame; tmpLastTarget keeps the previous
    /// frame's pick so CheckHighlightForTarget can switch the highlight when it changes.
    /// </summary>
    private GameUnit lastTarget, tmpLastTarget;
    /// <summary>
    /// Index into _avaliableMONs used by CreateMON(int); cycling runs it through 0 to 14 and back
    /// to 0.
    /// </summary>
    private int _curMONId;
    /// <summary>
    /// Plain world-unit radii; UpdatePetMode squares one of them into the pet's modeRadius every
    /// frame, depending on the pet's mode.
    /// </summary>
    public float defensivePetRadius;
    public float offensivePetRadius;
    /// <summary>
    /// Target the player or pet last attacked. While isTargetWasAttacked is true it stays fixed
    /// even if the aim moves; otherwise Update copies it from lastTarget every frame.
    /// </summary>
    public GameUnitInfo lastAttackedTarget;
    public bool isTargetWasAttacked = false;
    public bool isShoot = false;

    /// <summary>
    /// Remembers which target the attack line points at, so DrawLineToPhotonViewId is set only when
    /// the target changes.
    /// </summary>
    private GameUnitInfo tmpLastAttackedTarget;
    private float tmpLastAttackedTargetTime;

    /// <summary>
    /// Visual utils
    /// </summary>
    public GameObject positionWeapon;
    /// <summary>
    /// Fire and the strike methods use this weapon without a null check, so it must be assigned
    /// before they run.
    /// </summary>
    public Weapon curWeaponPlayer = null;

    
    /// <summary>
    /// Rotate to
    /// </summary>
    private Vector3 _lookAtPoint;
    /// <summary>
    /// Keeps LookAt from starting a second RotateTo coroutine; while one runs, LookAt only moves
    /// the target point.
    /// </summary>
    private bool _isRotating;

    /// <summary>
    /// Absolute difference in yaw degrees between the current facing and the direction to
    /// _lookAtPoint, written by RotateTo each frame.
    /// </summary>
    public float horizontalDeltaAngle;

    /// <summary>
    /// A unit whose object equals this counts as aimed at in CheckGameUnit without the aim-ray
    /// distance test, and scores 0.
    /// </summary>
    public GameObject targetFromAim;

    /// <summary>
    /// Resurrect point and flag
    /// </summary>
    public Vector3 resurrectPoint;
    /// <summary>
    /// Set to true whenever UpdateResurrectPoint stores a point, whether it arrived by RPC or by a
    /// direct call.
    /// </summary>
    public bool updatedResurrectPoint = false;

    /// <summary>
    /// Tutorial bot flag
    /// </summary>
    public bool isTutorialBot;

    /// <summary>
    /// Bot flag
    /// </summary>
    public bool isBot;
    public WeaponPlayer weaponPlayer;

    /// <summary>
    /// Time.time of the last 30 second bump of the room property C1 in UpdateRoomTime.
    /// </summary>
    private float _tmpTime;
    /// <summary>
    /// Once true, UpdateRoomTime stops changing the timer and C1 for this object.
    /// </summary>
    private bool _setGameStartTime;

    /// <summary>
    /// Pet prefab resource paths indexed by _curMONId. There are 14 entries (indices 0 to 13), so
    /// index 14, which cycling reaches, falls through to the fallback prefab in CreateMON.
    /// </summary>
    private readonly List<string> _avaliableMONs = new List<string>()
    {
        "MOB/MON/Magmar/Magmar_1",
        "MOB/MON/Weezing/Weezing_1",
        "MOB/MON/Gorsu/Gorsu_1",
        "MOB/MON/Articuno/Articuno_1",
        "MOB/MON/Golem/Golem_1",
        "MOB/MON/Avalugg/Avalugg_1",
        "MOB/MON/Bulbasaur/Bulbasaur_1",
        "MOB/MON/Chikorita/Chikorita_1",
        "MOB/MON/Squirtle/Squirtle_1",
        "MOB/MON/Zubat/Zubat_1",
        "MOB/MON/Sandshrew/Sandshrew_1",
        "MOB/MON/Charmander/Charmander_1",
        "MOB/MON/Rapidash/Rapidash_1",
        "MOB/MON/Pikachu/Pikachu_1"
    };


    /// <summary>
    /// Gives access to lastTarget; on the local player a written value is replaced on the next
    /// Update, since LookForTarget or the non-TPS branch sets it every frame.
    /// </summary>
    public GameUnit lastTargetProp
    {
        get { return lastTarget; }
        set { lastTarget = value; }
    }

    /// <summary>
    /// Execute before all
    /// </summary>
    private void Start()
    {
        // Remote copies, tutorial bots and bots all take this branch, even when owned locally.
        // They are registered as other players and lose their AudioListener, so this object adds
        // no second listener.
        if (!photonView.isMine || isTutorialBot || isBot)
        {
            GameController.AddOtherPlayer(gameObject);
            if (GameController.instance != null)
            {
                // The suffix is the current bot count, e.g. with two bots already in botList the
                // name becomes "Bot 2". It applies to every object in this branch and is read back
                // by offline kill messages.
                gameUnitInfo.gameUnit.offlineName = "Bot " + GameController.instance.botList.Count;
            }

            AudioListener listener = GetComponent<AudioListener>();
            Destroy(listener);

            if (isBot)
            {
                // Only bots reset hit points here; the local player does it in the other branch.
                gameUnitInfo.ResetHitPoints();
            }
        }
        else
        {
            // Clears the old pet reference before PetManager.SetNewPet at the end of this branch.
            GameController.playerPet = null;
            
            resurrectPoint = transform.position;
            // Online, the RPC goes to all copies, including this one, so every client stores the
            // same resurrect point; offline, the method is called directly instead.
            if (!PhotonNetwork.offlineMode)
            {
                photonView.RPC("UpdateResurrectPoint", PhotonTargets.All, resurrectPoint);
            }
            else
            {
                UpdateResurrectPoint(resurrectPoint);
            }

            gameUnitInfo.ResetHitPoints();

            GameController.player = new GameUnit(gameObject, GameUnitType.Player, null);

            // Activate TPS camera
            _tpsCharacterMode = new CharacterModeTPS(this, CharacterAnimation);
            // _tpsCharacterMode is later compared with currectCharacterMode in Update to decide
            // whether target search runs.
            _tpsCharacterMode.Activate();

            // Start-time sync must wait until the Photon clock is available.
            StartCoroutine(WaitForPhotonTime());

            PetManager.instance.SetNewPet();
        }
    }

    /// <summary>
    /// Correcting time
    /// </summary>
    private IEnumerator WaitForPhotonTime()
    {
        // PhotonNetwork.time reads 0 until the clock is synced; the loop checks again once per
        // frame.
        while (PhotonNetwork.time <= 0)
        {
            yield return null;
        }

        if (!PhotonNetwork.offlineMode)
        {
            // Seeds the timer with network time online or Unity time offline, so a value exists
            // even before the master's time arrives.
            GameWindow.instance.timerEndTime = PhotonNetwork.time;
        }
        else
        {
            GameWindow.instance.timerEndTime = Time.time;
        }
        // The master or an offline game publishes its own time as the level start. Other clients
        // ask the master through GetLevelStartTime, whose reply overwrites their seeded time.
        if (PhotonNetwork.isMasterClient || PhotonNetwork.offlineMode)
        {
            if (!PhotonNetwork.offlineMode)
            {
                photonView.RPC("SetLevelStartTime", PhotonTargets.All, GameWindow.instance.timerEndTime);
            }
            else
            {
                SetLevelStartTime(GameWindow.instance.timerEndTime);
            }
        }
        else
        {
            photonView.RPC("GetLevelStartTime", PhotonTargets.MasterClient);
        }
    }

    /// <summary>
    /// RPC - Correcting time
    /// </summary>
    [RPC]
    private void GetLevelStartTime()
    {
        // Runs on the master client when another client asks for the level start time.
        if (GameWindow.instance == null)
        {
            return;
        }

        // If the master's timer is not yet set (0 or less), no reply is sent and the asker keeps
        // its own seeded time.
        if (GameWindow.instance.timerEndTime > 0)
        {
            // The request travels over the asking client's own character view, so its owner is the
            // client that asked and the reply goes only there.
            photonView.RPC("SetLevelStartTime", photonView.owner,
                GameWindow.instance.timerEndTime);
        }
    }

    /// <summary>
    /// RPC - Correcting time
    /// </summary>
    [RPC]
    private void SetLevelStartTime(double time)
    {
        // Overwrites the local timer and marks the battle started; GameWindow and GameController
        // instances must exist when this runs.
        GameWindow.instance.timerEndTime = time;
        GameController.instance.isBattleStarted = true;
    }

    private void OnDestroy()
    {
        // Mirrors the registration in Start. Bots also destroy their pet at once so it does not
        // outlive them.
        if (!photonView.isMine || isBot || isTutorialBot)
        {
            GameController.RemoveOtherPlayer(gameObject);

            if (isBot && baseMOBAI != null)
            {
                baseMOBAI.baseMOBMotor.InstantDestroyMOB();
            }
        }
    }

    private void LateUpdate()
    {
        // The camera mode's late update stops while the local owner is dead.
        if (currectCharacterMode != null && !_isDead)
        {
            currectCharacterMode.LateUpdate();
        }
    }

    /// <summary>
    /// Update room time for TDM Experience
    /// </summary>
    private void UpdateRoomTime()
    {
        // Offline, the timer is set to Time.time once, and room properties are never touched.
        if (PhotonNetwork.offlineMode)
        {
            if (!_setGameStartTime)
            {
                GameWindow.instance.timerEndTime = Time.time;
                _setGameStartTime = true;
            }

            return;
        }

        if (PhotonNetwork.room == null)
        {
            return;
        }

        // Only the master adjusts the start time, only after the clock has synced, and only until
        // the start is fixed.
        if (PhotonNetwork.isMasterClient &&
            PhotonNetwork.time > 0 &&
            !_setGameStartTime)
        {
            // With no enemies yet, the timer keeps following the current time so waiting does not
            // count, and C1 is raised by 30 each 30 seconds. E.g. waiting 65 seconds alone gives
            // bumps just after 30 and 60 seconds, +60 in all.
            if (GameController.enemyGameUnits == null ||
                       GameController.enemyGameUnits.Count == 0)
            {
                GameWindow.instance.timerEndTime = PhotonNetwork.time;

                if (_tmpTime + 30 < Time.time)
                {
                    _tmpTime = Time.time;
                    ExitGames.Client.Photon.Hashtable h = PhotonNetwork.room.customProperties;
                    // The cast needs C1 to exist as a double in the room properties; otherwise it
                    // throws.
                    h["C1"] = (double)h["C1"] + 30;
                    PhotonNetwork.room.SetCustomProperties(h);
                }
            }
            else
            {
                // When the first enemy appears, the start is fixed and C1 gets the time since the
                // last bump. E.g. an enemy at 65 s with the last bump near 60 s adds about 5, so
                // C1 grows by the whole wait.
                _setGameStartTime = true;
                GameWindow.instance.timerEndTime = PhotonNetwork.time;

                ExitGames.Client.Photon.Hashtable h = PhotonNetwork.room.customProperties;
                h["C1"] = (double)h["C1"] + (Time.time - _tmpTime);
                PhotonNetwork.room.SetCustomProperties(h);
            }
        }

        // Non-master clients mark the start as set at once and never change C1.
        if (!PhotonNetwork.isMasterClient)
        {
            _setGameStartTime = true;
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // Game over freezes all per-frame work for every copy.
        if (GameController.instance != null && GameController.instance.isGameOver)
        {
            return;
        }
        
        // These four steps run on every copy, including remote players and bots, so animations and
        // death visuals also play for them.
        UpdateInvulnerabilityRestartTime();
        UpdateAction();
        UpdateInvisibleFullBody();
        CheckHitPoints();

        // Everything below runs only for the locally owned human player.
        if (!photonView.isMine || isTutorialBot || isBot || LevelManager.instance == null)
        {
            return;
        }

        UpdateRoomTime();

        // VerticalSpeed is updated before the mode's UpdateVertical call in the same frame.
        CalcVerticalSpeed();

        if (currectCharacterMode != null)
        {
            // While dead, mode input and rotation are skipped, but UpdateVertical still runs.
            if (!_isDead)
            {
                currectCharacterMode.Update();
                currectCharacterMode.AddDeltaRotation(DeltaRotation);
            }
            currectCharacterMode.UpdateVertical();
        }

        UpdateDamageReciver();

        // The attack lock ends when the attacked target is gone or its HitPoints are exactly 0.
        if (isTargetWasAttacked)
        {
            if (lastAttackedTarget == null || lastAttackedTarget.HitPoints == 0)
            {
                isTargetWasAttacked = false;
            }
        }

        // The previous target is kept before the search, so CheckHighlightForTarget can compare
        // the two.
        tmpLastTarget = lastTarget;

        // Target search runs only in TPS mode; any other mode clears the target, and also the
        // attacked target unless it is locked.
        if (currectCharacterMode == _tpsCharacterMode)
        {
            lastTarget = LookForTarget();

            if (!isTargetWasAttacked)
            {
                lastAttackedTarget = lastTarget != null ? lastTarget.gameUnitInfo : null;
            }
        }
        else
        {
            lastTarget = null;

            if (!isTargetWasAttacked)
            {
                lastAttackedTarget = null;
            }
        }

        // Highlight, pet radius and attack line run after the new target is chosen, so they all
        // use this frame's choice.
        CheckHighlightForTarget();
        UpdatePetMode();

        UpdateLastAttackedUnit();
        CheckForMinimumHeight();
    }

    /// <summary>
    /// Respawn player if he is under arena
    /// </summary>
    private void CheckForMinimumHeight()
    {
        if (LevelManager.instance == null)
        {
            return;
        }

        // Falling below the level's minimumY moves the character to the resurrect point without
        // any damage.
        if (transform.position.y < LevelManager.instance.minimumY)
        {
            transform.position = resurrectPoint;
        }
    }

    /// <summary>
    /// Highlight for target MOB or other player
    /// </summary>
    private void CheckHighlightForTarget()
    {
        // When the target changes, the old one loses its highlight and the new one gains it; an
        // unchanged target is highlighted again every frame.
        if (tmpLastTarget != lastTarget)
        {
            if (tmpLastTarget != null)
            {
                tmpLastTarget.SetActiveHighlight(false);
            }

            if (lastTarget != null)
            {
                lastTarget.SetActiveHighlight(true);
            }
        }
        else if (lastTarget != null)
        {
            lastTarget.SetActiveHighlight(true);
        }
    }

    /// <summary>
    /// lastAttackedUnit
    /// </summary>
    private void UpdateLastAttackedUnit()
    {
        // The attack line is cleared (-1) when there is no attacked target, the lock has ended, or
        // 10 seconds have passed since the last attack.
        if (lastAttackedTarget == null || !isTargetWasAttacked ||
            Time.time - tmpLastAttackedTargetTime > 10.0f)
        {
            CharacterAnimation.DrawLineToPhotonViewId = -1;
            tmpLastAttackedTarget = null;
            return;
        }

        // The view id is set only when the attacked target changes; a target without a photonView
        // leaves the previous id in place.
        if (tmpLastAttackedTarget == null || tmpLastAttackedTarget != lastAttackedTarget)
        {
            tmpLastAttackedTarget = lastAttackedTarget;

            if (lastAttackedTarget.gameUnit.photonView != null)
            {
                CharacterAnimation.DrawLineToPhotonViewId = lastAttackedTarget.gameUnit.photonView.viewID;
            }
        }
    }

    /// <summary>
    /// Update pet mode
    /// </summary>
    private void UpdatePetMode()
    {
        if (GameController.playerPet == null)
        {
            return;
        }

        if (GameController.playerPet.baseMOBAI.isOffensiveMode)
        {
            // The pet gets a squared radius, e.g. offensivePetRadius 5 gives modeRadius 25.
            GameController.playerPet.baseMOBAI.modeRadius = offensivePetRadius * offensivePetRadius;
        }
        else
        {
            GameController.playerPet.baseMOBAI.modeRadius = defensivePetRadius * defensivePetRadius;
        }
    }

    /// <summary>
    /// Update damage from other players
    /// </summary>
    private void UpdateDamageReciver()
    {
        // Only the owner marks itself dead here; remote copies have _isDead cleared again in
        // CheckHitPoints.
        if (gameUnitInfo.HitPoints <= 0 && photonView.isMine)
        {
            _isDead = true;
        }
        if (gameUnitInfo.HitPoints <= 0)
        {
            // Held at 0.5 while dead, so the countdown only starts after revival.
            _invulnerabilityRestartTime = 0.5f;
        }

        damageReciver.ignoreDamage = _isDead || _invulnerabilityRestartTime > 0;
    }

    /// <summary>
    /// Get positions for pet summon
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPetSummonPosition()
    {
        // Tries 8 cells of a 3x3 grid 1.5 units apart on world X and Z, skipping the centre. Rays
        // are cast down 50 units from 2 units above against the camera's LayerCast, and the first
        // hit is returned, starting at offset (-1.5, -1.5).
        for (int z = 0; z < 3; z++)
        {
            for (var x = 0; x < 3; x++)
            {
                if (z == 1 && x == 1)
                {
                    continue;
                }

                var origin = transform.position + new Vector3(x - 1, 0, z - 1) * 1.5f + transform.up * 2.0f;
                RaycastHit hit;
                Ray ray = new Ray(origin, Vector3.down);
                if (!Physics.Raycast(ray, out hit, 50.0f, RPG_Camera.instance.LayerCast))
                {
                    continue;
                }
                
                return hit.point;
            }
        }

        // Vector3.zero means no ground was found; CreateMON(string) treats it as failure.
        return Vector3.zero;
    }

    /// <summary>
    /// Spawn pet
    /// </summary>
    public void CreateMON(int monId = -1)
    {
        // Pets are not spawned while a main menu controller exists.
        if (MainMenuController.instance != null)
        {
            return;
        }

        // Any current pet is destroyed first, so the character has at most one pet from these
        // methods.
        if (baseMOBAI != null)
        {
            baseMOBAI.baseMOBMotor.InstantDestroyMOB();
        }

        // -1 steps to the next id: after 14 the counter reaches 15 and wraps to 0, so ids run 0 to
        // 14.
        if (monId == -1)
        {
            _curMONId++;
            if (_curMONId > 14)
            {
                _curMONId = 0;
            }
        }
        else
        {
            _curMONId = monId;
        }

        GameObject go;

        var position = GetPetSummonPosition();
        // Id 14, or any explicit id of 14 or more, uses the fallback prefab.
        if (_curMONId < _avaliableMONs.Count)
        {
            // This overload always instantiates through Photon, and it uses the position even when
            // it is Vector3.zero.
            go = PhotonNetwork.Instantiate(_avaliableMONs[_curMONId], position, Quaternion.identity, 0);
        }
        else
        {
            go = PhotonNetwork.Instantiate("MOB/MON/Batterfly/Batterfly_1", position, Quaternion.identity, 0);
        }
        if (go == null)
        {
            return;
        }

        // Links the pet back to this motor and starts it in defensive mode; unlike the string
        // overload, no master view id is set here.
        baseMOBAI = go.GetComponent<BaseMOBAI>();
        baseMOBAI.motor = this;
        SetMONDefensiveMode();

    }

    public GameObject CreateMON(string mon)
    {
        // Vector3.zero asks the other overload to choose a spawn position itself.
        return CreateMON(mon, Vector3.zero);
    }

    public GameObject CreateMON(string mon, Vector3 spawnPos)
    {
        if (MainMenuController.instance != null)
        {
            return null;
        }

        if (baseMOBAI != null)
        {
            baseMOBAI.baseMOBMotor.InstantDestroyMOB();
        }

        // Zero works as a marker, so an explicit spawn exactly at the origin is replaced by a
        // searched position.
        if (spawnPos == Vector3.zero)
        {
            spawnPos = GetPetSummonPosition();
        }

        if (spawnPos == Vector3.zero)
        {
            return null;
        }

        GameObject go;
        // Online, Photon creates the pet on all clients; offline, the prefab is loaded from
        // Resources and instantiated locally.
        if (!PhotonNetwork.offlineMode)
        {
            go = PhotonNetwork.Instantiate(mon, spawnPos, Quaternion.identity, 0);
        }
        else
        {
            go = Resources.Load(mon) as GameObject;
            go = Instantiate(go, spawnPos, Quaternion.identity) as GameObject;
        }

        if (go == null)
        {
            return null;
        }

        // Links both ways: the pet knows this motor, the master view id and the master unit.
        baseMOBAI = go.GetComponent<BaseMOBAI>();
        baseMOBAI.motor = this;
        baseMOBAI.baseMOBMotor.masterPhotonViewId = photonView.viewID;
        baseMOBAI.baseMOBMotor.masterGameUnit = gameUnitInfo.gameUnit;
        SetMONDefensiveMode();

        return go;
    }

    /// <summary>
    /// Get position for summon MON
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPosRespawn()
    {
        // A single probe 1.5 units forward, 1.5 right and 2 up in the character's own axes, cast
        // down 50 units.
        Vector3 origin = transform.position + transform.forward * 1.5f +
                transform.right * 1.5f + transform.up * 2.0f;
        Ray ray = new Ray(origin, Vector3.down);
        RaycastHit hit;
        
        if (!Physics.Raycast(ray, out hit, 50.0f, RPG_Camera.instance.LayerCast))
        {
            return Vector3.zero;
        }

        // If the ray lands on the player's pet, the pet's position is returned instead of the hit
        // point on its collider.
        if (GameController.playerPet != null && hit.collider.gameObject == GameController.playerPet.gameObject)
        {
            origin = hit.collider.gameObject.transform.position;
        }
        else
        {
            origin = hit.point;
        }

        return origin;
    }

    /// <summary>
    /// MON Defensive Mode
    /// </summary>
    public void SetMONDefensiveMode()
    {
        if (baseMOBAI == null)
        {
            return;
        }

        baseMOBAI.isOffensiveMode = false;
    }

    /// <summary>
    /// MON Offensive Mode
    /// </summary>
    public void SetMONOffensiveMode()
    {
        // Needs both a current target and a pet; otherwise nothing changes.
        if (lastTarget == null || baseMOBAI == null)
        {
            return;
        }

        // Locks the attacked target and restarts the 10 second attack line timer, as Fire does.
        lastAttackedTarget = lastTarget.gameUnitInfo;
        isTargetWasAttacked = true;
        tmpLastAttackedTargetTime = Time.time;

        baseMOBAI.isOffensiveMode = true;
        baseMOBAI.SetTarget(lastTarget);

        GameController.instance.SetIndicatorAttack();
    }

    /// <summary>
    /// UpdateInvisibleFullBody - При смерти и при тп
    /// </summary>
    private void UpdateInvisibleFullBody()
    {
        // While HitPoints are 0 the timer grows; the body stays visible for the first 4 seconds,
        // then it is hidden.
        if (gameUnitInfo.HitPoints == 0)
        {
            _invisiblePartBodyTimeout += Time.deltaTime;
            CharacterAnimation.SetVisibleFullBody(_invisiblePartBodyTimeout < 4.0f);
        }
        else
        {
            // After revival the timer is capped at 1 and counted down. Resurrect is called every
            // frame while it is below 1, and the body shows again once it reaches 0; e.g. after 6
            // s dead it takes about 1 s to reappear.
            if (_invisiblePartBodyTimeout > 1.0f)
            {
                _invisiblePartBodyTimeout = 1.0f;
            }

            if (_invisiblePartBodyTimeout > 0)
            {
                _invisiblePartBodyTimeout -= Time.deltaTime;

                if (_invisiblePartBodyTimeout < 1.0f)
                {
                    CharacterAnimation.Resurrect();
                }

                if (_invisiblePartBodyTimeout <= 0)
                {
                    _invisiblePartBodyTimeout = 0;
                }
            }
            CharacterAnimation.SetVisibleFullBody(_invisiblePartBodyTimeout <= 0.0f);
        }
    }

    /// <summary>
    /// Update resurrect position
    /// </summary>
    /// <param name="p"></param>
    [RPC]
    private void UpdateResurrectPoint(Vector3 p)
    {
        // Runs on every copy, either by RPC or by a direct call offline.
        resurrectPoint = p;
        updatedResurrectPoint = true;
    }

    private void UpdateAction()
    {
        // Animation state is not updated while dead, and tmpPositionForVelocity keeps its last
        // value.
        if (gameUnitInfo.HitPoints == 0)
        {
            return;
        }

        // Movement since the previous call; since this runs on every copy, remote copies animate
        // from their synced positions.
        Vector3 delta = transform.position - tmpPositionForVelocity;

        if (photonView.isMine)
        {
            // Only the owner drives jump animations; VerticalSpeed above 2 (JumpWait sets 5) plays
            // the jump, else grounded plays the landing.
            if (VerticalSpeed > 2.0f)
            {
                CharacterAnimation.Jump();
            }
            else if (CharacterController.isGrounded)
            {
                CharacterAnimation.OnGround();
            }
        }

        // Moving less than 0.01 per frame on both X and Z counts as standing, so purely vertical
        // motion such as falling straight down plays Stand.
        if (Mathf.Abs(delta.x) < 0.01f && Mathf.Abs(delta.z) < 0.01f)
        {
            isStand = true;
            CharacterAnimation.SetAction(CharacterAnimationEnum.Stand, Vector3.zero);
        }
        else
        {
            isStand = false;
            CharacterAnimation.SetAction(CharacterAnimationEnum.Walk, delta.normalized);
        }

        // Saved after the comparison, so the next call measures one frame of movement.
        tmpPositionForVelocity = transform.position;
    }

    private void UpdateFireDelay()
    {
        if (CurrentFireDelay <= 0)
        {
            return;
        }

        CurrentFireDelay -= Time.deltaTime;

        if (CurrentFireDelay < 0)
        {
            CurrentFireDelay = 0;
        }
    }

    private void CheckHitPoints()
    {
        // Runs on every copy each frame while HitPoints are 0. Death is called again each frame
        // until _isRestarting is set, which happens only on the owner.
        if (gameUnitInfo.HitPoints == 0 && !_isRestarting)
        {
            CharacterAnimation.Death();

            if (photonView.isMine)
            {
                // A new resurrect point is taken from GameController and sent to all copies before
                // the respawn delay starts.
                resurrectPoint = GameController.instance.GetResurrectPoint();

                if (!PhotonNetwork.offlineMode)
                {
                    photonView.RPC("UpdateResurrectPoint", PhotonTargets.All, resurrectPoint);
                }
                else
                {
                    UpdateResurrectPoint(resurrectPoint);
                }

                // Note: Destroy also ChildGameUnit
                if (gameUnitInfo.gameUnit.childGameUnit != null)
                {
                    // The linked child unit dies together with this one.
                    gameUnitInfo.gameUnit.childGameUnit.gameUnitInfo.HitPoints = 0;
                }

                // The kill is credited to the last attacker; if that was an enemy pet, the credit
                // goes to the view of the pet's parent unit.
                int killmePhotonViewId = gameUnitInfo.lastAttackerViewId;
                if (GameController.enemyPokemonGameUnits != null)
                {
                    var killerPet = GameController.enemyPokemonGameUnits.FirstOrDefault(p => p.photonView.viewID == killmePhotonViewId);
                    if (killerPet != null)
                    {
                        killmePhotonViewId = killerPet.parentGameUnit.photonView.viewID;
                    }
                }
                GameController.instance.killMeViewId = killmePhotonViewId;
                // A kill message is posted only when the killer has a chat colour entry; the
                // square bracket tags are chat colour markup.
                if (ChatController.instance.playerChatColors.ContainsKey(killmePhotonViewId))
                {
                    if (!PhotonNetwork.offlineMode)
                    {
                        // Online, the killer's name comes from the Photon owner of its view and
                        // the victim's from the local player name.
                        ChatController.instance.AddSimpleMessage("[FF0000]" +
                                                                 "[" +
                                                                 ChatController.instance.playerChatColors[
                                                                     killmePhotonViewId] +
                                                                 "]" +
                                                                 PhotonView.Find(killmePhotonViewId).owner.name +
                                                                 " [-] killed [" +
                                                                 ChatController.instance.playerChatColors[
                                                                     photonView.viewID] + "]" +
                                                                 PhotonNetwork.player.name + "[-][-]");
                    }
                    else
                    {
                        // Offline, names come from the killer's offlineName in enemyGameUnits and
                        // this unit's offlineName, with "Player" as the default for both.
                        string actorName = "Player";
                        string ownerName = string.IsNullOrEmpty(gameUnitInfo.gameUnit.offlineName)
                            ? "Player"
                            : gameUnitInfo.gameUnit.offlineName;

                        if (GameController.enemyGameUnits != null)
                        {
                            var killer = GameController.enemyGameUnits.FirstOrDefault(p => p.photonView.viewID == killmePhotonViewId);
                            if (killer != null)
                            {
                                actorName = killer.offlineName;
                            }
                        }

                        ChatController.instance.AddSimpleMessage("[FF0000]" +
                                                                 "[" +
                                                                 ChatController.instance.playerChatColors[
                                                                     killmePhotonViewId] +
                                                                 "]" +
                                                                 actorName +
                                                                 " [-] killed [" +
                                                                 ChatController.instance.playerChatColors[
                                                                     photonView.viewID] + "]" +
                                                                 ownerName + "[-][-]");
                    }
                }

                // Set before the coroutine starts, so this block runs only once per death.
                _isRestarting = true;

                StartCoroutine(RestartEnumerator());
            }
            else
            {
                // Remote copies do not respawn here; they only clear the dead flag.
                _isDead = false;
            }
        }
    }

    /// <summary>
    /// Restart
    /// </summary>
    /// <returns></returns>
    private IEnumerator RestartEnumerator()
    {
        // The 4.5 second wait outlasts the 4 seconds the body stays visible after death.
        yield return new WaitForSeconds(4.5f);

        // Tutorial bots are removed for good instead of respawning.
        if (isTutorialBot)
        {
            GameController.RemoveOtherPlayer(gameObject);
            Destroy(gameObject);
        }
        else
        {
            // If Restart throws, only the stack trace is logged, and the flags it would have
            // cleared keep their values.
            try
            {
                Restart();
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Update invulnerability time after resurrect
    /// </summary>
    private void UpdateInvulnerabilityRestartTime()
    {
        // Counts down once per frame and clamps at 0.
        if (_invulnerabilityRestartTime <= 0)
        {
            return;
        }

        _invulnerabilityRestartTime -= Time.deltaTime;

        if (_invulnerabilityRestartTime < 0)
        {
            _invulnerabilityRestartTime = 0;
        }
    }    

    /// <summary>
    /// Respawn after death
    /// </summary>
    public void Restart()
    {
        // Hit points are restored first, so CheckHitPoints and UpdateInvisibleFullBody see a
        // living unit on the next frame.
        gameUnitInfo.ResetHitPoints();
        transform.position = resurrectPoint;
        _isDead = false;
        _isRestarting = false;
        CharacterAnimation.ResurrectShader();

        // Bots skip the new pet and the UI icon refresh.
        if (!isBot)
        {
            PetManager.instance.SetNewPet();
            BtnEvents.self.UpdatePanelIcons();
        }
    }

    public void Jump()
    {
        // Asking for a jump just before landing still works, because JumpWait keeps waiting for
        // the ground.
        StartCoroutine(JumpWait());
    }

    /// <summary>
    /// Wait for player jumping
    /// </summary>
    /// <returns></returns>
    private IEnumerator JumpWait()
    {
        // Checks the ground for up to 10 frames; if the character touches it within them, the jump
        // speed of 5 is set, otherwise the request is dropped.
        for (int i = 0; i < 10; i++)
        {
            if (!CharacterController.isGrounded)
            {
                yield return null;
                continue;
            }

            VerticalSpeed = 5;
            break;
        }
    }

    /// <summary>
    /// Calculation vertical speed
    /// </summary>
    private void CalcVerticalSpeed()
    {
        // On the ground, a downward speed below -1 resets to 0, otherwise gravity keeps pulling.
        // E.g. with Gravity 20 at 60 fps it drops about 0.33 per frame and resets on the fourth
        // frame.
        if (CharacterController.isGrounded && VerticalSpeed < -1.0f)
        {
            VerticalSpeed = 0;
            return;
        }

        VerticalSpeed -= Gravity * Time.deltaTime;
    }

    /// <summary>
    /// Check if an unit is in the cone (sectional)
    /// </summary>
    /// <param name="go"></param>
    /// <param name="h"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    private bool IsInCone(GameObject go, float h, float v)
    {
        // h limits the horizontal angle between the flattened camera forward and the flattened
        // direction to the unit; v limits the full 3D angle. The camera gives the direction, but
        // the character gives the origin.
        Vector3 distPosition = go.transform.position - transform.position;

        float angleH = Vector3.Angle(
            new Vector3(RPG_Camera.instance.transform.forward.x, 0, RPG_Camera.instance.transform.forward.z),
            new Vector3(distPosition.x, 0, distPosition.z));
        float angleV = Vector3.Angle(
            RPG_Camera.instance.transform.forward,
            distPosition);

        return angleH <= h && angleV <= v;
    }

    /// <summary>
    /// Raycast to unit.
    /// distance - how far we should make a raycast
    ///
    /// Returns true if the unit is the closest hit from the character's head
    /// </summary>
    /// <param name="go"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    private bool IsRayCast(GameObject go, Vector3 inDir, float distance)
    {
        Vector3 origin = transform.position + new Vector3(0, 1.7f, 0);

        Ray ray = new Ray(origin, inDir);
        RaycastHit[] hits = Physics.RaycastAll(ray, distance);

        if (hits.Length == 0)
        {
            return false;
        }

        RaycastHit closestHit = hits[0];
        float closestDistance = distance + 3.0f;
        var length = hits.Length;
        for (int i = 0; i < length; i++)
        {
            if (hits[i].distance < closestDistance && hits[i].collider.gameObject != gameObject && !hits[i].collider.gameObject.CompareTag("Projectile"))
            {
                closestDistance = hits[i].distance;
                closestHit = hits[i];
            }
        }

        return closestDistance <= distance && closestHit.collider.gameObject == go;
    }

    public bool IsRayCast(GameObject go, float distance)
    {
        // Uses the target's capsule height, or 2 if it has none.
        float height = 2;
        CapsuleCollider cc = go.GetComponent<CapsuleCollider>();
        if (cc != null)
        {
            height = cc.height;
        }

        // Samples three heights on the target: its base, half its height and its top. Each is
        // checked with a ray from 1.7 units above the character.
        int raycastPoints = 3;
        for (int i = 0; i < raycastPoints; i++)
        {
            Vector3 origin = go.transform.position;

            origin += Vector3.up * height * ((float)i / (raycastPoints - 1));

            Vector3 end = transform.position + new Vector3(0, 1.7f, 0);

            Debug.DrawLine(end, origin);
            Vector3 dir = origin - end;

            Ray ray = new Ray(end, dir);
            // RaycastAll returns hits in no set order, so the nearest one is searched by hand.
            RaycastHit[] hits = Physics.RaycastAll(ray, distance);

            if (hits.Length == 0)
            {
                continue;
            }

            RaycastHit closestHit = hits[0];
            // The start value is above distance so any real hit qualifies. If every hit is
            // excluded (own collider or Projectile tag), the check fails because closestDistance
            // stays above distance.
            float closestDistance = distance + 3.0f;
            var length = hits.Length;
            for (int k = 0; k < length; k++)
            {
                if (hits[k].distance < closestDistance && hits[k].collider.gameObject != gameObject && !hits[k].collider.gameObject.CompareTag("Projectile"))
                {
                    closestDistance = hits[k].distance;
                    closestHit = hits[k];
                }
            }

            // The target counts as visible from the first sample point whose nearest blocker is
            // the target itself.
            if (closestDistance <= distance && closestHit.collider.gameObject == go)
            {
                return true;
            }
        }

        return false;
    }

    private float CheckGameUnit(GameUnit targetToCheck, float targetToCheckDistance)
    {
        if (targetToCheck.gameUnitInfo == null
            || _tpsCharacterMode == null)
        {
            // -1 means rejected; any other value is the target's score, where lower is better.
            return -1;
        }

        // The unit named by targetFromAim counts as aimed without a distance test and scores 0, so
        // it wins against any unit with a higher score.
        bool isAim = targetToCheck.gameUnitInfo.gameObject == targetFromAim;
        float distance = 0;

        if (!isAim)
        {
            // The cross product with the aim direction gives the squared distance from the aim ray
            // to a point one unit above the target's pivot, when that direction has unit length.
            distance = Vector3.Cross(_tpsCharacterMode.aimRay.direction,
                   targetToCheck.gameObject.transform.position - _tpsCharacterMode.aimRay.origin + Vector3.up)
                   .sqrMagnitude;
            // Accepted only when at least as close as the best score so far, which the caller
            // passes in, so the argument doubles as the limit.
            if (distance <= targetToCheckDistance)
            {
                isAim = true;
            }
        }

        if (isAim && targetToCheck.gameUnitInfo.HitPoints > 0 && targetToCheck.gameUnitInfo.isAttackable)
        {
            Vector3 posA = targetToCheck.gameObject.transform.position - transform.position - Vector3.up * 0.7f;
            float dist = Mathf.Clamp(posA.magnitude, 0, AimRayDistance);
            // The cone narrows linearly with range: 45 degrees at 0, 30 at 15 units, 15 at 30
            // units or more; the vertical limit stays at 60.
            float coneAngle = 45 - 30 * (dist / AimRayDistance);

            // The sight ray is one unit longer than the distance to a point 0.7 units below the
            // target's position relative to the character.
            if (IsInCone(targetToCheck.gameObject, coneAngle, 60) && IsRayCast(targetToCheck.gameObject, posA.magnitude + 1f))
            {
                return distance;
            }
        }

        return -1;
    }

    private GameUnit LookForTarget()
    {
        GameUnit target = null;
        // The limit starts at 60 squared (3600) and becomes each accepted score, so the result is
        // the unit closest to the aim ray. On a tie the later unit wins because the test uses <=.
        float targetDist = 60 * 60;

        if (GameController.enemyGameUnits != null)
        {
            var length = GameController.enemyGameUnits.Count;
            for (int i = 0; i < length; i++)
            {
                float res = CheckGameUnit(GameController.enemyGameUnits[i], targetDist);

                if (res >= 0)
                {
                    targetDist = res;
                    target = GameController.enemyGameUnits[i];
                }
            }
        }

        // Enemy pets share the same limit as players, so they only win when they are at least as
        // close to the aim ray.
        if (GameController.enemyPokemonGameUnits != null)
        {
            var countMobs = GameController.enemyPokemonGameUnits.Count;
            for (int i = 0; i < countMobs; i++)
            {
                float res = CheckGameUnit(GameController.enemyPokemonGameUnits[i], targetDist);
                if (res >= 0)
                {
                    targetDist = res;
                    target = GameController.enemyPokemonGameUnits[i];
                }
            }
        }

        if (GameWindow.instance != null)
        {
            // The aim indicator shows whether any target was found this frame.
            GameWindow.instance.SetAimState(target != null);
        }

        return target;
    }

    /// <summary>
    /// Rotate direction
    /// </summary>
    public void LookAt(Vector3 point)
    {
        _lookAtPoint = point;

        if (!_isRotating)
        {
            _isRotating = true;
            StartCoroutine(RotateTo());
        }
    }

    private IEnumerator RotateTo()
    {
        while (true)
        {
            // Each frame the latest _lookAtPoint is used, so further LookAt calls redirect a
            // rotation that is already running.
            var dir = _lookAtPoint - transform.position;
            var q = Quaternion.LookRotation(dir);

            horizontalDeltaAngle = Mathf.Abs(transform.eulerAngles.y - q.eulerAngles.y);
            // Stops when the yaw difference is under 1 degree.
            if (horizontalDeltaAngle < 1.0f)
            {
                break;
            }
            // Turns at up to 600 degrees per second, then removes pitch and roll so only yaw
            // changes.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, q, 600 * Time.deltaTime);
            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
            horizontalDeltaAngle = Mathf.Abs(transform.eulerAngles.y - q.eulerAngles.y);

            _isRotating = true;
            yield return null;
        }
        _isRotating = false;
    }

    
    #region Shooting
    /// <summary>
    /// Fire
    /// </summary>
    public void Fire()
    {
        // isShoot is set even when the weapon is cooling down or the character is dead.
        isShoot = true;

        // An attack starts only when the weapon allows it and the character is alive; damage is
        // dealt later in ContinueFireAfterAnimation, not here.
        if (curWeaponPlayer.isCanPressToAttack && gameUnitInfo.HitPoints > 0)
        {
            curWeaponPlayer.StartCoolDown();

            // Attacking a target locks it as the attacked target and restarts the 10 second attack
            // line timer.
            if (lastTarget != null)
            {
                tmpLastAttackedTargetTime = Time.time;
                isTargetWasAttacked = true;
                lastAttackedTarget = lastTarget.gameUnitInfo;
            }

            CharacterAnimation.Fire();
        }
    }

    public void StrikeFX()
    {
        // Only the owner shows the strike effect, and only for a target within maxRaduisAttack,
        // compared as squared distances.
        if (!photonView.isMine)
        {
            return;
        }

        if (lastTarget != null)
        {
            if ((lastTarget.gameObject.transform.position - transform.position).sqrMagnitude <=
                curWeaponPlayer.maxRaduisAttack * curWeaponPlayer.maxRaduisAttack)
            {
                curWeaponPlayer.ShowStrikeFX(lastTarget.gameObject.transform.position);
            }
        }
    }

    public void ContinueFireAfterAnimation()
    {
        if (!photonView.isMine)
        {
            return;
        }

        // A target in range is hit through its DamageReciver, skipping targets with none and this
        // character's own. A target out of range, or no target, sends the shot toward the last
        // point given to LookAt.
        if (lastTarget != null)
        {
            if ((lastTarget.gameObject.transform.position - transform.position).sqrMagnitude <=
                curWeaponPlayer.maxRaduisAttack * curWeaponPlayer.maxRaduisAttack)
            {
                DamageReciver damageReciver = lastTarget.gameObject.GetComponent<DamageReciver>();
                if (damageReciver != null && damageReciver != this.damageReciver)
                {
                    curWeaponPlayer.ShootTo(damageReciver.gameObject, photonView.viewID, 1);
                }
            }
            else
            {
                curWeaponPlayer.ShootTo(_lookAtPoint, photonView.viewID, 1);
            }
        }
        else
        {
            curWeaponPlayer.ShootTo(_lookAtPoint, photonView.viewID, 1);
        }
    }

    #endregion Shooting
}
