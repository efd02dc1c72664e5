/*
 * Contract for items that find or create a root, build a GameObject and its UI, save, and destroy
 * the GameObject.
 */
using UnityEngine;

public interface ICustomizableItem
{
    GameObject FindOrCreateRoot();
    void CreateItemGO();
    void CreateUI(Transform slideRoot, Transform optionsRoot);
    void Save();
    void DestroyItemGO();
}
