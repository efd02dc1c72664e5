/*
 * Persists StudioResourceLocalMeta as JSON in a single file. Awake builds a file name from the
 * network domain setting when none is set, then CreateDirectory derives the path. Save and Load
 * both use that path, and Load returns null on any read or parse failure so callers can start with
 * empty data.
 */
using System;
using System.IO;
using Vallerio.SpaceMaker.Authoring;
using Unity.VisualScripting;
using UnityEngine;

public class StudioResourceJSONConverter : MonoBehaviour
{
    [SerializeField]
    private NetworkProviderSO networkProviderSO;
    
    [SerializeField]
    private string fileName;
    
    [SerializeField]
    private string saveFilePath;
    
    private void Awake()
    {
        if (string.IsNullOrEmpty(fileName))
        {
            fileName = $"{networkProviderSO.DomainEnvType}_UploadResource";
        }
        
        CreateDirectory();
    }

    private void CreateDirectory()
    {
        // A path set in the Inspector is kept as is, and no directory is created for it; otherwise
        // the default is <persistentDataPath>/studioResourceMeta/<fileName>.json.
        if (string.IsNullOrEmpty(saveFilePath))
        {
            var directoryPath = Path.Combine(Application.persistentDataPath, "studioResourceMeta");
            saveFilePath = Path.Combine(directoryPath, fileName + ".json");
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }
    }

    public void Save(StudioResourceLocalMeta meta)
    {
        CreateDirectory();
        var json = JsonUtility.ToJson(meta);
        File.WriteAllText(saveFilePath, json);
    }

    public void OpenSavedDirectory()
    {
    }

    public StudioResourceLocalMeta Load()
    {
        try
        {
            return JsonUtility.FromJson<StudioResourceLocalMeta>(File.ReadAllText(saveFilePath));
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
            return null;
        }
    }
}
