/*
 * Copies a linked widget's color onto this object's UIWidget on enable and every LateUpdate, while
 * one is linked.
 */
using UnityEngine;

public partial class DublicateColorSprite : MonoBehaviour
{
    void OnEnable()
    {
        this.widget = base.GetComponent<UIWidget>();
        this.LateUpdate();
    }

    void LateUpdate()
    {
        if (this.dublicateColorWidget != null)
        {
            this.widget.color = this.dublicateColorWidget.color;
        }
    }
}
