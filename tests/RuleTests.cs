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

        [Fact]
        public void RevivalRebateHonoursValidTillWhenVerificationIsAsked()
        {
            using Harness App = new Harness(
                "INSERT INTO PLANS (PLAN_NO, PLAN_TYPE, STAX) VALUES ('814', 'Endowment', '4.5/2.25')",
                "INSERT INTO LATEFEEREBATE VALUES (0, 1000000, '', 20, 100, 0, '2999-12-31')");
            // Dates far ahead, so that the campaign's five years from the due date outlast today.
            var Data = new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicyBasicPremium = 10000,
                PolicyCom = "2095-01-10", PolicyNextDue = "2096-01-10", CalculationDate = "2096-07-25",
                OptRevivalCampaignBenefit = true, RevivalCampaignDateVerificationRequired = true
            };
            // Interest 558 less the rebate, 20 % capped at 100, plus 18 %.
            App.Run(CalculationType.Revival, Data);
            Assert.Equal("100", App.Extra("DiscountInLateFee"));
            Assert.Equal("540", App.Extra("LateFee"));

            App.Database.ExecSQL("UPDATE LATEFEEREBATE SET VALIDTILL = '2000-01-01'");
            App.Run(CalculationType.Revival, Data);
            Assert.Equal("0", App.Extra("DiscountInLateFee"));
            Assert.Equal("658", App.Extra("LateFee"));
        }

        [Fact]
        public void LoanSurrenderRetrievesBonusWhereTooFewPremiumsArePaid()
        {
            using Harness App = new Harness(
                "INSERT INTO PLANS (PLAN_NO, PLAN_TYPE, LOANS) VALUES ('123', 'Endowment', 1)",
                "INSERT INTO SVTABLE VALUES ('123', '1')",
                "INSERT INTO SURVAL1A (DURATION, T20) VALUES ('1', 30)");
            var Data = new PolicyData
            {
                PolicyPlan = "123", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicySum = 100000,
                PolicyBasicPremium = 5000, PolicyAge = "30", PolicyCom = "2019-04-01", PolicyNextDue = "2020-04-01",
                CalculationDate = "2020-04-01"
            };
            App.Run(CalculationType.LoanSurrender, Data);
            Assert.Equal("Premium Need To Be Paid For Atleast 3 Year(s).", App.Failure);

            // One year: guaranteed 70 a thousand, paid-up 1/20 of the sum; surrender would be 3600.
            Data.RetrieveBonusInformationIfLoanOrSurrenderIsNotAvailable = true;
            App.Run(CalculationType.LoanSurrender, Data);
            Assert.Equal("7000", App.Extra("GuaranteedSurrenderValue"));
            Assert.Equal("7000", App.Extra("TotalBonus"));
            Assert.Equal("5000", App.Extra("PaidUpAmount"));
            Assert.Equal("0", App.Extra("SurrenderAmount"));
            Assert.Equal("0", App.Extra("LoanVal"));
        }

        [Fact]
        public void MaturitySumAssuredTypeUsesTheGuaranteedMaturityFactor()
        {
            using Harness App = new Harness(
                "INSERT INTO GIB VALUES ('A', '10', '5', 10)",
                "INSERT INTO GTB VALUES ('A', '30', '10', '5', 20)",
                "INSERT INTO MBM VALUES ('A', '30', '10', '5', 12)");
            var Data = new PolicyData
            {
                PolicyPlan = "865", PolicyMode = "Y", PolicyTerm = 10, PolicyPayingTerm = 5, PolicySum = 500000,
                PolicyBasicPremium = 10000, PolicyAge = "30", PolicyCom = "2020-01-01", SurvivalOption = 1
            };
            // The last income, 10 premiums, with the terminal benefit, 20 premiums.
            App.Run(CalculationType.Maturity, Data);
            Assert.Equal("300000", App.Extra("MaturityAmount"));

            var Calculator = App.Calculator();
            Calculator.SetCalculationType(CalculationType.Maturity);
            Calculator.SetMaturityCalculationType(MaturityType.MaturitySumAssured);
            Calculator.SetPolicyData(Data);
            Calculator.SetDatabaseConnection(App.Database);
            Calculator.Calculate();
            Assert.Equal("120000", App.Extra("MaturityAmount"));
        }
    }
}
