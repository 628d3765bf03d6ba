// Stand-in for TensorFlowSharp's session, runner, tensor and shape: running output_node0 scores the tensor fed to input_1 against the graph's templates.
using System;
using System.Collections.Generic;

namespace TensorFlow
{
    /// <summary>
    /// Session options are ignored, and a runner reads only the input fed as input_1: each fetch,
    /// whichever output it names, gets a fresh 1×classes tensor of the same scores, with the
    /// input's second and third dimensions passed as width and height.
    /// </summary>
    public class TFSessionOptions
    {
        // The serialized session config has nothing to set in the stand-in runtime.
        public void SetConfig(IntPtr protoData, int length) { }
    }

    public class TFSession
    {
        readonly TFGraph graph;

        public TFSession(TFGraph graph, TFSessionOptions sessionOptions = null)
        {
            this.graph = graph;
        }

        public Runner GetRunner()
        {
            return new Runner(graph);
        }

        public class Runner
        {
            readonly TFGraph graph;
            readonly Dictionary<string, TFTensor> inputs = new Dictionary<string, TFTensor>();
            readonly List<TFOutput> fetches = new List<TFOutput>();

            internal Runner(TFGraph graph)
            {
                this.graph = graph;
            }

            public Runner AddInput(TFOutput input, TFTensor value)
            {
                inputs[input.Operation.Name] = value;
                return this;
            }

            public Runner Fetch(TFOutput output)
            {
                fetches.Add(output);
                return this;
            }

            // Each fetch (the game fetches output_node0) answers float[1, classes] of scores in 0..1.
            public TFTensor[] Run()
            {
                var results = new TFTensor[fetches.Count];
                for (int i = 0; i < fetches.Count; i++)
                {
                    TFTensor input;
                    if (!inputs.TryGetValue("input_1", out input)) throw new InvalidOperationException("input_1 must be fed before running the graph");
                    float[] scores = Recognizer.Score(graph.Templates, input.Data, (int)input.Shape.Dims[1], (int)input.Shape.Dims[2]);
                    var value = new float[1, scores.Length];
                    for (int c = 0; c < scores.Length; c++) value[0, c] = scores[c];
                    results[i] = new TFTensor(new TFShape(1, scores.Length), null, value);
                }
                return results;
            }
        }
    }

    public class TFTensor
    {
        public TFShape Shape { get; private set; }
        internal readonly float[] Data;
        readonly Array value;

        internal TFTensor(TFShape shape, float[] data, Array value)
        {
            Shape = shape;
            Data = data;
            this.value = value;
        }

        public static TFTensor FromBuffer(TFShape shape, float[] data, int start, int count)
        {
            var copy = new float[count];
            Array.Copy(data, start, copy, 0, count);
            return new TFTensor(shape, copy, null);
        }

        // An array shaped like the tensor (float[1, classes]).
        public object GetValue()
        {
            return value;
        }
    }

    public class TFShape
    {
        internal readonly long[] Dims;

        public TFShape(params long[] dims)
        {
            Dims = dims;
        }
    }
}
