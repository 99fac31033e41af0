using System;
using UnityEngine;

/// <summary>
/// Работа с музыкой
/// </summary>
public class BtnMusic : MonoBehaviour 
{
    public ToggleButton curTgBtn;
	public static event Action checkMusic;

    // Use this for initialization
    void Start () 
    {
		// выводим тру или фолс по умолчанию
		curTgBtn.isChecked = Settings.isMusicOn;
		Debug.Log("BtnMusic = " + curTgBtn.isChecked);
	}

    /// <summary>
    /// Метод принятия музыки
    /// </summary>
    public void CheckActive()
    {
		if (curTgBtn!= null)
		{
			curTgBtn.isChecked = true;
			
			Settings.isMusicOn = curTgBtn.isChecked;
			Music();
		}
    }
		

    /// <summary>
    /// Метод деактивации музыки 
    /// </summary>
    public void CheckDeactive() 
    {
		if (curTgBtn!= null)
		{
			curTgBtn.isChecked = false;
			
			Settings.isMusicOn = curTgBtn.isChecked;
			Music();
		}
    }

	// оповещение о смене состояния музыки
    public void Music()
	{
		if (checkMusic != null)
		{
			checkMusic();
		}
	}
}
