/*
 * Callbacks for an integration test run: its start and finish, each test's start and finish, and
 * an interruption, each carrying TestResult data.
 */
using System.Collections.Generic;

namespace UnityTest.IntegrationTestRunner
{
    public interface ITestRunnerCallback
    {
        void RunStarted(string platform, List<TestResult> testsToRun);
        void RunFinished(List<TestResult> testResults);
        void TestStarted(TestResult test);
        void TestFinished(TestResult test);
        void TestRunInterrupted(List<TestResult> testsNotRun);
    }
}
