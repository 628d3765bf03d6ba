/*
 * Classifies a drawing with a TensorFlow graph loaded from an asset bundle and checks the result
 * against the current round's item. Start builds the graph and session once, and PredictClass
 * turns a texture into a float tensor, runs it and raises PredictEvent with the best class name. A
 * match also raises PredictCorrect and plays a haptic pulse. If loading fails, the error is logged
 * and PredictClass returns without doing anything.
 */
using System.Collections.Generic;
using CyreVex;
using CyreVex.Utilities;
using TensorFlow;
using TensorFlowSharp.Android;
using UnityEngine;

public class TensorModel : MonoBehaviour
{
    public RoundInfo roundInfo;

    public StringEvent PredictEvent;
    public BasicEvent PredictCorrect;

    private TFGraph graph;
    private TFSession session;

    private const int TOP_RESULTS = 1;

    private void Awake()
    {
        NativeBinding.Init();
    }

    private void Start()
    {
        LoadModel("drawing_64x64_v1");
    }

    private unsafe void LoadModel(string modelName)
    {
        if (graph == null)
        {
            try
            {
                var model = SingletonPersistent<AssetBundleMgr>.Instance.ModelBundle.LoadAsset<TextAsset>(modelName);
                graph = new TFGraph();
                graph.Import(model.bytes);
                // The array is pinned with fixed, so its address stays valid while SetConfig reads
                // it.
                var optBuffer = new byte[] {0x38, 0x01, 0x40, 0x01};
                var sessionOptions = new TFSessionOptions();
                fixed (byte* b = &optBuffer[0])
                {
                    sessionOptions.SetConfig(new System.IntPtr(b), optBuffer.Length);
                }

                session = new TFSession(graph, sessionOptions);

                // The bundle is released only after the graph and session were built.
                SingletonPersistent<AssetBundleMgr>.Instance.UnloadModelBundle();
            }
            catch (System.Exception e)
            {
                CyreVex.Logger.Error(e.Message, tag: "[TensorModel]");
            }
        }
    }

    public void PredictClass(Texture2D image)
    {
        if (image == null || session == null) return;

        float[] buffer = new float[image.width * image.height];
        int index = 0;
        // Unity's GetPixel counts y up from the bottom, so starting at height - 1 fills the buffer
        // from the top row down, left to right.
        for (int y = image.height - 1; y >= 0; y--)
        {
            for (int x = 0; x < image.width; x++)
            {
                Color pixel = image.GetPixel(x, y);
                // Any pixel that is not exactly white is treated as black, which makes the input
                // strictly two-tone.
                if (pixel != Color.white)
                {
                    pixel = Color.black;
                }

                // The weights sum to 1, so white gives -1 and black gives 0.
                buffer[index++] = -Mathf.Min((0.299f * pixel.r + 0.587f * pixel.g + 0.114f * pixel.b), 1f);
            }
        }

        var runner = session.GetRunner();
        var inputTensor = TFTensor.FromBuffer(new TFShape(1, image.width, image.height, 1), buffer, 0, buffer.Length);

        runner.AddInput(graph["input_1"][0], inputTensor);
        runner.Fetch(graph["output_node0"][0]);
        float[,] scores = runner.Run()[0].GetValue() as float[,];

        List<KeyValuePair<float, int>> result = new List<KeyValuePair<float, int>>();
        // GetUpperBound returns the last index, so <= takes every class, the final one included.
        for (int i = 0; i <= scores.GetUpperBound(1); i++)
        {
            result.Add(new KeyValuePair<float, int>(scores[0, i], i));
        }

        // Sorts by score, highest first, so result[0] is the predicted class.
        result.Sort((pair1, pair2) => { return pair2.Key.CompareTo(pair1.Key); });

        // A catalog entry may hold comma-separated names; a match means the entry contains the
        // round's item name, ignoring case, so "cat,kitten" matches "kitten".
        string category = roundInfo.GetCatalogs()[result[0].Value].ToLower();
        if (!category.Contains(roundInfo.GetCurrentItemName().ToLower()))
        {
            for (int i = 1; i < TOP_RESULTS; i++)
            {
                if (roundInfo.GetCatalogs()[result[i].Value].ToLower()
                    .Contains(roundInfo.GetCurrentItemName().ToLower()))
                {
                    category = roundInfo.GetCurrentItemName();
                    HapticFeedback.Generate(UIFeedbackType.Success);
                    PredictEvent.Raise(category.Split(',')[0]);
                    PredictCorrect.Raise();
                    return;
                }
            }

            // Only the first comma-separated name is reported, so "cat,kitten" is reported as
            // "cat".
            PredictEvent.Raise(category.Split(',')[0]);
        }
        else
        {
            // On a match, the round's own item name is reported instead of the catalog entry.
            category = roundInfo.GetCurrentItemName();
            HapticFeedback.Generate(UIFeedbackType.Success);
            PredictEvent.Raise(category.Split(',')[0]);
            PredictCorrect.Raise();
        }
    }
}
