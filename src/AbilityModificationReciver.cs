/*
 * Keeps a list of ability modifications that callers add, remove or clear. Null arguments, and
 * calls made before the list exists or while it is empty, return early.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityModificationReciver : MonoBehaviour {
    public float SpeedEffect;
    List< AbilityModification > list;

    public void Add( AbilityModification a ){
        if( a == null )
            return;
        // The list is created only on the first non-null Add, so Remove and Clear have to allow
        // for it still being null.
        if( list == null )
            list = new List< AbilityModification >();
        list.Add( a );
    }

    public void Remove( AbilityModification a ){
        if( a == null || list == null || list.Count == 0 )
            return;
        list.Remove( a );
    }

    public void Clear(){
        if( list == null || list.Count == 0  )
            return;
        list.Clear();
    }

    void RecalcSpeedEffect(){
    }
}
