/*
 * Checks the calculator's edge rules one case at a time. These cover missing inputs, plans with
 * their own survival and maturity schedules, and single-mode commission. They also cover the
 * revival grace period and rebate, and surrender in its early, later and bonus-only forms. Several
 * tests reuse one harness, calculator or PolicyData across runs, or change rows with ExecSQL
 * between runs, so the assertions also show which results must not carry over from one run to the
 * next.
 */
using System.Linq;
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
            // SetDatabaseConnection was never called, so the first run is expected to fail on the
            // missing connection.
            Assert.StartsWith("Pass A Valid Database Connection", App.Failure);
            // Failures counts callbacks, so 1 shows the missing input is reported exactly once.
            Assert.Equal(1, App.Failures);

            // A new calculator, this time without SetCalculationType; the harness keeps its
            // counters, so the count becomes 2 with still no success.
            Calculator = App.Calculator();
            Calculator.SetPolicyData(new PolicyData { PolicyPlan = "814" });
            Calculator.SetDatabaseConnection(App.Database);
            Calculator.Calculate();
            Assert.StartsWith("Please Provide Calculation Type", App.Failure);
            Assert.Equal(2, App.Failures);
            Assert.Equal(0, App.Successes);
        }

        [Fact]
        public void SurvivalSchedulesFillEveryEntry()
        {
            using Harness App = new Harness(
                "INSERT INTO GIB VALUES ('A', '10', '5', 10)",
                "INSERT INTO GTB VALUES ('A', '30', '10', '5', 20)");
            // Plan 152: 10 % of the sum every 5 years up to age 100.
            var Result = App.Run(CalculationType.SurvaivalBenefit, new PolicyData
            {
                PolicyPlan = "152", PolicyMode = "Y", PolicyTerm = 60, PolicySum = 100000, PolicyAge = "40",
                PolicyCom = "2000-01-01"
            });
            // Age 40 to 100 is 60 years; a payment every 5 years gives 12 payments of 10 % of
            // 100000, due in 2005 through 2060.
            Assert.Equal(Enumerable.Repeat(10000.0, 12), Result.GetDoubleArrayExtra("SurvivalBenefitAmount"));
            Assert.Equal(Enumerable.Range(1, 12).Select(Step => $"{2000 + 5 * Step}-01-01"), Result.GetStringArrayExtra("SurvivalBenefitDueDate"));

            // Plan 865: one income of 10 premiums a paying year; the last adds the terminal 20.
            Result = App.Run(CalculationType.SurvaivalBenefit, new PolicyData
            {
                PolicyPlan = "865", PolicyMode = "Y", PolicyTerm = 10, PolicyPayingTerm = 5, PolicySum = 500000,
                PolicyBasicPremium = 10000, PolicyAge = "30", PolicyCom = "2020-01-01", SurvivalOption = 1
            });
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Result.GetIntArrayExtra("SurvivalBenefitTerm"));
            // 10 premiums of 10000 give 100000 for each paying year, and the fifth adds 20
            // premiums, 200000, for 300000.
            Assert.Equal(new[] { 100000.0, 100000, 100000, 100000, 300000 }, Result.GetDoubleArrayExtra("SurvivalBenefitAmount"));
            Assert.Equal("2034-01-01", Result.GetStringArrayExtra("SurvivalBenefitDueDate")[4]);
        }

        [Theory]
        [InlineData("178")]
        [InlineData("871")]
        public void SurvivalBenefitAsksForTheAgeWhereThePlanNeedsIt(string Plan)
        {
            using Harness App = new Harness();
            // No PolicyAge is given, and for plans 178 and 871 the run is expected to fail with
            // this exact message and report no success.
            App.Run(CalculationType.SurvaivalBenefit, new PolicyData
            {
                PolicyPlan = Plan, PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 10, PolicySum = 100000,
                PolicyCom = "2020-01-01"
            });
            Assert.Equal("Age Of Policy Holder Is Required To Calculate Survival Benefit In This Plan.", App.Failure);
            Assert.Equal(0, App.Successes);
        }

        [Fact]
        public void SingleModeCommissionIsReportedOnce()
        {
            using Harness App = new Harness("INSERT INTO COMMRATE (PLAN, SingleMode) VALUES ('814', 2)");
            var Result = App.Run(CalculationType.CommissionBenefit, new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "S", PolicyPayingTerm = 1, PolicySum = 100000, PolicyBasicPremium = 100000,
                PolicyCom = "2020-01-10"
            });
            // One success and a single bundle entry show that a single premium is billed once.
            Assert.Equal(1, App.Successes);
            var Commission = Assert.Single(Result.Extras.GetParcelableArrayList("CommissionBundle"));
            // The expected 2000 is 2 % of the 100000 single premium.
            Assert.Equal(2000, ((CommisionSerializecs)Commission).Comms.SingleComm);
        }

        [Fact]
        public void RevivalInsideTheGracePeriodTakesADayFirstDueDate()
        {
            using Harness App = new Harness("INSERT INTO PLANS (PLAN_NO, PLAN_TYPE, STAX) VALUES ('814', 'Endowment', '4.5/2.25')");
            App.Run(CalculationType.Revival, new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicyBasicPremium = 10000,
                PolicyCom = "2023-01-10", PolicyNextDue = "10/01/2024", CalculationDate = "2024-01-20"
            });
            // 30 days' grace for yearly premiums: the 30th day after the due date is lapsed.
            Assert.Equal("08-02-2024", App.Extra("ValidUpto"));
            // From the due date 2024-01-10, given day first, cover is expected through 08-02-2024,
            // so the run on 2024-01-20 falls inside the grace period and is charged no late fee.
            Assert.Equal("0", App.Extra("LateFee"));
            // Only the premium with the 2.25 % later-year tax: 10000 x 1.0225 = 10225.
            Assert.Equal("10225", App.Extra("TotalPremiumDue"));
        }

        [Fact]
        public void MaturityPlansScaleAndAddAsTheirSiblings()
        {
            using Harness App = new Harness(
                "INSERT INTO LOYALTY (PLAN, FROMTERM, TOTERM, RATEPERTHOSANDS) VALUES ('166', 5, 5, 50)",
                "INSERT INTO NEWBONUS VALUES ('WL', 2000, '0', '0', 0, 9999999, 60, 55)",
                "INSERT INTO NEWBONUS VALUES ('WL', 2020, '0', '0', 0, 9999999, 75, 70)",
                "INSERT INTO Rates (PLAN, AGE, TERM, SUM) VALUES ('199', '30', '10', 1200)");
            PolicyData Policy(string Plan, double Term) => new PolicyData
            {
                PolicyPlan = Plan, PolicyMode = "Y", PolicyTerm = Term, PolicyPayingTerm = Term, PolicySum = 100000,
                PolicyBasicPremium = 200000, PolicyAge = "30", PolicyCom = "2000-05-01"
            };

            // Plan 160 pays 60 % of the sum for a 15-year term, with 50 a thousand a year added.
            App.Run(CalculationType.Maturity, Policy("160", 15));
            // 60 % of 100000 is 60000; adding 15 x 50 x 100 = 75000 gives 135000.
            Assert.Equal("60000", App.Extra("BasicAmount"));
            Assert.Equal("135000", App.Extra("MaturityAmount"));

            // Plan 166 compounds 40 a thousand for 5 years (21665.24) and adds loyalty 50 a thousand.
            App.Run(CalculationType.Maturity, Policy("166", 5));
            // Loyalty is 50 a thousand on 100000, so 5000; 100000 + 21665.24 + 5000 = 126665.24,
            // compared to 6 decimal places.
            Assert.Equal("5000", App.Extra("LoyaltyAddition"));
            Assert.Equal(126665.24, double.Parse(App.Extra("MaturityAmount")), 6);

            // Whole life runs to age 80: 30 years past 2020 at 70 a thousand.
            App.Run(CalculationType.Maturity, Policy("2", 20));
            // Age 30 in 2000 reaches 80 in 2050, so 30 years past 2020 at 70 a thousand on 100000
            // give 210000.
            Assert.Equal("210000", App.Extra("InterimBonus"));
            Assert.Equal("316000", App.Extra("MaturityAmount"));

            // Plan 199 above 100000 of premium loads the rate by 8.5 %: 200 x 1302.
            App.Run(CalculationType.Maturity, Policy("199", 10));
            // 1200 x 1.085 = 1302, and 200 x 1302 = 260400.
            Assert.Equal("260400", App.Extra("MaturityAmount"));
        }

        [Fact]
        public void LoanSurrenderCountsEachGuaranteedAdditionBlockFromItsStart()
        {
            using Harness App = new Harness("INSERT INTO PLANS (PLAN_NO, PLAN_TYPE, LOANS) VALUES ('863', 'Endowment', 1)");
            PolicyData Policy(string Due) => new PolicyData
            {
                PolicyPlan = "863", PolicyMode = "Y", PolicyTerm = 40, PolicyPayingTerm = 40, PolicySum = 100000,
                PolicyBasicPremium = 5000, PolicyAge = "30", PolicyCom = "2000-01-01", PolicyNextDue = Due, CalculationDate = Due
            };
            // 2 years: paid-up 2/40 of the sum, and a loan of 90 % of it, which a later run does not keep.
            var Calculator = App.Calculator();
            // Paid-up 2/40 of 100000 is 5000, and 90 % of that is the 4500 loan.
            App.Run(CalculationType.LoanSurrender, Policy("2002-01-01"), Calculator);
            Assert.Equal("4500", App.Extra("LoanVal"));

            // 25 years: paid-up 25/40 of the sum, 15 years at 50 and 5 at 55 a thousand.
            App.Run(CalculationType.LoanSurrender, Policy("2025-01-01"), Calculator);
            // Paid-up 62500 plus 15 x 50 x 100 = 75000 and 5 x 55 x 100 = 27500 gives 165000.
            Assert.Equal("165000", App.Extra("SurrenderAmount"));
            Assert.Equal("0", App.Extra("LoanVal"));

            // 35 years: paid-up 35/40, 15 years at 50, 10 at 55 and 5 at 60.
            App.Run(CalculationType.LoanSurrender, Policy("2035-01-01"));
            // This run uses a new calculator: paid-up 87500 plus additions of 75000, 55000 and
            // 30000 gives 247500.
            Assert.Equal("247500", App.Extra("SurrenderAmount"));
        }

        [Fact]
        public void RiskCoverOfPlan165ReadsTheSumFactorForTheYearsPaid()
        {
            using Harness App = new Harness("INSERT INTO SUR165 VALUES ('5', '30', 1000)");
            // The SUR165 row pairs '5', the years from 2015 to the 2020 due date, with '30', the
            // holder's age, and supplies the factor 1000.
            App.Run(CalculationType.RiskCover, new PolicyData
            {
                PolicyPlan = "165", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicySum = 100000,
                PolicyAge = "30", PolicyCom = "2015-01-01", PolicyNextDue = "2020-01-01"
            });
            // 400 a month, times a factor of 1000 per 100.
            Assert.Equal("4000", App.Extra("BasicAmount"));
        }

        [Fact]
        public void RevivalRebateHonoursValidTillWhenVerificationIsAsked()
        {
            using Harness App = new Harness(
                "INSERT INTO PLANS (PLAN_NO, PLAN_TYPE, STAX) VALUES ('814', 'Endowment', '4.5/2.25')",
                "INSERT INTO LATEFEEREBATE VALUES (0, 1000000, '1814,', 20, 100, 0, '2999-12-31')");
            // Dates far ahead, so that the campaign's five years from the due date outlast today.
            var Data = new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicyBasicPremium = 10000,
                PolicyCom = "2095-01-10", PolicyNextDue = "2096-01-10", CalculationDate = "2096-07-25",
                OptRevivalCampaignBenefit = true, RevivalCampaignDateVerificationRequired = true
            };
            // Interest 558 less the rebate, 20 % capped at 100, plus 18 %; the list excludes 1814, not 814.
            App.Run(CalculationType.Revival, Data);
            // 20 % of the 558 interest is 111.6, capped at 100.
            Assert.Equal("100", App.Extra("DiscountInLateFee"));
            // 558 - 100 = 458, and 458 x 1.18 = 540.44 gives 540.
            Assert.Equal("540", App.Extra("LateFee"));

            // An excluded plan gets none.
            App.Database.ExecSQL("UPDATE LATEFEEREBATE SET EXCLUDEDPLAN = '814,'");
            // The harness keeps one open database, so the UPDATE is seen by this run.
            App.Run(CalculationType.Revival, Data);
            Assert.Equal("0", App.Extra("DiscountInLateFee"));

            // With no exclusion left but the campaign ended in 2000 and verification asked, the
            // rebate is expected to vanish and the late fee to return to 658.
            App.Database.ExecSQL("UPDATE LATEFEEREBATE SET EXCLUDEDPLAN = '', VALIDTILL = '2000-01-01'");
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
            // The next due date is one year after commencement, so one yearly premium is paid,
            // fewer than the three the message names.
            Assert.Equal("Premium Need To Be Paid For Atleast 3 Year(s).", App.Failure);

            // One year: guaranteed 70 a thousand, paid-up 1/20 of the sum; surrender would be 3600.
            Data.RetrieveBonusInformationIfLoanOrSurrenderIsNotAvailable = true;
            App.Run(CalculationType.LoanSurrender, Data);
            // Guaranteed 70 x 100 = 7000 and paid-up 100000 / 20 = 5000; the would-be surrender is
            // 30 % of their 12000 sum.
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
            // For the default maturity type, the last income of 10 x 10000 plus the terminal 20 x
            // 10000 gives 300000.
            Assert.Equal("300000", App.Extra("MaturityAmount"));

            var Calculator = App.Calculator();
            Calculator.SetCalculationType(CalculationType.Maturity);
            // The other maturity type needs its own calculator with the same PolicyData; the MBM
            // row's 12 gives 12 x 10000 = 120000.
            Calculator.SetMaturityCalculationType(MaturityType.MaturitySumAssured);
            Calculator.SetPolicyData(Data);
            Calculator.SetDatabaseConnection(App.Database);
            Calculator.Calculate();
            Assert.Equal("120000", App.Extra("MaturityAmount"));
        }
    }
}
