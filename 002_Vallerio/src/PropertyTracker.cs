/*
 * Defines the base for trackers that mirror one aspect of an asset for the property view, plus a
 * serializable pairing of a property item with its visibility. Subclasses report their kind
 * through type, receive the AssetStateMachine in StartTracking, and release their subscriptions in
 * StopTracking.
 */
using System.Collections.Generic;
using Vallerio.SpaceMaker;
using UnityEngine;

[System.Serializable]
public class PropertyVisibility
{
    public PropertyItemType type;
    public VisibilityState visibility;

    public PropertyVisibility(PropertyItemType item, VisibilityState visibility)
    {
        type = item;
        this.visibility = visibility;
    }
}

/// <summary>
/// Maintain track of property changes on an Asset
/// </summary>
public abstract class PropertyTracker : MonoBehaviour
{
    public List<PropertyVisibility> propertyItems = new List<PropertyVisibility>();
    /// <summary>
    /// This stays false unless a subclass sets it; AnimationTracker sets it true in Awake.
    /// </summary>
    protected bool isRemovable = false;
    protected AssetStateMachine stateMachine;
    public bool IsRemovable => isRemovable;

    public abstract TrackerType type { get; }

    public void AddPropertyItem(PropertyVisibility propertyItem)
    {
        propertyItems.Add(propertyItem);
    }

    public virtual void StartTracking(AssetStateMachine stateMachine)
    {
        // Subclasses call this first, so stateMachine is set before their own setup runs.
        this.stateMachine = stateMachine;
    }

    public abstract void StopTracking();

    protected virtual void Awake()
    {
    }

    public virtual void DestroyTracker()
    {
    }
}
