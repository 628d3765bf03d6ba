/*
 * Keeps one texture per item name, cached in memory and stored as PNG bytes in an .img file under
 * the persistent data path. GetTexture checks the cache first and falls back to disk. AddDrawing
 * updates the cache and writes the file, and raises StorageException when the write throws.
 */
using CyreVex.Utilities;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using CyreVex;
using Logger = CyreVex.Logger;

public class DrawingData : SingletonMonoBehavior<DrawingData>
{
    public BasicEvent StorageException;

    Dictionary<string, Texture2D> drawings = new Dictionary<string, Texture2D>();

    public Texture2D GetTexture(string itemName) {
        if (!drawings.ContainsKey(itemName)) {
            var texture = GetLocalDrawing(itemName);
            // A missing file is not cached, so a later call looks on disk again.
            if (texture != null) {
                drawings.Add(itemName, texture);
            }
            return texture;
        }
        return drawings[itemName];
    }

    /// <summary>
    /// Checks only the in-memory cache, so a drawing that exists on disk but was never loaded
    /// reports false.
    /// </summary>
    public bool ContainDrawingItem(string itemName) {
        return drawings.ContainsKey(itemName);
    }

    public void AddDrawing(string itemName, Texture2D texture) {
        if (drawings.ContainsKey(itemName)) {
            drawings[itemName] = texture;
        } else {
            drawings.Add(itemName, texture);
        }
        SaveLocalDrawing(itemName, texture);
    }

    Texture2D GetLocalDrawing(string itemName) {
        string dataPath = Path.Combine(Application.persistentDataPath, itemName + ".img");
        if (File.Exists(dataPath)) {
            var binary = File.ReadAllBytes(dataPath);
            // LoadImage resizes this 1×1 placeholder to the decoded image's size.
            var texture = new Texture2D(1,1);
            texture.LoadImage(binary);
            return texture;
        }
        return null;
    }

    void SaveLocalDrawing(string itemName, Texture2D texture) {
        string dataPath = Path.Combine(Application.persistentDataPath, itemName + ".img");
        if (File.Exists(dataPath)) { 
            File.Delete(dataPath);
        }

        try { 
            File.WriteAllBytes(dataPath, texture.EncodeToPNG());
        }catch(Exception e) {
            Logger.Error(e.Message, "[CyreVex][Save-Drawing]");
            StorageException.Raise();
        }
    }
}
