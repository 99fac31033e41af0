/*
 * Shows the stats of the pet currently selected in WindowShopGun. Update polls that selection
 * every frame and calls UpdateInfo only when it differs from the cached curProdObject. OnEnable
 * refreshes at once, and OnDisable blanks the labels. UpdateInfo reads the pet from the selected
 * item's prefabInstance, briefly instantiates its first weapon prefab to read damage values, then
 * destroys that copy.
 */
using UnityEngine;

public partial class PetUpgradeWidget : MonoBehaviour 
{
	ProductItem curProdObject;

	void OnEnable()
	{
		UpdateInfo();
	}
	
	void OnDisable()
	{
		labelPetName.text 	= string.Empty;
		labelType.text		= string.Empty;
		labelHealth.text	= string.Empty;
		labelDamage.text	= string.Empty;
		labelMobility.text	= string.Empty;
	}

	void Update()
	{
		if(WindowShopGun.instance == null || WindowShopGun.instance.chooseProductItem == null)
		{
			return;
		}
		
		if(WindowShopGun.instance.chooseProductItem != curProdObject)
		{
			UpdateInfo();
		}
	}
	
	void UpdateInfo()
	{
		if(WindowShopGun.instance == null || WindowShopGun.instance.chooseProductItem == null)
		{
			return;
		}
		
		curProdObject = WindowShopGun.instance.chooseProductItem;
		
		BaseMOBMotor baseMOBMotor = curProdObject.prefabInstance.GetComponent<BaseMOBMotor>();
		
		if(baseMOBMotor == null)
		{
			return;
		}
		
		// The first weapon prefab is instantiated so its Weapon component, upgradeLevel and
		// ability config can be read. The copy is destroyed at the end of this method.
		Weapon weaponDrone = ((GameObject) Instantiate ( baseMOBMotor.weapons[0].weaponPref.gameObject )).GetComponent<Weapon>();
		
		if(weaponDrone == null)
		{
			return;
		}
		
		labelPetName.text = curProdObject.titleName;
		
		int dmgMin = 0;
		int dmgMax = 0;
		
		// Passed to GetValueKf as its third argument. It is 1 by default and 0 when
		// ShopController's purchase check on its chosen product passes.
		int addLevel = 1;
		
		if(ShopController.instance.VerificationBuyProductItem(ShopController.instance.chooseProdObj)){
			addLevel = 0;
		}
		
		if(weaponDrone.howUse == HowUseWeapon.SendProjectile)
		{
			float kf = AbilityModification.GetValueKf(weaponDrone.baseWeaponOption.arrConfigAbility[0],weaponDrone.upgradeLevel,addLevel);
			// Both ends of the range scale by the same factor and round to the nearest integer.
			// For example, min 10 and max 13 with kf 1.5 give 15 and 20, because 19.5 rounds to
			// the even 20.
			dmgMin = Mathf.RoundToInt(weaponDrone.baseWeaponOption.arrConfigAbility[0].minValue * kf);
			dmgMax = Mathf.RoundToInt(weaponDrone.baseWeaponOption.arrConfigAbility[0].maxValue * kf);
		}
		else
		{
			float kf = AbilityModification.GetValueKf(weaponDrone.melleWeaponOption.baseWeaponOption.arrConfigAbility[0],weaponDrone.upgradeLevel,addLevel);
			dmgMin = Mathf.RoundToInt(weaponDrone.melleWeaponOption.baseWeaponOption.arrConfigAbility[0].minValue * kf);
			dmgMax = Mathf.RoundToInt(weaponDrone.melleWeaponOption.baseWeaponOption.arrConfigAbility[0].maxValue * kf);
		}
		
		labelDamage.text  = "DAMAGE: " + dmgMin.ToString() + "-" + dmgMax.ToString();
		labelHealth.text = "HEALTH: " + curProdObject.prefabInstance.GetComponent<GameUnitInfo>().maxHitPoints.ToString();
		// The combat class enum value is used directly as an index into the name table.
		labelType.text = "TYPE: " + BaseStoredItem.combatClassNames[(int)baseMOBMotor.typeMON];
		
		int mobilityValue = 0;
		// Only these three classes get a mobility value; any other class shows 0.
		switch(baseMOBMotor.typeMON)
		{
		case TypeMON.CloseDD:
			mobilityValue = GameUnitInfo.CalcLevelParams((int)PetManager.instance.sCloseDD.mobility,baseMOBMotor.startLevel);
			break;
		case TypeMON.RangeDD:
			mobilityValue = GameUnitInfo.CalcLevelParams((int)PetManager.instance.sRangeDD.mobility,baseMOBMotor.startLevel);
			break;
		case TypeMON.Tank:
			mobilityValue = GameUnitInfo.CalcLevelParams((int)PetManager.instance.sTank.mobility,baseMOBMotor.startLevel);
			break;
		}
		labelMobility.text = "MOBILITY: " + mobilityValue.ToString();
		
		CheckBuyButtonState();
		
		Destroy(weaponDrone.gameObject);
	}
	
	public void CheckBuyButtonState()
	{
	}
	
	public void OnBtnBuyOrUpgrade()
	{
		ShopController.instance.BuyChooseProductItem();
		CheckBuyButtonState();
	}
}
