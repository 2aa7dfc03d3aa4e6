using Xunit;
using static CommonFunctions.CommonFunctions;

namespace CommonFunction.Tests
{
    /// <summary>
    /// The rules and error paths the calculations rest on, related cases grouped.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void CalculateReportsEachMissingInputOnce()
        {
            using Harness App = new Harness();
            var Calculator = App.Calculator();
            Calculator.SetCalculationType(CalculationType.GoodsAndServiceTax);
            Calculator.SetPolicyData(new PolicyData { PolicyPlan = "814" });
            Calculator.Calculate();
            Assert.StartsWith("Pass A Valid Database Connection", App.Failure);
            Assert.Equal(1, App.Failures);
            Assert.Equal(0, App.Successes);
        }
    }
}
