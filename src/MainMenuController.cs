/*
 * Drives the 3D lobby of the main menu. On load it records where the player platform and each pet
 * platform rest, then either sends the player to the tutorial level or opens the start window when
 * Photon is disconnected. Other code reaches it through the static instance to hide or show the
 * lobby for the bank, to shift which slot each pet platform occupies, and to raise or lower
 * platforms. Platform motion runs in coroutines. The static show flags hold the most recently
 * requested direction, and a running ChangePlatformWithDelay stops once a newer, opposite request
 * flips its flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    public GameObject ourPlayer;
    public PetPlatformController[] petPlatforms;
    public GameObject playerPlatform;
    public float heightToHide;
    public Vector3[] petStartPositions;
    private Vector3 playerStartPosition;
    private static Vector3 playerStartPosOnShop = new Vector3(2.29f, 0.03f, 0.898f);
    /// <summary>
    /// Holds one shop slot per pet index, so any pet platform index must stay below five while
    /// isShop is set.
    /// </summary>
    public static Vector3[] petShopPos = new Vector3[] { new Vector3(1.48f, 0.84f, 2.85f), new Vector3(1.0977f, 0.46f, -1.19f), new Vector3(0.388f, 0.795f, -3.35f), new Vector3(1.308f, 1.66f, -5.072f), new Vector3(3.18f, 2.049f, -6.732f) };
    /// <summary>
    /// The show and hide methods set these flags before starting their coroutine, and
    /// ChangePlatformWithDelay reads them each frame to check whether its direction is still the
    /// one wanted.
    /// </summary>
    public static bool showPetPlatform;
    public static bool showPlayerPlatform;
    
    //LoadBankScene
    public GameObject[] hideForBank;
    public Texture standartBackground;
    public Texture bankBackground;
    public Material backgroundMaterial;

    public static MainMenuController instance = null;

    void Awake()
    {
        instance = this;

        showPetPlatform = true;
        showPlayerPlatform = true;

        // Masking keeps only the low 16 bits of the tick count, so the seed lies between 0 and
        // 65535.
        UnityEngine.Random.seed = (int)(DateTime.Now.Ticks & 65535L);

        HOTween.Init(true, false, false);

        // Start positions are captured here, before any platform moves. They are the resting
        // targets for the pet Update loop and the show and hide coroutines.
        petStartPositions = new Vector3[petPlatforms.Length];
        for (int i = 0; i < petPlatforms.Length; i++)
        {
            petStartPositions[i] = petPlatforms[i].transform.position;
        }

        playerStartPosition = playerPlatform.transform.position;
    }

    // Use this for initialization
    void Start()
    {
        // An unfinished tutorial takes priority: the tutorial level is loaded and the rest of
        // Start is skipped.
        if (!Settings.isGameTutorialDone())
        {
            StartCoroutine(LoadTutorial());
            return;
        }
        
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            WindowManager.instance.ShowWindow(typeof(StartGameWindow), null);
        }

        if (ourPlayer == null)
            ourPlayer = GameObject.FindGameObjectWithTag("Player");

    }

    //--------------------------------LoadBankScene-------------------------------
    public void HideLobby3D()
    {
        for (int i = 0; i < hideForBank.Length; i++)
            hideForBank[i].SetActive(false);

        // The shared background material is changed, not a single renderer, so every object using
        // it shows the bank texture until ShowLobby3D restores it.
        backgroundMaterial.mainTexture = bankBackground;
    }

    public void ShowLobby3D()
    {
        for (int i = 0; i < hideForBank.Length; i++)
            hideForBank[i].SetActive(true);

        backgroundMaterial.mainTexture = standartBackground;  
    }
    //-----------------------------LoadTutorial--------------------------------------

    IEnumerator LoadTutorial()
    {
        yield return null;

        PhotonNetwork.offlineMode = true;

        ChangeSceneWindow.currentLocation = 8;
        LevelLoader.LoadLevel(ChangeSceneWindow.currentLocation, true);
    }


    //---------------------------- PLATFORMS  --------------------------------
    void OnDestroy()
    {
        instance = null;
    }

    public void HidePetPlatforms()
    {
        for (int i = 0; i < petPlatforms.Length; i++)
        {
            petPlatforms[i].HidePetPlatform();
        }
    }

    public void ShowPetPlatforms()
    {
        for (int i = 0; i < petPlatforms.Length; i++)
        {
            petPlatforms[i].ShowPetPlatform();
        }
    }

    /// <summary>
    /// Moves every platform back one slot with wraparound; with five platforms, index 0 becomes 4.
    /// </summary>
    public void IncPetPlatformIndex()
    {
        for (int i = 0; i < petPlatforms.Length; i++)
        {
            petPlatforms[i].index--;
            if (petPlatforms[i].index < 0)
            {
                petPlatforms[i].index = petPlatforms.Length - 1;
            }
        }
    }

    /// <summary>
    /// Wraps at most once in each direction, so the result stays in range only while changeIndex
    /// lies between minus and plus the platform count. With five platforms and +2, index 4 becomes
    /// 6 and then 1.
    /// </summary>
    public void ChangePetPlatformIndex(int changeIndex)
    {
        for (int i = 0; i < petPlatforms.Length; i++)
        {
            petPlatforms[i].index += changeIndex;
            if (petPlatforms[i].index < 0)
            {
                petPlatforms[i].index += petPlatforms.Length;
            }

            if (petPlatforms[i].index >= petPlatforms.Length)
            {
                petPlatforms[i].index -= petPlatforms.Length;
            }
        }
    }

    public void SetPetsForShop(bool isShop)
    {
        for (int i = 0; i < petPlatforms.Length; i++)
        {
            petPlatforms[i].isShop = isShop;
        }
    }

    public void HidePlayerPlatforms()
    {
        showPlayerPlatform = false;
        // The flag is cleared before the coroutine starts, so any rising coroutine still running
        // sees a false flag equal to its own direction and stops.
        StartCoroutine(ChangePlatformWithDelay(true, 0, playerPlatform.transform, playerStartPosition, heightToHide, false));
    }

    public void ShowPlayerPlatforms()
    {
        showPlayerPlatform = true;
        StartCoroutine(ChangePlatformWithDelay(false, 0, playerPlatform.transform, playerStartPosition, heightToHide, false));
    }

    public void ShowPetsAndPlayer()
    {
        ShowPlayerPlatforms();
        if (ShopController.instance.currentShopItemType != ShopItemTypes.Pet)
        {
            ShowPetPlatforms();
        }
    }

    public void MovePlayerToShopPosition()
    {
        // StopCoroutine by name only stops coroutines that were started by name, so both move
        // methods use string calls; this keeps the two moves from pulling against each other.
        StopCoroutine("MovePlayerToStartPositionWithDelay");
        StartCoroutine("MovePlayerToShopPositionWithDelay");
    }

    public void MovePlayerToStartPosition()
    {
        StopCoroutine("MovePlayerToShopPositionWithDelay");
        StartCoroutine("MovePlayerToStartPositionWithDelay");
    }

    IEnumerator MovePlayerToShopPositionWithDelay()
    {
        // Moves at 10 units per second and ends within 0.1 units of the target, since the squared
        // distance is compared with 0.01.
        while ((playerPlatform.transform.position - playerStartPosOnShop).sqrMagnitude > 0.01f)
        {
            playerPlatform.transform.position = Vector3.MoveTowards(playerPlatform.transform.position, playerStartPosOnShop, Time.deltaTime * 10);
            yield return null;
        }
    }

    IEnumerator MovePlayerToStartPositionWithDelay()
    {
        while ((playerPlatform.transform.position - playerStartPosition).sqrMagnitude > 0.01f)
        {
            playerPlatform.transform.position = Vector3.MoveTowards(playerPlatform.transform.position, playerStartPosition, Time.deltaTime * 10);
            yield return null;
        }
    }

    //Direction - true go down, false go up
    public static IEnumerator ChangePlatformWithDelay(bool down, int i, Transform childObject, Vector3 parentPosition, float height, bool isPet)
    {
        //Если игрок собирается переместить платформу, а она уже перемещается в ту же сторону, то останавливаемся
        if (isPet && showPetPlatform == down || !isPet && showPlayerPlatform == down)
            yield break;

        // heightFrom is the offset the motion starts at: 0 when going down and height when going
        // up. The motion always runs between offsets 0 and height.
        float heightFrom = 0;
        if (!down)
        {
            heightFrom = height;
        }

        // Skips the move when the object already sits within one unit of the target offset. For
        // example, going up ends at offset 0, so an object already at the parent position does
        // nothing.
        if (Mathf.Abs(childObject.position.y - (parentPosition + Vector3.up * (height - heightFrom)).y) < 1)
            yield break;

        // Snaps to the start offset, then waits i times 0.1 seconds, so pet platform 3 starts 0.3
        // seconds after platform 0.
        childObject.position = parentPosition + Vector3.up * heightFrom;
        yield return new WaitForSeconds(i * 0.1f);

        float percent = 0;
        float position = 0;
        while (percent < 1)
        {
            //Если игрок собраликсь переместить платформу, а она двигается в ту же сторону, то можно остановиться
            if (isPet && showPetPlatform == down || !isPet && showPlayerPlatform == down)
                yield break;

            // percent grows by frame time, so the move lasts about one second. It is squared
            // before the Hermite easing, and on the way up the eased offset is mirrored so it runs
            // from height back to 0.
            percent += Time.deltaTime;
            float curvedPercent = GameWindow.Hermite(0, 1f, percent * percent);
            position = GameWindow.Berp(0, height, curvedPercent);

            if (!down)
            {
                position = height - position;
            }

            childObject.position = parentPosition + Vector3.up * position;

            yield return null;
        }
    }
}
