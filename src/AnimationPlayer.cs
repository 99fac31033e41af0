using UnityEngine;

/// <summary>
/// Drives the death animation on the assigned Animator; AnimatorController must be set before
/// Start.
/// </summary>
public class AnimationPlayer : MonoBehaviour 
{
    public static string deathAnim = "Base Layer.Death";

    public Animator AnimatorController;
    // флаг: игрок мёртв
    private bool isDead;

    #region Unity event methods

    // Use this for initialization
    void Start ()
    {
        AnimatorController.SetInteger("ActionId", 1);
	}
    #endregion

    /// <summary>
    /// Проверка смерти
    /// </summary>
    public void CheckDeath()
    {
        // Toggles the state: a live player dies, a dead one is revived.
        if (!isDead)
        {
            Death();
        }
        else
        {
            NoDeath();
        }
    }

    /// <summary>
    /// Запуск анимации смерти
    /// </summary>
    public void Death()
    {
        this.isDead = true;
        // The duration is a fraction of the state's length, not seconds: 0.1 blends over a tenth
        // of the Death clip.
        AnimatorController.CrossFade(deathAnim, 0.1f);
        AnimatorController.SetBool("IsDeath", true); 
    }

    /// <summary>
    /// Возврат из состояния смерти
    /// </summary>
    public void NoDeath()
    {
        this.isDead = false;
        AnimatorController.SetBool("IsDeath", false);
        AnimatorController.SetInteger("ActionId", 1);
    }
}
