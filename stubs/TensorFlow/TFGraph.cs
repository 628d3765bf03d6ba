// Stand-in for TensorFlowSharp's TFGraph: imports the stand-in model (one class a line: `name|x,y x,y;x,y ...`) as 64x64 stroke templates, with the ops input_1 and output_node0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TensorFlow
{
    /// <summary>
    /// Import reads the buffer as UTF-8 text rather than a serialized GraphDef, and afterwards the
    /// graph holds only the two operations named input_1 and output_node0, whatever the buffer
    /// lists.
    /// </summary>
    public class TFGraph
    {
        readonly Dictionary<string, TFOperation> operations = new Dictionary<string, TFOperation>();
        internal readonly List<bool[,]> Templates = new List<bool[,]>();

        public TFOperation this[string name]
        {
            get
            {
                TFOperation op;
                if (!operations.TryGetValue(name, out op)) throw new KeyNotFoundException("No operation named '" + name + "' in the graph");
                return op;
            }
        }

        public void Import(byte[] buffer)
        {
            foreach (string rawLine in Encoding.UTF8.GetString(buffer).Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int bar = line.LastIndexOf('|');
                if (bar < 0) throw new FormatException("Model line without '|': " + line);
                Templates.Add(Recognizer.Rasterize(ParseStrokes(line.Substring(bar + 1))));
            }
            operations["input_1"] = new TFOperation("input_1");
            operations["output_node0"] = new TFOperation("output_node0");
        }

        static List<List<float[]>> ParseStrokes(string text)
        {
            var strokes = new List<List<float[]>>();
            foreach (string strokeText in text.Split(';'))
            {
                var stroke = new List<float[]>();
                foreach (string point in strokeText.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] xy = point.Split(',');
                    stroke.Add(new[] { float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture) });
                }
                if (stroke.Count > 0) strokes.Add(stroke);
            }
            return strokes;
        }
    }

    public class TFOperation
    {
        public string Name { get; private set; }

        internal TFOperation(string name)
        {
            Name = name;
        }

        public TFOutput this[int index]
        {
            get { return new TFOutput(this); }
        }
    }

    public struct TFOutput
    {
        public TFOperation Operation { get; private set; }

        internal TFOutput(TFOperation operation)
        {
            Operation = operation;
        }
    }
}
