// Stand-in for the integration test runner (JalmeRa.Utils.IntegrationTest): records the first
// result a run reports.
namespace JalmeRa.Utils
{
    public static class IntegrationTest
    {
        public static bool? Passed;
        public static string Message;

        public static void Pass() { Report(true, null); }
        public static void Fail() { Report(false, null); }
        public static void Fail(string message) { Report(false, message); }

        static void Report(bool passed, string message)
        {
            if (Passed != null) return;
            Passed = passed;
            Message = message;
        }
    }
}
