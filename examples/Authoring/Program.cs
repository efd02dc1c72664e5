// Example: the host's part for the 001 authoring library, as a content player does it. A page built in code is saved
// with ContentStudioExporter and loaded back with ContentStudioImporter in a scene the Player fills; the host hands in
// its callbacks, then the link and the check item are clicked through the event system.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vallerio;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker.Graphics;

public static class Program
{
    static GameObject Ui(string name, GameObject parent)
    {
        var go = new GameObject(name, typeof(UnityEngine.RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static void Main()
    {
        System.Threading.SynchronizationContext.SetSynchronizationContext(Host.Context);
        // The host's scene: one object with the exporter and the importer, their service manager and camera filled.
        Player.Scenes["Host"] = new[] { "ContentStudioExporter+ContentStudioImporter" };
        using var player = new Player();
        player.Load("Host");
        var host = player.Find("ContentStudioExporter");

        // The page: a figure (a placed asset), a button with a link, a check-sheet item.
        var page = Ui("Page", host);
        var figure = Ui("Figure", page);
        figure.AddComponent<TriangleGraphics>().color = Color.red;
        figure.AddComponent<ExportHelper>().SetAssetType(AssetType.Triangle);
        Ui("Link", page).AddComponent<Button>().gameObject.AddComponent<UrlAction>().Url = "https://example.test/manual";
        var check = Ui("Check", page).AddComponent<CheckSheetItemAction>();
        check.InputField = Ui("Input", check.gameObject).AddComponent<TMP_InputField>();
        check.SetTextAtCheckSheet(new CheckSheetResponseItem { id = 7, name = "Helmet on" });
        player.Frames(1);

        var path = Path.Combine(Path.GetTempPath(), "authoring-example.xml");
        Host.Await(host.GetComponent<ContentStudioExporter>().SaveToAsset(RxJob.Build(), page, path, "example", AuthoringVersionHelper.version).AsTask());
        UnityEngine.Object.Destroy(page);
        player.Frames(1);
        Console.WriteLine("saved " + path);

        // The host's callbacks: the importer's load events, the link's and the check item's actions.
        var importer = host.GetComponent<ContentStudioImporter>();
        importer.nodeLoadEvent.AddListener((node, by) => Console.WriteLine("node loaded: " + node.name));
        importer.assetLoadEvent.AddListener((node, by) => Console.WriteLine("asset loaded: " + node.name));
        var loaded = Host.Await(importer.LoadToAssetAsync(host, path).AsTask());
        loaded.GetComponentInChildren<UrlAction>().ExternalAction = url => Console.WriteLine("link clicked: " + url);
        loaded.GetComponentInChildren<CheckSheetItemAction>().ExecuteAction = id => Console.WriteLine("check item clicked: " + id);

        player.Run("click ContentStudioExporter/Page/Link");
        player.Run("click ContentStudioExporter/Page/Check");
        Console.Write(player.Show("ContentStudioExporter/Page"));
    }
}
