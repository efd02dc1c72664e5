/*
 * A detail page that shows only its title and a one-entry path bar. Configuration must supply the
 * resource before Start reads its title and tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class DashboardDetailView : DetailView
{
    [Header("Child MonoBehaviour")]
    private DetailViewResource detailViewResource;

    void Start()
    {
        var title = detailViewResource.title;
        var tag = detailViewResource.tag;

        SetViewConfig(0, title);
        ProjectPathView.Configuraion(new List<DetailView>() { this }, tag);
    }


    void Update()
    {

    }

    public void Configuration(DetailViewResource detailViewResource)
    {
        this.detailViewResource = detailViewResource;
    }
}
