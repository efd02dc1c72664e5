/*
 * Serializable list of UI rects that QuickGuideSO passes to the guide view for one guide step.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GuideTargetArea
{
    public List<RectTransform> targetUIs = new();

    public GuideTargetArea(List<RectTransform> targetUIs)
    {
        this.targetUIs = targetUIs;
    }
}
