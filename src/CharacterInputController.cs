/*
 * Reads the owning player's input each frame and forwards it to a CharacterMotor. The joystick
 * value becomes horizontal movement, Space jumps, and keys 0, 9 and 8 issue pet commands. One
 * tracked touch finger's movement between frames becomes rotation. Non-owners destroy the
 * component in Start.
 */
using UnityEngine;

public class CharacterInputController : Photon.MonoBehaviour {
	
	public CharacterMotor aMotor;
	/// <summary>
	/// -1 when no finger is tracked.
	/// </summary>
	private int moveFingerId = -1;
	private Vector2 newPos;
	private Vector2 lastPos;
	
	// Use this for initialization
	void Start () {
		
		if (!photonView.isMine)
		{
			Destroy(this);
			return;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!photonView.isMine)
		{
			return;
		}
		
		UpdateTouches();

		CheckPetKeys();

		if (JoystickController.instance != null)
		{
			aMotor.HorizontalMove = JoystickController.instance.Value;
		}
		
		if (Input.GetKeyDown(KeyCode.Space))
		{
			Jump();
		}
		// Rotation is lastPos - newPos scaled by 0.3: a finger moving +10 px along x gives (-3,
		// 0). Without a tracked moving finger, both positions match and the delta is zero.
		aMotor.DeltaRotation = (lastPos - newPos) * 0.3f;
	}
	
	private void CheckPetKeys()
	{
		if (Input.GetKeyDown(KeyCode.Alpha0)
		    )
		{
			GameController.player.characterMotor.CreateMON();
		}

		if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			GameController.player.characterMotor.SetMONDefensiveMode();
		}

		// Key 8 picks offensive mode only when enemy pets exist, and defensive mode otherwise.
		if (Input.GetKeyDown(KeyCode.Alpha8))
		{
			if (GameController.enemyPokemonGameUnits.Count > 0)
			{
				GameController.player.characterMotor.SetMONOffensiveMode();
			}
			else
			{
				GameController.player.characterMotor.SetMONDefensiveMode();
			}
		}
	}
	
	public void Fire()
	{
		aMotor.Fire();
	}
	
	private void UpdateTouches()
	{
		Touch[] touches = Input.touches;
		lastPos = newPos;
		CheckFinger(touches);
	}
	
	/// <summary>
	/// When free, this claims the first active touch that GameWindow does not mark busy and sets
	/// both positions to it, so the first frame gives no rotation. When tracking, it follows the
	/// same finger and drops tracking once that finger ends or becomes busy.
	/// </summary>
	private void CheckFinger(Touch[] touches)
	{
		if(moveFingerId < 0)
		{
			for(int i=0; i < touches.Length; i++)
			{
				if(touches[i].phase == TouchPhase.Began
				   || touches[i].phase == TouchPhase.Stationary
				   || touches[i].phase == TouchPhase.Moved)
				{
					Vector2 touchPos = touches[i].position;
					if (!GameWindow.IsFingerBusy(touches[i].fingerId))
					{
						moveFingerId = touches[i].fingerId;
						
						newPos = touchPos;
						lastPos = newPos;
						return;
					}
				}
			}
		}
		else
		{
			for(int i=0; i < touches.Length; i++)
			{
				if(touches[i].phase == TouchPhase.Began
				   || touches[i].phase == TouchPhase.Stationary
				   || touches[i].phase == TouchPhase.Moved)
				{
					if (touches[i].fingerId == moveFingerId)
					{
						if (!GameWindow.IsFingerBusy(moveFingerId))
						{
							newPos = touches[i].position;
							
							return;
						}
					}
				}
			}
			moveFingerId = -1;
		}
	}
	
	public void Jump()
	{
		aMotor.Jump();
	}
}
