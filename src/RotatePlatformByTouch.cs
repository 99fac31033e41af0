/*
 * Turns a horizontal drag inside this UI widget's screen rectangle into Y rotation of a platform
 * chosen by rotateObjectType. Start computes the rectangle after a short delay. Each frame, Update
 * reads the first touch, and Rotate applies the change and remembers the turned transform. When no
 * drag is tracked, signalled by prevPos being zero, UpdateToZeroPosition eases that transform back
 * to 0 degrees.
 */
using UnityEngine;
using System.Collections;

public class RotatePlatformByTouch : MonoBehaviour {
	
	public RotateObjectTypes	rotateObjectType;
	
	float minX;
	float maxX;
	float minY;
	float maxY;
	
	Vector2 prevPos;
	
	Transform activeObjectTransform;
	
	IEnumerator Start()
	{
		prevPos = Vector2.zero;
		
		// The camera projection is read only after this delay. Until then the bounds stay at zero.
		yield return new WaitForSeconds(0.15f);
		
		UIWidget widget = GetComponent<UIWidget>();	
		Vector3 wndScreen = UICamera.currentCamera.WorldToScreenPoint(transform.position);

		// The rectangle is the widget's center on screen plus or minus half its size. A center of
		// (400, 300) with size 200x100 gives x 300–500 and y 250–350.
		minX = wndScreen.x - widget.localSize.x/2;
		minY = wndScreen.y - widget.localSize.y/2;
		maxX = wndScreen.x + widget.localSize.x/2;
		maxY = wndScreen.y + widget.localSize.y/2;
	}
	
	void Update()
	{
		UpdateTouches();
		// With no active drag, the last rotated object eases back to its default angle.
		if(prevPos == Vector2.zero)
		{
			UpdateToZeroPosition();
		}
	}
	
	void UpdateToZeroPosition()
	{
		if(activeObjectTransform == null)
		{
			return;
		}
		
		// At 60 fps, t is about 0.167, so an object at 90 degrees moves to about 75 degrees in one
		// frame.
		float degreesP = Mathf.LerpAngle(activeObjectTransform.eulerAngles.y, 0.0f, 10.0f * Time.deltaTime);		
		activeObjectTransform.eulerAngles = new Vector3(0f, degreesP, 0f);
	}
	
	void UpdateMouse()
	{
		if (!Input.GetMouseButton(0))
		{
			prevPos = Vector2.zero;
			return;
		}
		
		if( !(Input.mousePosition.x >= minX && Input.mousePosition.x <= maxX && 
				Input.mousePosition.y >= minY && Input.mousePosition.y <= maxY) )
		{
			prevPos = Vector2.zero;
			return;
		}
		
		if(prevPos == Vector2.zero)
		{
			prevPos = Input.mousePosition;
		}
		
		float xOffcet = Input.mousePosition.x - prevPos.x;
		prevPos = Input.mousePosition;
			
		Rotate( -2.0f*xOffcet );
	}
	
	void UpdateTouches()
	{
		if (Input.touchCount == 0) {
			prevPos = Vector2.zero;
			return;
		}
		
		if( !( Input.touches[0].position.x >= minX && Input.touches[0].position.x <= maxX && 
				  Input.touches[0].position.y >= minY && Input.touches[0].position.y <= maxY) )
		{
			prevPos = Vector2.zero;
			return;
		}
		
		
		
		// Began only records the start point, and Moved rotates. Any other phase keeps prevPos, so
		// a resting finger does not trigger the ease-back.
		switch(Input.touches[0].phase)
		{
			case TouchPhase.Began:
			prevPos = Input.touches[0].position;
			break;

			case TouchPhase.Moved:
	 
			if (prevPos == Vector2.zero)
			{
				prevPos = Input.touches[0].position;
			}
			
			float xOffcet = Input.touches[0].position.x - prevPos.x;
			prevPos = Input.touches[0].position;
			
			// Dragging 10 pixels to the right turns the platform by -20 degrees.
			Rotate( -2.0f*xOffcet );
			break;
		}
	}
	
	private void Rotate(float x)
	{
		switch(rotateObjectType)
		{
			case RotateObjectTypes.PetPlatform:
				for(int i = 0; i < MainMenuController.instance.petPlatforms.Length; i++)
				{
					// Only the platform whose index is 0 turns, and it becomes the transform that
					// later eases back.
					if(MainMenuController.instance.petPlatforms[i].index == 0)
					{
						MainMenuController.instance.petPlatforms[i].transform.eulerAngles += new Vector3(0f, x, 0f);
						activeObjectTransform = MainMenuController.instance.petPlatforms[i].transform;
						break;
					}
				}
				break;
				
			case RotateObjectTypes.PlayerPlatform:
				MainMenuController.instance.playerPlatform.transform.eulerAngles += new Vector3(0f, x, 0f);
				activeObjectTransform = MainMenuController.instance.playerPlatform.transform;
				break;

			case RotateObjectTypes.WeaponPlatform:				
				PlatformWeapon.instance.transform.eulerAngles += new Vector3(0f, x, 0f);
				activeObjectTransform = PlatformWeapon.instance.transform;
				break;
		}
	}
}
