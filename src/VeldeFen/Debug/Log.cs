/*
 * Debug, warning and error logging calls, each in plain and formatted form; every body is empty,
 * so calls produce nothing.
 */
namespace VeldeFen.Debug
{
    public static class Log
    {
        public static void D(object logObject) {}

        public static void Df(string format, params object[] args) {}

        public static void W(object logObject) {}

        public static void Wf(string format, params object[] args) {}

        public static void E(object logObject) {}

        public static void Ef(string format, params object[] args) {}
    }
}
