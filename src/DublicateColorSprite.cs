using UnityEngine;

public partial class DublicateColorSprite : MonoBehaviour
{
    void OnEnable()
    {
        this.aok = base.GetComponent<UIWidget>();
        this.LateUpdate();
    }

    void LateUpdate()
    {
        if (this.dublicateColorWidget != null)
        {
            this.aok.color = this.dublicateColorWidget.color;
        }
    }
}
