// Stand-in for the example service, a server outside this repo: its contract, with the only
// member that is called.
using System.ServiceModel;

namespace ServiceExample.Contracts
{
    [ServiceContract]
    public interface IService1
    {
        [OperationContract]
        string GetData(int value);
    }
}
