/*
 * Defines two separate callbacks: success delivers a calculation type with an Android Intent,
 * while failure delivers only the exception message text.
 */
using Android.Content;
using Android.Provider;
using Newtonsoft.Json;
using System;

namespace CommonFunction
{
    public interface IOnCalcualtionSuccess
    {
        public void OnCalcualtionSuccess(CommonFunctions.CommonFunctions.CalculationType Type, Intent Data);
    }
    public interface IOnCalculationFailed
    {
        public void OnCalculationFailed(string ExceptionMessage);

    }
}
