// Stand-in for TensorFlowSharp.Android's NativeBinding: there is no native library to load for the stand-in runtime.
namespace TensorFlowSharp.Android
{
    public static class NativeBinding
    {
        public static void Init() { }
    }
}
