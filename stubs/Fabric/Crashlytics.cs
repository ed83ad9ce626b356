// Stand-in for Fabric Crashlytics: a crash-report service, not rebuilt; what it would record is printed.
using System;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void RecordCustomException(string name, string reason, string stackTraceString) =>
            Console.WriteLine("[Crashlytics] " + name + ": " + reason + "\n" + stackTraceString);
    }
}
