/*
 * Runs a one-time, frame-driven tutorial as a numbered chain of steps. Start skips everything if
 * the tutorial is already marked done; otherwise it sorts the scene's destination points by
 * OrderNumber, hides them, disables parts of the UI and sets the singleton that Update checks.
 * Update sends the current step index to one StepUpdate method. Each of those sets itself up on
 * its first call and moves tutorialCurrentStep on once its stepDone entry becomes true. That flag
 * is set by a timer, by polling game state, or from outside through DestinationPointDone,
 * CloseWindow, isWeaponSwipe or isPetAggro.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Контроллер обучения
/// </summary>
public partial class GameTutorialController : MonoBehaviour 
{ 
    // шаги пройдены?
    public Dictionary<int, bool> stepDone;
    // единственный экземпляр контроллера
    public static GameTutorialController instance;
    // текущий шаг туториала
    public int tutorialCurrentStep;
    // текущий индекс сообщения
    public int messageIdx;
    // префаб бота
    public GameObject botPrefab;
    // префаб точки назначения
    public GameObject prefabDestinationPoint;
	
    // текущий созданный бот или точка назначения
    private GameObject current;
    // таймер текущего шага
    private float timer;
    // таймер для навигации
    private float tutorTimer;

    #region кэширование
    // все точки назначения на сцене
    public DestinationPointCollider[] destinationPoints;
    // сделан свайп оружия?
    public bool isWeaponSwipe;
    // в pet применён aggro?
    public bool isPetAggro;
    // кнопка, откравающая панель меню
    public UIButton buttonMenu;
    // панель смены питомца
    public GameObject petChangeWidget;
    // кнопка прыжка
    public GameObject buttonJump;
    // кнопка стрельбы
    public GameObject buttonFire;
    // кнопка атаки питомца
    public GameObject buttonPetAttack;
    // панель смены оружия
    public GameObject scrollWeapon;
    // отображение количества убитых врагов и стрел
    public GameObject labelKillCount;
    // контроллер управления
    public GameObject joystickController;
	
    // технические ссылки
    private Texture2D arrowTexture;
    /// <summary>
    /// Loaded from Resources in Start and shared by the finger hint texture; the arrow texture is
    /// likewise put on both the white and the red arrow.
    /// </summary>
    private Texture2D fingerTexture;

    // стрелка-подсказка
    public GameObject arrow;
    // красная стрелка над ботом
    public GameObject arrowRed;
    // палец-подсказка
    public GameObject finger;
    // кнопка чата
    public GameObject chatButton;
    #endregion  кэширование

    #region сообщения
    // конкретные сообщения для навигации игрока
    public static string[] messages = new string[] {
        "Welcome to the training camp. Let's go!",
        "Pull the controller to the side you want to go",
        "Move camera with your right thumb. Run to another checkpoint",
        "Hop on the platform to look over the area! Push “Jump” to do this!",
        "Push this button to attack your enemy",
        "Wonderful! You gained your first frag! You should get max frag points to win the arena battle",
        "You can use multiple kinds of weapons! Swipe here",
        "Now try to summon your pet - just push this button",
        "Aim at your enemy and send your pet to fight",
        "Great! Training is completed! Now you can try yourself on a battlefield!"
    };
    #endregion сообщения

#region Старт уровня #####################################################
    /// <summary>
    /// Start runs as a coroutine so it can skip one frame before searching the scene.
    /// </summary>
    IEnumerator Start ()
	{
		// Waiting one frame lets the other objects' Start methods run before the destination
		// points are collected.
		yield return null;
		destinationPoints = FindObjectsOfType<DestinationPointCollider>();

        // When the tutorial is already done, instance stays null, so Update returns at once even
        // if the component is enabled again.
        if (Settings.isGameTutorialDone())
        {
            this.enabled = false;

            if (destinationPoints.Length > 0)
            {
                // Only the parent of the first found point is hidden, so this relies on all points
                // sharing that parent.
                destinationPoints[0].transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            // Set only on this branch; Update uses it as the sign that the tutorial is running.
            instance = this;

            stepDone = new Dictionary<int, bool>();

            // скрываем все точки
            for (int i = 0; i < destinationPoints.Length; i++)
            {
                // Exchange sort: after the inner loop, slot i holds the smallest OrderNumber left.
                // For example, OrderNumbers 3,1,2 become 1,3,2 at i=0 and then 1,2,3 at i=1. Slot
                // i is final at that point, which is why it can be hidden inside the outer loop.
                for (int j = i + 1; j < destinationPoints.Length; j++)
                {
                    if (destinationPoints[j].OrderNumber < destinationPoints[i].OrderNumber)
                    {
                        DestinationPointCollider localStored = destinationPoints[j];
                        destinationPoints[j] = destinationPoints[i];
                        destinationPoints[i] = localStored;
                    }
                }
                // The steps later show points by index 0, 1 and 2 and spawn bots at index 3, so
                // the scene needs at least four points in this sorted order.
                destinationPoints[i].gameObject.SetActive(false);
            }

            // отключаем кнопки
			buttonMenu.state = UIButtonColor.State.Disabled;
            // These widgets come back one by one in steps 5, 7, 8 and 9.
            petChangeWidget.SetActive(false);
            buttonFire.SetActive(false);
            buttonPetAttack.SetActive(false);

            // дополнительные параметры UI
            arrowTexture = Resources.Load("UI/Tutor/Tutor_arrow") as Texture2D;
            fingerTexture = Resources.Load("UI/Tutor/Tutor_finger") as Texture2D;
            arrowUITexture.mainTexture = arrowTexture;
            arrowRedUITexture.mainTexture = arrowTexture;
            fingerUITexture.mainTexture = fingerTexture;
			
            // The weapon is set up in its own coroutine because it has to wait for other
            // singletons that may not exist yet.
            StartCoroutine(SetPlayerWeapon());
        }
	}
	
	//установка оружия игроку
	IEnumerator SetPlayerWeapon()
	{
		// Polls each frame until GameController has made its instance.
		while (GameController.instance == null)
		{
			yield return null;
		}
		// Three more frames pass before WeaponManager is read; only then is its instance used.
		yield return null;
		yield return null;
		yield return null;
		while (WeaponManager.instance.testObjectWeaponPlayer == null)
		{
			yield return null;
		}
		// Scrolls the weapon list once and waits a frame before the scroll widget is hidden; step
		// 7 shows it again.
		ScrollEvents.Instance.Next();
		yield return null;
		
        scrollWeapon.SetActive(false);
	}
#endregion Старт уровня #####################################################

#region обучение
    /// <summary>
    /// The step index and the number in the method name don't match: the names skip values, and
    /// case 3 calls the "_04" method. Any new step has to be added to this switch to run.
    /// </summary>
    void Update () 
    {
        if (instance == null)
        {
            return;
        }

        switch (tutorialCurrentStep)
        {
            // Step 0 shows messages[0] for 2 seconds. CloseWindow can end it sooner.
            case 0:
                StepUpdate_00_WellcomeMessage();
                break;
            // Step 1 shows no message, so messageIdx stays at 1 for step 2.
            case 1:
                StepUpdate_01_SpawnCheckPoint();
                break;
            case 2:
                StepUpdate_02_MoveToCheckPointMessage();
                break;
            case 3:
                StepUpdate_04_AnotherCheckpointMessage();
                break;
            case 4:
                StepUpdate_06_JumpCheckpointMessage();
                break;
            case 5:
                StepUpdate_08_AimToEnemyMessage();
                break;
            case 6:
                StepUpdate_10_KillPointMessage();
                break;
            case 7:
                StepUpdate_11_WeaponSwipeMessage();
                break;
            case 8:
                StepUpdate_14_SummonPetMessage();
                break;
            case 9:
                StepUpdate_16_OrderToAttackMessage();
                break;
            case 10:
                StepUpdate_18_FinalMessage();
                break;
            case 11:
                StepUpdate_19_Exit();
                break;
        }
    }

    /// <summary>
    /// Завершение тренировки
    /// </summary>
    public void StepUpdate_19_Exit()
	{
        // запускаем арену
		Settings.isTutorialJustCompleted = true;
        // Saving this preference lets Settings.isGameTutorialDone report true on later loads, so
        // Start skips the tutorial from then on.
        ProtectedPrefs.SaveBool("IsGameTutotialDone", true);
		// Offline mode is switched off before loading level 1.
		PhotonNetwork.offlineMode = false;
		
        LevelLoader.LoadLevel(1, false);
    }
	
    /// <summary>
    /// Шаг обучения - приветствие
    /// </summary>
    public void StepUpdate_00_WellcomeMessage()
    {
        // A missing key means this is the first frame of the step. The Add creates it, so setup
        // runs only once per step.
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // ShowMessage shows messages[messageIdx] and then increments the index. Each step that
            // shows a message moves the index on by one.
            ShowMessage(messages[messageIdx], "Tutorial");
            timer = 2f;
        }

        // Counts down whole seconds of frame time. The step ends on the first frame the timer
        // reaches zero or below.
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            stepDone[tutorialCurrentStep] = true;
        }

        if (stepDone[tutorialCurrentStep])
        {
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Шаг обучения - создание первой точки назначения
    /// </summary>
    public void StepUpdate_01_SpawnCheckPoint()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // current holds the spawned marker so DestinationPointDone can destroy it when the
            // player reaches the point.
            current = Instantiate(prefabDestinationPoint, destinationPoints[0].transform.position, Quaternion.identity) as GameObject;
            destinationPoints[0].gameObject.SetActive(true);
            // The point stays up for at least this long, but the step ends by timer alone, whether
            // or not the point is reached.
            timer = 1f;
        }

        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            stepDone[tutorialCurrentStep] = true;
        }

        if (stepDone[tutorialCurrentStep])
        {
            tutorialCurrentStep++;
        }
    }
	
    /// <summary>
    /// Шаг обучения - показ динамического hint - руководства по перемещению
    /// </summary>
    public void StepUpdate_02_MoveToCheckPointMessage()
    {
        // Step 2 has no timer. It ends only when stepDone is set from outside, by
        // DestinationPointDone or CloseWindow.
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            ShowMessage(messages[messageIdx], "Tutorial");
            finger.SetActive(true);
            // The finger hint plays for 2 seconds. timer is reset because MoveFinger uses it as
            // its own animation clock.
            tutorTimer = 2f;
            timer = 0f;
        }


        // Once tutorTimer runs out, the finger is hidden every frame while the step waits.
        if (tutorTimer > 0f)
        {
            tutorTimer -= Time.deltaTime;
            MoveFinger();
        }
        else
        {
            finger.SetActive(false);
        }

        if (stepDone[tutorialCurrentStep])
        {
            finger.SetActive(false);
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Двигаем палец-подсказку при перемещении
    /// </summary>
    private void MoveFinger()
    {
        // One cycle lasts 1.5 s in three half-second parts: up, then left, then right from the
        // joystick position. For example, timer 0.7 is in the second part and moves the finger 0.2
        // units left.
        timer += Time.deltaTime;
        float k = 0.5f;

        if (timer < k)
        {
            finger.transform.position = joystickController.transform.position + Vector3.up * timer;
        }
        else if (timer < 2 * k)
        {
            finger.transform.position = joystickController.transform.position + Vector3.left * (timer - k);
        }
        else if (timer < 3 * k)
        {
            finger.transform.position = joystickController.transform.position + Vector3.right * (timer - 2 * k);
        }
        else
        {
            // Moving back by one full cycle keeps the remainder, so the animation loops without
            // drifting. The finger is not moved on this frame.
            timer -= (3f * k);
        }
    }
	
    /// <summary>
    /// Шаг обучения - расположение второй точки назначения
    /// </summary>
    public void StepUpdate_04_AnotherCheckpointMessage()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // Second point in sorted order, spawned like in step 1.
            current = Instantiate(prefabDestinationPoint, destinationPoints[1].transform.position, Quaternion.identity) as GameObject;
            destinationPoints[1].gameObject.SetActive(true);
            finger.SetActive(true);
            // tutorTimer is set again, but timer is not, so RotateFinger continues from whatever
            // value step 2 left.
            tutorTimer = 2f;
            ShowMessage(messages[messageIdx], "Tutorial");
        }

		if (tutorTimer > 0f)
        {
            tutorTimer -= Time.deltaTime;
            // Like step 2, this step ends only through DestinationPointDone or CloseWindow.
            RotateFinger();
        }
        else
        {
            finger.SetActive(false);
        }

        if (stepDone[tutorialCurrentStep])
        {
            finger.SetActive(false);
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Миркуем палец над контроллером, намекая на поворот камеры
    /// </summary>
    private void RotateFinger()
    {
        // timer is used here as an angle in degrees, growing by 300 per second, which is close to
        // one turn every 1.2 s.
        timer += Time.deltaTime * 300f;
        // Moves the finger in a circle of radius 0.1 around world point (0.9, -0.4, 0). The sin
        // and cos of the angle in radians give the circle; the result is scaled by 0.1. It does
        // not follow the joystick.
        finger.transform.position = new Vector3(Mathf.Sin(timer * Mathf.PI / 180) + 9f, Mathf.Cos(timer * Mathf.PI / 180) - 4f, 0f) * 0.1f;
    }

    /// <summary>
    /// Шаг обучения - расположение третьей точки назначения
    /// </summary>
    public void StepUpdate_06_JumpCheckpointMessage()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // Third point is spawned; this step also ends only when stepDone is set from outside.
            current = Instantiate(prefabDestinationPoint, destinationPoints[2].transform.position, Quaternion.identity) as GameObject;
            destinationPoints[2].gameObject.SetActive(true);
            arrow.SetActive(true);
            // The arrow is rotated 45 degrees and placed just up and to the left of the jump
            // button.
            arrow.transform.eulerAngles = new Vector3(0f, 0f, 45f);
            arrow.transform.position = buttonJump.transform.position + new Vector3(-0.1f, 0.1f, 0f);
            ShowMessage(messages[messageIdx], "Tutorial");
        }

        if (stepDone[tutorialCurrentStep])
        {
            arrow.SetActive(false);
            tutorialCurrentStep++;
        }
    }
	
    /// <summary>
    /// Шаг обучения - руководство по стрельбе, создание бота
    /// </summary>
    public void StepUpdate_08_AimToEnemyMessage()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // CreateTutorialBot puts the bot in current. Its destruction is what ends this step.
            CreateTutorialBot();
            buttonFire.SetActive(true);
            arrow.SetActive(true);
            arrow.transform.eulerAngles = new Vector3(0f, 0f, 45f);
            arrow.transform.position = buttonFire.transform.position + new Vector3(-0.1f, 0.1f, 0f);
            arrowRed.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            ShowMessage(messages[messageIdx], "Tutorial");
        }

        // A destroyed GameObject compares equal to null in Unity, so a killed bot ends the step on
        // the next frame.
        if (current == null)
        {
            // боты уничтожен игроком
            stepDone[tutorialCurrentStep] = true;
        }
        else
        {
            // вычисляем координату головы бота
            if (UICamera.mainCamera != null && RPG_Camera.instance != null)
            {
                // Takes the point 2.2 units above the bot's origin and changes it to screen
                // coordinates with the game camera.
                Vector3 scrBotHeadPosition = RPG_Camera.instance.cam.WorldToScreenPoint(current.transform.position + Vector3.up * 2.2f);
                // Turns the screen point back into world space with the UI camera, so the red
                // arrow can sit on the UI.
                scrBotHeadPosition = UICamera.mainCamera.ScreenToWorldPoint(scrBotHeadPosition);

                // A negative z here hides the red arrow. Otherwise the arrow is drawn at z = 0 on
                // the UI plane.
                if (scrBotHeadPosition.z >= 0f)
                {
                    arrowRed.transform.position = new Vector3(scrBotHeadPosition.x, scrBotHeadPosition.y, 0f);
                    arrowRed.SetActive(true);
                }
                else
                {
                    arrowRed.SetActive(false);
                }
            }
        }

        if (stepDone[tutorialCurrentStep])
        {
            arrowRed.SetActive(false);
            arrow.SetActive(false);
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Создание бота для убийства
    /// </summary>
    private void CreateTutorialBot()
    {
        // The bot is placed at the fourth sorted destination point. Both steps 5 and 9 call this,
        // and each call replaces current.
        current = Instantiate(botPrefab, destinationPoints[3].transform.position, Quaternion.identity) as GameObject;
        // Removing the input controller stops the bot from being driven by input. The motor flag
        // marks it as a tutorial bot.
        Destroy(current.GetComponent<CharacterInputController>());
        current.GetComponent<CharacterMotor>().isTutorialBot = true;

        // The bot is given player id 1.
        current.GetComponent<GameUnitInfo>().PlayerId = 1;
    }

    #region обучение - захват кнопок и кастомизация
    
    /// <summary>
    /// Шаг обучения - руководство по захвату первого убийства
    /// </summary>
    public void StepUpdate_10_KillPointMessage()
    {
        // показываем сообщение и счётчик убийств
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            ShowMessage(messages[messageIdx], "Tutorial");

            arrow.SetActive(true);
            // Rotated 180 degrees and placed 0.1 units below the kill counter label, so it points
            // at it.
            arrow.transform.eulerAngles = new Vector3(0f, 0f, 180f);
            arrow.transform.position = labelKillCount.transform.position + new Vector3(0f, -0.1f, 0f);
            // The message stays for 4 seconds unless CloseWindow ends the step sooner.
            timer = 4;
        }

        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            arrow.SetActive(false);
            stepDone[tutorialCurrentStep] = true;
        }

        if (stepDone[tutorialCurrentStep])
        {
            arrow.SetActive(false);
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Шаг обучения - руководство по смене оружия
    /// </summary>
    public void StepUpdate_11_WeaponSwipeMessage()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // The weapon scroll was hidden by SetPlayerWeapon and is shown again for this step.
            scrollWeapon.SetActive(true);
            // Cleared on setup, so only a swipe made during this step counts. Outside code has to
            // set it to true.
            isWeaponSwipe = false;
            ShowMessage(messages[messageIdx], "Tutorial");

            arrow.SetActive(true);
            arrow.transform.eulerAngles = new Vector3(0f, 0f, 90f);
            arrow.transform.position = scrollWeapon.transform.position + new Vector3(-0.2f, 0f, 0f);
        }

        if (isWeaponSwipe)
        {
            // сделан свайп оружия
            stepDone[tutorialCurrentStep] = true;
        }

        if (stepDone[tutorialCurrentStep])
        {
            arrow.SetActive(false);
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Шаг обучения - хвастовство
    /// </summary>
    public void StepUpdate_13_GreatJobMessage()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // Same timed pattern as the other message steps, with a 3 second timer.
            ShowMessage(messages[messageIdx], "Tutorial");

         	timer = 3f;
        }

        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            stepDone[tutorialCurrentStep] = true;
            arrow.SetActive(false);
        }

        if (stepDone[tutorialCurrentStep])
        {
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Шаг обучения - подсказка по вызову питомца
    /// </summary>
    public void StepUpdate_14_SummonPetMessage()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // The pet widget, hidden in Start, becomes available here.
            petChangeWidget.SetActive(true);

            arrow.SetActive(true);
            arrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            arrow.transform.position = new Vector3(0f, -0.7f, 0f);
            // The arrow's scale is changed here, and the later steps keep that smaller scale.
            arrow.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            ShowMessage(messages[messageIdx], "Tutorial");
        }
        // вызвали питомца
        if (GameController.playerPet != null && GameController.playerPet.photonView != null)
        {
            stepDone[tutorialCurrentStep] = true;
        }

        if (stepDone[tutorialCurrentStep])
        {
            arrow.SetActive(false);
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Шаг обучения - указываем питомцу на бота
    /// </summary>
    public void StepUpdate_16_OrderToAttackMessage()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            buttonPetAttack.SetActive(true);
            // Spawns a second bot into current at the same point as step 5.
            CreateTutorialBot();
            ShowMessage(messages[messageIdx], "Tutorial");
            arrow.SetActive(true);
            arrow.transform.eulerAngles = new Vector3(0f, 0f, 90f);
            arrow.transform.position = buttonPetAttack.transform.position + new Vector3(-0.15f, 0f, 0f);
            arrowRed.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            // Cleared so only an aggro given during this step counts. Outside code sets it when
            // the pet is ordered to attack.
            isPetAggro = false;
        }

        // Once the bot is gone, isPetAggro decides whether the pet's attack counts or the lesson
        // is repeated.
        if (current == null)
        {
            if (isPetAggro)
            {
                // питомец ударил ботов
                stepDone[tutorialCurrentStep] = true;
            }
            else
            {
                // питомец не в мел ударит - ошибка питомца, повторяем шаг
                stepDone.Remove(tutorialCurrentStep);

                // Step 9 showed messages[8], so messageIdx is 9. Taking two off makes it 7, so the
                // repeated step 8 shows messages[7] again, and then step 9 shows messages[8].
                messageIdx--;
                messageIdx--;
                tutorialCurrentStep--;
                // Both entries are removed, so steps 8 and 9 run their setup again. That means the
                // pet hint again and a new bot.
                stepDone.Remove(tutorialCurrentStep);
                // Returning here keeps the stepDone lookup below from using the key that was just
                // removed.
                return;
            }
        }
        else
        {
            if (UICamera.mainCamera != null && RPG_Camera.instance != null)
            {
                // вычисляем координату головы бота
                Vector3 scrBotHeadPosition = RPG_Camera.instance.cam.WorldToScreenPoint(current.transform.position + Vector3.up * 2.2f);
                scrBotHeadPosition = UICamera.mainCamera.ScreenToWorldPoint(scrBotHeadPosition);

                if (scrBotHeadPosition.z >= 0f)
                {
                    arrowRed.transform.position = new Vector3(scrBotHeadPosition.x, scrBotHeadPosition.y, 0f);
                    arrowRed.SetActive(true);
                }
                else
                {
                    arrowRed.SetActive(false);
                }
            }
        }

        if (stepDone[tutorialCurrentStep])
        {
            arrowRed.SetActive(false);
            arrow.SetActive(false);
            tutorialCurrentStep++;
        }
    }
    /// <summary>
    /// Шаг обучения - поздравление с завершением
    /// </summary>
    public void StepUpdate_18_FinalMessage()
    {
        if (!stepDone.ContainsKey(tutorialCurrentStep))
        {
            // инициализация шага
            stepDone.Add(tutorialCurrentStep, false);
            // The last message stays 5 seconds, unless CloseWindow ends it sooner. Step 11 then
            // loads the arena.
            ShowMessage(messages[messageIdx], "Tutorial");

            timer = 5f;
        }

        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            stepDone[tutorialCurrentStep] = true;
        }

        if (stepDone[tutorialCurrentStep])
        {
            tutorialCurrentStep++;
        }
    }

    /// <summary>
    /// Разовое очищение памяти после выполнения одного шага обучения
    /// </summary>
    public void DestinationPointDone()
    {
        // The indexer adds the key if it is missing, so this call cannot fail for lack of an
        // entry.
        stepDone[tutorialCurrentStep] = true;
        if (current != null)
        {
            // Destroys whatever current holds, the marker or a bot, so a later current == null
            // check sees it as gone.
            Destroy(current);
        }

        // Hides every destination point; the next step activates only the one it needs.
        for (int i = 0; i < destinationPoints.Length; i++)
        {
            destinationPoints[i].gameObject.SetActive(false);
        }
    }

    #endregion обучение - захват кнопок и кастомизация

	/// <summary>
    /// Демонстрация окна сообщения
    /// </summary>
	private void ShowMessage(string message, string sound)
    {
        // Alpha is set to 0 before the text changes, so the new message fades in instead of
        // appearing at once.
        tutorialWidget.gameObject.SetActive(true);
        tutorialWidget.alpha = 0f;
        tutorialMessageLabel.text = message.ToUpper();
        // The fade coroutine is started without a handle, so if messages overlap, more than one
        // fade can run at the same time.
        StartCoroutine(ShowWindowsWithDelay(0.5f));
        messageIdx++;
	}

	/// <summary>
	/// Fades the widget's alpha from 0 to 1 over timeLeft seconds of frame time.
	/// </summary>
	IEnumerator ShowWindowsWithDelay(float timeLeft)
    {
		float fadeTime = timeLeft;
		while (timeLeft > 0)
        {
			timeLeft -= Time.deltaTime;
			// alpha is the fraction of time used. For example, with a 0.5 s fade and 0.25 s left,
			// alpha is 1 - 0.5 = 0.5.
			tutorialWidget.alpha = Mathf.Clamp01(1f - timeLeft / fadeTime);
			yield return null;
		}
		// The loop stops on the last frame before alpha reaches 1, so full opacity is set here.
		tutorialWidget.alpha = 1f;
	}

    /// <summary>
    /// Закрытие окна сообщения по нажатию кнопки ya okay
    /// </summary>
	public void CloseWindow()
    {
        // Ends the current step whatever kind it is. Timed steps and the checkpoint steps both
        // move on the next frame.
        stepDone[tutorialCurrentStep] = true;
		tutorialWidget.gameObject.SetActive(false);
    }
#endregion обучение
}
