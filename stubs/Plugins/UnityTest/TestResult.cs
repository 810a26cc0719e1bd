// Stand-in for Unity Test Tools' UnityTest.TestResult (outside library): the result type the integration test runner callback names.
namespace UnityTest
{
	public class TestResult
	{
	}
}
