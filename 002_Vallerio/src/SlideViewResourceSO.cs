/*
 * Asset listing slide-view prefabs by EditType; InstantiateSlideViews creates each one inactive
 * under a given parent and names it after its resource.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SlideViewResource
{
    public EditType type;
    public string name;
    public GameObject slideViewPrefab;
}

[CreateAssetMenu(fileName = "SlideViewResourceSO", menuName = "ScriptableObjects/SlideViewResourceSO")]
public class SlideViewResourceSO : ScriptableObject
{
    [SerializeField]
    private List<SlideViewResource> resources;

    public List<GameObject> slideViews = new List<GameObject>();

    public List<GameObject> InstantiateSlideViews(Transform parentView)
    {
        // The list is not cleared first, so a second call appends a second set of views.
        resources.ForEach((SlideViewResource resource) =>
        {
            var go = Instantiate(resource.slideViewPrefab, parentView);
            go.name = resource.name;
            go.SetActive(false);

            slideViews.Add(go);
        });

        return slideViews;
    }
}
