/*
 * Runs each calculation type end to end on a fresh harness, inserting only the table rows that
 * calculation reads and asserting the extras handed to the success callback. Most expected values
 * are whole numbers compared as strings. The shared constants supply the tax split for plan 814
 * and a final-bonus row whose plan list must not match 814.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.OS;
using Java.Interop;
using Newtonsoft.Json;
using Xunit;
using static CommonFunctions.CommonFunctions;

namespace CommonFunction.Tests
{
    /// <summary>
    /// One test for each calculation, through Calculate and the listeners. Expected figures are
    /// worked out by hand from the rules in the code.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// STAX holds the first-year and later-year rates separated by a slash, which the first
        /// test expects back as 4.5 and 2.25.
        /// </summary>
        private const string Tax814 = "INSERT INTO PLANS (PLAN_NO, PLAN_TYPE, STAX) VALUES ('814', 'Endowment', '4.5/2.25')";
        // Lists a plan that holds 814's digits, ahead of 814's own row.
        private const string FinalBonusOf1814 = "INSERT INTO NewFinalBonus (Plans, FromTerm, ToTerm, FAB1, FAB2, FAB3, FAB4) VALUES ('1814', 15, 25, 1, 1, 1, 1)";

        [Fact]
        public void GoodsAndServiceTaxSplitsThePlansRates()
        {
            using Harness App = new Harness(Tax814);
            // The -1 defaults in the assertions would show if either extra were missing.
            var Result = App.Run(CalculationType.GoodsAndServiceTax, new PolicyData { PolicyPlan = "814" });
            Assert.Equal(4.5, Result.GetDoubleExtra("FirstYearTax", -1));
            Assert.Equal(2.25, Result.GetDoubleExtra("SecondYearTax", -1));
        }

        [Fact]
        public void SetDBFilePathCopiesTheShippedDatabaseWhereNoFileIs()
        {
            using Harness App = new Harness();
            // No SetDatabaseConnection call is made here; the test expects Calculate to create
            // this file and report one success.
            string Path = App.DatabasePath + ".copy";
            var Calculator = App.Calculator();
            Calculator.SetCalculationType(CalculationType.GoodsAndServiceTax);
            Calculator.SetPolicyData(new PolicyData { PolicyPlan = "814" });
            Calculator.SetDBFilePath(Path);
            Calculator.Calculate();
            Assert.True(File.Exists(Path));
            File.Delete(Path);
            Assert.Equal(1, App.Successes);
            // The tax extra is expected to be present with value 0, not the -1 default, since no
            // PLANS row for 814 is inserted.
            Assert.Equal(0, App.Result.GetDoubleExtra("FirstYearTax", -1));
        }

        [Fact]
        public void TotalPremiumPaidTaxesTheFirstYearApart()
        {
            using Harness App = new Harness(Tax814);
            // 36 months yearly: one payment at 4.5 % tax, two at 2.25 %.
            App.Run(CalculationType.TotalPremiumPaid, new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "Yly", PolicyBasicPremium = 10000,
                PolicyCom = "2020-03-15", PolicyNextDue = "2023-03-01"
            });
            // 10000 x 1.045 = 10450 for the first year plus 2 x 10000 x 1.0225 = 20450 for the
            // other two gives 30900.
            Assert.Equal("30900", App.Extra("TotalPremiumPaid"));
        }

        [Fact]
        public void PayingTermByPolicyTermReadsTheFlaggedRowForTheTerm()
        {
            using Harness App = new Harness(
                "INSERT INTO PAYING_TERMS_BY_POLICY_TERMS (PLANNO, POLICYTERM, PAYINGTERM, FLAG) VALUES (814, '20', '16', 1)",
                "INSERT INTO PAYING_TERMS_BY_POLICY_TERMS (PLANNO, POLICYTERM, PAYINGTERM, FLAG) VALUES (814, '25', '12', 0)",
                "INSERT INTO PAYING_TERMS_BY_POLICY_TERMS (PLANNO, POLICYTERM, PAYINGTERM, FLAG) VALUES (814, '25', '20', 1)");
            // Of the two rows for term 25, only the FLAG 1 row is expected to count, giving 20
            // rather than 12; the term-20 row plays no part.
            App.Run(CalculationType.PayingTermByPolicyTerm, new PolicyData { PolicyPlan = "814", PolicyTerm = 25, PolicyMode = "Y" });
            Assert.Equal("25", App.Extra("PolicyTerm"));
            Assert.Equal("20", App.Extra("PolicyPayingTerm"));
        }

        [Fact]
        public void SurvivalBenefitFollowsThePlansStoredSchedule()
        {
            using Harness App = new Harness("INSERT INTO PLANS (PLAN_NO, SB_YEAR, SB_BENEFIT) VALUES ('75', '4|8|12', '20|20|25')");
            var Result = App.Run(CalculationType.SurvaivalBenefit, new PolicyData
            {
                PolicyPlan = "75", PolicyMode = "Y", PolicyTerm = 16, PolicyPayingTerm = 16, PolicySum = 100000,
                PolicyCom = "2010-05-01"
            });
            // Each SB_YEAR entry pairs with the percentage at the same place in SB_BENEFIT: 20 %,
            // 20 % and 25 % of 100000.
            Assert.Equal(new[] { 4, 8, 12 }, Result.GetIntArrayExtra("SurvivalBenefitTerm"));
            Assert.Equal(new[] { 20000.0, 20000, 25000 }, Result.GetDoubleArrayExtra("SurvivalBenefitAmount"));
            // The due dates are the commencement date plus 4, 8 and 12 years.
            Assert.Equal(new[] { "2014-05-01", "2018-05-01", "2022-05-01" }, Result.GetStringArrayExtra("SurvivalBenefitDueDate"));
        }

        [Fact]
        public void CommissionBenefitBillsEachPremiumAndSurvivesAParcel()
        {
            using Harness App = new Harness(
                "INSERT INTO COMMRATE (PLAN, BONUSCOMN, T2_1, T2_23, T2_SUB) VALUES ('814', 'TRUE', 25, 7.5, 5)");
            var Result = App.Run(CalculationType.CommissionBenefit, new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "Y", PolicyPayingTerm = 3, PolicySum = 100000, PolicyBasicPremium = 10000,
                PolicyCom = "2020-01-10", PolicyNextDue = "2022-01-10"
            });
            // The list holds one entry per yearly bill, cast back from the parcelable list the
            // bundle stores.
            var Commissions = Result.Extras.GetParcelableArrayList("CommissionBundle").Cast<CommisionSerializecs>().ToList();
            // Bills in 2020, 2021 and 2022; the last is not paid yet.
            Assert.Equal(new[] { 2500.0, 0, 0 }, Commissions.Select(Item => Item.Comms.FirstComm));
            // First-year commission is 25 % of the 10000 premium, 2500, and the bonus commission
            // of 1000 is expected in the first year only.
            Assert.Equal(new[] { 1000.0, 0, 0 }, Commissions.Select(Item => Item.Comms.BonusComm));
            // T2_23's 7.5 % gives 750 in each of years two and three; the 5 % T2_SUB rate is
            // expected to play no part within a three-year paying term.
            Assert.Equal(new[] { 0, 750.0, 750 }, Commissions.Select(Item => Item.Comms.SecondComm));
            Assert.Equal(new[] { "2020-01-10", "2021-01-10", "2022-01-10" }, Commissions.Select(Item => Item.Comms.BillDate));
            // The 2022 bill has no pay date because the next due date, 2022-01-10, is that bill's
            // own date.
            Assert.Equal(new[] { "2020-01-10", "2021-01-10", null }, Commissions.Select(Item => Item.Comms.PayDate));

            // Android rebuilds each one through the creator exported as CREATOR.
            MethodInfo Export = typeof(CommisionSerializecs).GetMethods()
                .Single(Method => Method.GetCustomAttribute<ExportFieldAttribute>()?.Name == "CREATOR");
            // The exported method is invoked with no target, so it must be static.
            var Creator = (IParcelableCreator)Export.Invoke(null, null);
            foreach (CommisionSerializecs Item in Commissions)
            {
                Parcel Parcel = Parcel.Obtain();
                Item.WriteToParcel(Parcel, ParcelableWriteFlags.None);
                // Android parcels read from the current data position, which writing leaves at the
                // end, so the test rewinds before rebuilding.
                Parcel.SetDataPosition(0);
                var Copy = (CommisionSerializecs)Creator.CreateFromParcel(Parcel);
                // Comparing the JSON of both Comms objects checks every serialised field at once,
                // the null pay date included.
                Assert.Equal(JsonConvert.SerializeObject(Item.Comms), JsonConvert.SerializeObject(Copy.Comms));
            }
        }

        [Fact]
        public void RevivalChargesInterestOnTheLapsedPremium()
        {
            using Harness App = new Harness(Tax814);
            // Six months and fifteen days late count as 7 months: 6 at 9.5 % a year, then 1.
            // 10000 -> 10475 -> 10557.93; interest 558, plus 18 % gives 658.
            App.Run(CalculationType.Revival, new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicyBasicPremium = 10000,
                PolicyCom = "2020-01-10", PolicyNextDue = "2024-01-10", CalculationDate = "2024-07-25"
            });
            // 10000 x 9.5 % x 6/12 = 475, then 10475 x 9.5 % / 12 = 82.93; 557.93 rounds to 558,
            // and 558 x 1.18 = 658.44 gives 658.
            Assert.Equal("658", App.Extra("LateFee"));
            Assert.Equal("0", App.Extra("DiscountInLateFee"));
            Assert.Equal("1", App.Extra("InstDue"));
            // 10000 with the 2.25 % later-year tax is 10225, and adding the 658 late fee gives
            // 10883.
            Assert.Equal("10883", App.Extra("TotalPremiumDue"));
            // The lapse reaches 8 months on 2024-08-25.
            Assert.Equal("24-08-2024", App.Extra("ValidUpto"));
            // ValidTill is five years after the unpaid due date of 2024-01-10, and both revival
            // dates come in day-month-year form.
            Assert.Equal("10-01-2029", App.Extra("ValidTill"));
        }

        [Fact]
        public void MaturityAddsVestedInterimAndFinalBonus()
        {
            using Harness App = new Harness(
                "INSERT INTO NEWBONUS VALUES ('814', 2010, '16', '25', 0, 9999999, 40, 38)",
                "INSERT INTO NEWBONUS VALUES ('814', 2020, '16', '25', 0, 9999999, 48, 45)",
                FinalBonusOf1814,
                "INSERT INTO NewFinalBonus (Plans, FromTerm, ToTerm, FAB1, FAB2, FAB3, FAB4) VALUES ('14,814', 15, 25, 5, 10, 20, 30)");
            var Data = new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicySum = 200000,
                PolicyAge = "30", PolicyCom = "01/05/2010"
            };
            // A failure on the same calculator, with no database yet, does not stop the next run.
            var Calculator = App.Calculator();
            Calculator.SetCalculationType(CalculationType.Maturity);
            Calculator.SetPolicyData(Data);
            // This Calculate has no database connection yet, so it is expected to report a failure
            // before Run reuses the same calculator with the connection set.
            Calculator.Calculate();
            App.Run(CalculationType.Maturity, Data, Calculator);
            // Vested 200 x 40; interim 200 x 45 for the 10 years after 2020; final 200 x 30.
            Assert.Equal("8000", App.Extra("VestedBonus"));
            Assert.Equal("90000", App.Extra("InterimBonus"));
            // 6000 is 200 x 30 from the '14,814' row; a match on the earlier 1814 row would have
            // given 200.
            Assert.Equal("6000", App.Extra("FinalAdditionBonus"));
            // 200000 sum + 8000 vested + 90000 interim + 6000 final = 304000.
            Assert.Equal("304000", App.Extra("MaturityAmount"));
            Assert.Equal("2030-05-01", App.Extra("MaturityDate"));
            // The maturity date is 20 years after 01/05/2010, which is given day first, and the
            // last yearly premium falls one year earlier.
            Assert.Equal("2029-05-01", App.Extra("PremiumEndDate"));
        }

        [Fact]
        public void LoanSurrenderAppliesTheSurrenderRateToPaidUpAndBonus()
        {
            using Harness App = new Harness(
                "INSERT INTO PLANS (PLAN_NO, PLAN_TYPE, LOANS) VALUES ('162', 'Endowment', 1)",
                "INSERT INTO PAIDUPS VALUES ('162', '5', 250, 40)",
                "INSERT INTO SVTABLE VALUES ('162', '1')",
                "INSERT INTO SURVAL1A (DURATION, T20) VALUES ('5', 30)");
            // The inserted rows give a paid-up rate of 250 a thousand at year 5 and a surrender
            // factor of 30 for duration 5 under the T20 column.
            App.Run(CalculationType.LoanSurrender, new PolicyData
            {
                PolicyPlan = "162", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicySum = 100000,
                PolicyBasicPremium = 5000, PolicyAge = "30", PolicyCom = "01/04/2015", PolicyNextDue = "2020-04-01",
                CalculationDate = "2020-04-01"
            });
            // Five years: guaranteed 50 a thousand a year, paid-up 250 a thousand, and 30 % of both.
            Assert.Equal("25000", App.Extra("GuaranteedSurrenderValue"));
            Assert.Equal("25000", App.Extra("PaidUpAmount"));
            Assert.Equal("15000", App.Extra("SurrenderAmount"));
            // The loan is 90 % of the 15000 surrender value.
            Assert.Equal("13500", App.Extra("LoanVal"));
        }

        [Fact]
        public void AnnuityOfADeferredPlanFallsAfterTheDefermentAndOneModeInterval()
        {
            using Harness App = new Harness();
            App.Run(CalculationType.Annuity, new PolicyData
            {
                PolicyPlan = "850", PolicyTerm = 10, PolicyCom = "15/02/2020", AnnuityMode = "Q", AnnuityAmount = 12345.6
            });
            // Term 10 from 15/02/2020 reaches 2030-02-15, and one quarterly interval more gives
            // 2030-05-15.
            Assert.Equal("2030-05-15", App.Extra("AnnuityDate"));
            // 12345.6 rounds to 12346.
            Assert.Equal("12346", App.Extra("AnnuityAmount"));
        }

        [Fact]
        public void RiskCoverAddsTheLatestBonusForTheYearsPaid()
        {
            using Harness App = new Harness(
                "INSERT INTO NEWBONUS VALUES ('814', 2020, '16', '25', 0, 9999999, 48, 45)",
                FinalBonusOf1814,
                "INSERT INTO NewFinalBonus (Plans, FromTerm, ToTerm, FAB1, FAB2, FAB3, FAB4) VALUES ('814,815', 15, 25, 5, 10, 20, 30)");
            App.Run(CalculationType.RiskCover, new PolicyData
            {
                PolicyPlan = "814", PolicyMode = "Y", PolicyTerm = 20, PolicyPayingTerm = 20, PolicySum = 200000,
                PolicyAge = "30", PolicyCom = "01/04/2015", PolicyNextDue = "2020-04-01"
            });
            // Five years paid at the 2020 rate of 45 a thousand; final addition 30 a thousand.
            Assert.Equal("200000", App.Extra("BasicAmount"));
            // 5 x 45 x 200 = 45000; the 2020 row's 45, not its 48, is the expected rate.
            Assert.Equal("45000", App.Extra("TotalBonus"));
            // 200 x 30 from the '814,815' row, again skipping the 1814 row listed first.
            Assert.Equal("6000", App.Extra("FinalAdditionBonus"));
            Assert.Equal("0", App.Extra("LoyaltyAddition"));
        }
    }
}
