/*
 * Static helpers used across the program: binary save files under the persistent data path,
 * loading text, data and asset bundles from streaming assets, building UnityWebRequests and
 * downloading textures. It also covers list swapping, time formatting, child object cleanup and
 * small vector math. The coroutine loaders pass results to a callback once the request completes
 * and log failures instead of throwing. SaveFile logs its errors, while LoadFile and
 * LoadFileFullPath let exceptions reach the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
namespace CyreVex
{
    public static class Utils
    {
        public static bool IsSaveFileExist(string fileName)
        {
            string dataPath = Path.Combine(Application.persistentDataPath, fileName);
            return File.Exists(dataPath);
        }
        /// <summary>
        /// Returns false both when the file is absent and when deletion throws (the message is
        /// logged); returns true only after a successful delete.
        /// </summary>
        public static bool DeleteSaveFile(string fileName)
        {
            if (IsSaveFileExist(fileName))
            {
                try
                {
                    var dataPath = Path.Combine(Application.persistentDataPath, fileName);
                    File.Delete(dataPath);
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message, "[CyreVex]");
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// FileMode.Create overwrites any existing file. Errors are logged and swallowed, so the
        /// caller gets no signal that a save failed.
        /// </summary>
        public static void SaveFile<T>(T data, string fileName)
        {
            var dataPath = Path.Combine(Application.persistentDataPath, fileName);

            try
            {
                using (FileStream stream = File.Open(dataPath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(stream, data);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, "[Exception Catched]");
            }
        }
        /// <summary>
        /// Reads a file written by SaveFile. A missing file, or data that doesn't cast to T, throws
        /// to the caller.
        /// </summary>
        public static T LoadFile<T>(string fileName)
        {
            var dataPath = Path.Combine(Application.persistentDataPath, fileName);
            using (FileStream stream = File.Open(dataPath, FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter();
                return (T)bf.Deserialize(stream);
            }

        }
        /// <summary>
        /// Same as LoadFile, but takes an absolute path instead of one relative to the persistent
        /// data path.
        /// </summary>
        public static T LoadFileFullPath<T>(string dataPath)
        {
            using (FileStream stream = File.OpenRead(dataPath))
            {
                BinaryFormatter bf = new BinaryFormatter();
                return (T)bf.Deserialize(stream);
            }
        }
        /// <summary>
        /// A missing file yields an empty string rather than an exception.
        /// </summary>
        public static string LoadTextFile(string dataPath)
        {
            if (File.Exists(dataPath))
            {
                return File.ReadAllText(dataPath);
            }
            else
                return string.Empty;
        }
        public static T ConvertByteArrayToSerializeObject<T>(byte[] data)
        {
            using (var memStream = new MemoryStream())
            {
                memStream.Write(data, 0, data.Length);
                // Writing leaves the stream position at the end, so it must be moved back to zero
                // before deserializing.
                memStream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter bf = new BinaryFormatter();
                return (T)bf.Deserialize(memStream);
            }
        }
        public static string DecodeBase64(string encodeStr)
        {
            // The decoded bytes are read as UTF-8 text. Input that isn't valid Base64 makes
            // Convert.FromBase64String throw.
            return Encoding.UTF8.GetString(Convert.FromBase64String(encodeStr));
        }
        /// <summary>
        /// Pads to at least two digits: 7 gives "07", and 123 stays "123".
        /// </summary>
        public static string getTwoDigits(int value)
        {
            return value.ToString("00");
        }
        public static void Swap<T>(IList<T> list, Int32 indexA, Int32 indexB)
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
        }

        /// <summary>
        /// Extension form of Swap that returns the same list, so calls can be chained.
        /// </summary>
        public static IList<T> SwapIList<T>(this IList<T> list, int indexA, int indexB)
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
            return list;
        }
        /// <summary>
        /// Milliseconds elapsed since the Unix epoch in UTC, truncated to a whole number.
        /// </summary>
        public static long GetTimeStamp()
        {
            System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return (long)(System.DateTime.UtcNow - epochStart).TotalMilliseconds;
        }
        public static void RemoveAllChildren(Transform paramParent, bool paramInstant = true)
        {
            if (paramParent == null)
            {
                return;
            }

            // Walks backward because DestroyImmediate removes the child at once, which would shift
            // the indices of the children after it.
            for (int i = paramParent.childCount - 1; i >= 0; i--)
            {
                if (paramInstant)
                {
                    GameObject.DestroyImmediate(paramParent.GetChild(i).gameObject);
                }
                else
                {
                    // Destroy only takes effect at the end of the frame, so the child is
                    // deactivated first to hide it right away.
                    paramParent.GetChild(i).gameObject.SetActive(false);
                    GameObject.Destroy(paramParent.GetChild(i).gameObject);
                }
            }
            // Forces a garbage collection and unloads assets that are no longer referenced, on
            // both paths.
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Unity's integer Range excludes the maximum, so Random(0, 3) returns 0, 1 or 2.
        /// </summary>
        public static int Random(int paramMin, int paramMax)
        {
            return UnityEngine.Random.Range(paramMin, paramMax);
        }

        public static void DestroyChildren(Transform tf)
        {
            // Destroying while enumerating works here because Destroy is deferred until the end of
            // the frame.
            foreach (Transform child in tf)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        public static Vector3 getMiddlePoint(Vector3 v1, Vector3 v2)
        {
            return new Vector3((v1.x + v2.x) / 2f, (v1.y + v2.y) / 2f, (v1.z + v2.z) / 2f);
        }

        /// <summary>
        /// Repeatedly halves the segment toward v1 until the point lies within length of v1.
        /// Example: with v1 (0,0,0), v2 (8,0,0) and length 3, the midpoint at 4 is too far, the
        /// next at 2 passes, so (2,0,0) is returned.
        /// </summary>
        public static Vector3 getMiddlePointWithLengh(Vector3 v1, Vector3 v2, float length)
        {
            Vector3 v3 = Utils.getMiddlePoint(v1, v2);
            float distance = Vector3.Distance(v1, v3);
            while (distance > length)
            {
                v3 = Utils.getMiddlePoint(v1, v3);
                distance = Vector3.Distance(v1, v3);
            }
            return v3;
        }

        /// <summary>
        /// Builds the request but does not send it; the caller must send it. A non-empty body is
        /// uploaded with a JSON content type, and timeout is in seconds.
        /// </summary>
        public static UnityWebRequest GetRequest(string URL, string method, string token = null, byte[] bodyRaw = null, int timeout = 5)
        {
            Logger.Info("Request to : " + URL, "[CyreVex]");
            var req = new UnityWebRequest(URL, method);
            if (token != null)
                req.SetRequestHeader("Cyrevex-Token", token);
            if (bodyRaw != null && bodyRaw.Length > 0)
            {
                req.uploadHandler = new UploadHandlerRaw(bodyRaw);
                req.SetRequestHeader("Content-Type", "application/json");
            }
            req.downloadHandler = new DownloadHandlerBuffer();
            req.timeout = timeout;
            return req;
        }
        /// <summary>
        /// Coroutine. The path is resolved under the streaming assets folder. If reading the bundle
        /// throws, the error is logged and the callback is not called.
        /// </summary>
        public static IEnumerator GetStreamingAssetBundle(string dataPath, System.Action<AssetBundle> callback)
        {
            dataPath = System.IO.Path.Combine(Application.streamingAssetsPath, dataPath);
            Debug.Log("[GetStreamingAssetBundle]dataPath: " + dataPath);

            UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(dataPath, 0, 0);
            yield return req.SendWebRequest();
            try
            {
                AssetBundle ab = DownloadHandlerAssetBundle.GetContent(req);
                callback(ab);
            }

            catch (System.Exception e)
            {
                Logger.Error(e.Message);
            }

            yield return null;

        }
        /// <summary>
        /// Coroutine. The downloaded buffer text goes to the callback; an exception while reading
        /// it or inside the callback is logged.
        /// </summary>
        public static IEnumerator GetStreamingAssetText(string dataPath, System.Action<string> callback)
        {
            dataPath = System.IO.Path.Combine(Application.streamingAssetsPath, dataPath);
            UnityWebRequest req = new UnityWebRequest(dataPath);
            req.downloadHandler = new DownloadHandlerBuffer();
            yield return req.SendWebRequest();
            try
            {
                string dataText = req.downloadHandler.text;
                callback(dataText);
            }
            catch (System.Exception e)
            {
                Logger.Error(e.Message);
            }
        }
        public static IEnumerator GetStreamingAssetData<T>(string dataPath, System.Action<T> callback)
        {

            // Unlike the other streaming loaders, dataPath is used as given and is not combined
            // with the streaming assets folder.
            UnityWebRequest req = new UnityWebRequest(dataPath);
            req.downloadHandler = new DownloadHandlerBuffer();
            yield return req.SendWebRequest();
            try
            {
                T data = ConvertByteArrayToSerializeObject<T>(req.downloadHandler.data);
                callback(data);
            }

            catch (System.Exception e)
            {
                Logger.Error(e.Message);
            }
        }
        /// <summary>
        /// Produces a UTF-8 JSON body in the form GetRequest's bodyRaw parameter takes.
        /// </summary>
        public static byte[] GetBodyRawFromSerializeClass<T>(T data)
        {
            return Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
        }
        public static IEnumerator GetTextureFromURL(string url, System.Action<Texture2D> callback)
        {
            var req = UnityWebRequestTexture.GetTexture(url);
            yield return req.SendWebRequest();
            // The callback runs only on success; HTTP and network errors are only logged.
            if (req.isHttpError || req.isNetworkError)
            {
                Logger.Error("[Load Texture Error]" + req.error);
            }
            else
            {
                callback(DownloadHandlerTexture.GetContent(req));
            }
        }
        /// <summary>
        /// Hours appear only when nonzero, and minutes are not padded. For 3725, hours is 1 and the
        /// remainder is 125, giving "1:2:05"; 65 gives "1:05".
        /// </summary>
        public static string GetTimeString(double totalSeconds)
        {
            int hours = (int)totalSeconds / 3600;
            if (hours > 0)
            {
                totalSeconds = totalSeconds % 3600;
            }

            int minutes = (int)totalSeconds / 60;
            int seconds = (int)(totalSeconds % 60);

            return $"{(hours > 0 ? $"{hours}:" : string.Empty)}{minutes}:{seconds:00}";
        }

    }
}
