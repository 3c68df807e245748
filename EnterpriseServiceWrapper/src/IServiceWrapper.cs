/*
 * Runs one operation against a TService channel and returns its result.
 */
using System;
using System.ServiceModel;

namespace EnterpriseServiceWrapper
{
    public interface IServiceWrapper<TService>
    {
        TResult Call<TResult>(Func<TService, TResult> func);
    }
}
