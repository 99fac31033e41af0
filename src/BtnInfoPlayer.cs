/*
 * Writes idElo, name and kill count as text into the row's three labels.
 */
using UnityEngine;

public partial class BtnInfoPlayer : MonoBehaviour
{
    public void UpdateLabel(int idElo, string name, int kills)
    {
        lbNom.text = idElo.ToString();
        lbName.text = name;
        lbKill.text = kills.ToString();
    }
}
