using System;

[Serializable]
public class PetInfo
{
	public string namePet;
	public string pathToPet;
	public string unitName;
	public TypeMON typePet;
	public float timeSummon;
	public int maxHitPoints;
	/// <summary>
	/// Current value; Reset refills it to maxHitPoints.
	/// </summary>
	public int hitPoints;
	public int armorPoints;
	public float mobility;
	public float speedAttack;
	public float height;
	public int lifeCount;

	public UISlider indicatorHP;
	public UISprite petActiveSprite;

	// a new battle life: full hit points and one revival
	public void Reset()
	{
		hitPoints = maxHitPoints;
		lifeCount = 1;
	}
}
