using UnityEngine;

/// <summary>
/// Контроллер джойстика для Unity3
/// </summary>
public partial class JoystickController : MonoBehaviour 
{
    #region Singleton
    // единичный экземпляр класса
    public static JoystickController instance;
    // вектор данных
    public Vector2 Value;
    // Id текущего пальца
    public int FingerId;
	#endregion Singleton

    #region cache variables
    // радиус внешней сферы
    private float outerRadius;
    // квадрат длины радиуса внешней сферы
    private float sqrOuterRadius;

    // центр внешней сферы
    private Vector2 InitialPosition;
    // центр внутренней сферы
    private Vector2 InnerSpritePosition;
    #endregion

    #region unity methods

    // Use this for initialization
    void Start () 
    {
        instance = this;

        outerRadius = OuterSprite.localSize.x * 0.5f;
        sqrOuterRadius = outerRadius * outerRadius;
        FingerId = -1;
	}
	
	// Update is called once per frame
	void Update () 
    {
        CheeckTouches();
        CheckInnerSprite();
	}
    #endregion unity methods

    #region operating methods

    /// <summary>
    /// Перерасчитывание центральной позиции контроллера
    /// </summary>
    private void RecalculateJoystickPosition()
    {
        InitialPosition = UICamera.mainCamera.WorldToScreenPoint(OuterSprite.transform.position);
    }


#region checkout pressed finger

    void CheeckTouches () 
    {
        Touch[] touches = Input.touches;
        CheckFinger(touches);

        if (FingerId >= 0)
        {
            float mySqrMag = (InnerSpritePosition - InitialPosition).sqrMagnitude;

            if (mySqrMag > sqrOuterRadius)
            {
                // линия центр внутреннего спрайта - палец
                Vector2 newDirization = (InnerSpritePosition - InitialPosition).normalized;

                // центр внутреннего спрайта встаёт на пересечение с внешней сферой
                InnerSpritePosition = InitialPosition + newDirization * outerRadius;
            }

            // Отсылаем данные в вершину скрипта
            Value = (InnerSpritePosition - InitialPosition).normalized;
        }
        else
        {
            Value = Vector2.zero;
        }
    }

#endregion checkout pressed finger

#region helpers methods

    private void CheckInnerSprite()
    {
        if (FingerId < 0 && InnerSprite.enabled)
        {
            OuterSprite.enabled = false;
            InnerSprite.enabled = false;
            return;
        }
        else if (FingerId >= 0 && !InnerSprite.enabled)
        {
            OuterSprite.enabled = true;
            InnerSprite.enabled = true;
        }
        CalcInnerSpritePosition();
    }

    /// <summary>
    /// Перенос внутреннего спрайта в экранную позицию пальца
    /// </summary>
    private void CalcInnerSpritePosition()
    {
        if (InnerSprite.enabled) 
        {
            InnerSprite.transform.position = UICamera.mainCamera.ScreenToWorldPoint(InnerSpritePosition);
        }
    }


#region move inner sprite

    /// <summary>
    /// Проверяем нажат ли палец и передвигаем внутреннюю сферу
    /// </summary>
    /// <param name="touches"></param>
    private void CheckFinger(Touch[] touches)
    {
        if (FingerId < 0)
        {
            for (int i = 0; i < touches.Length; ++i)
            {
                if (touches[i].phase == TouchPhase.Began || touches[i].phase == TouchPhase.Moved || touches[i].phase == TouchPhase.Stationary)
                {
                    Vector2 tempPos = touches[i].position;

                    // левая область экрана
                    if (tempPos.x < Screen.width * 0.33f && tempPos.y < Screen.height * 0.5f)
                    {
                        transform.position = UICamera.mainCamera.ScreenToWorldPoint(tempPos);
                        RecalculateJoystickPosition();
                    }

                    if ((tempPos - InitialPosition).sqrMagnitude <= sqrOuterRadius)
                    {
                        FingerId = touches[i].fingerId;
                        InnerSpritePosition = tempPos;

                        GameWindow.AddFinger(FingerId);
                        return;
                    }
                }
            }
        }
        else
        {
            // проверяем зажат ли текущий палец
            for (int i = 0; i < touches.Length; ++i)
            {
                if (touches[i].phase == TouchPhase.Began || touches[i].phase == TouchPhase.Moved || touches[i].phase == TouchPhase.Stationary)
                {
                    if (touches[i].fingerId == FingerId)
                    {
                        InnerSpritePosition = touches[i].position;
                        return;
                    }
                }
            }
            GameWindow.RemoveFinger(FingerId);
            FingerId = -1;
        }
    }
#endregion move inner sprite

#endregion helpers methods

#endregion operating methods
}
