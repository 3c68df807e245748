/*
 * Runs a business operation by sending a GetData(5) call on IService1 through a service wrapper
 * and returning its string result.
 */
using EnterpriseServiceWrapper;
using ServiceExample.Contracts;

namespace ExampleUsage
{
    public class MyBizClass
    {
        private readonly IServiceWrapper<IService1> _serviceWrapper;

        public MyBizClass(IServiceWrapper<IService1> serviceWrapper = null)
        {
            // Without an injected wrapper, a new ServiceWrapper is built here.
            _serviceWrapper = serviceWrapper ?? new ServiceWrapper<IService1>();
        }

        public string DoBuisinessStuff()
        {
            return _serviceWrapper.Call(service1 => service1.GetData(5));
        }
    }
}
