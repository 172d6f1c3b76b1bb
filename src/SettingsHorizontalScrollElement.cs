/*
 * Base type for settings pages. Both hooks do nothing unless a page overrides them.
 */
using UnityEngine;

public class SettingsHorizontalScrollElement : ScrollListElement
{
    public bool hasVecticalList = false;
    
    public override void Clicked()
    {

    }

    public virtual void PassTouchToVertical(Touch touch)
    {
        
    }
}
