// Stand-in for the example service, a server outside this repo.
using ServiceExample.Contracts;

namespace ServiceExample
{
    public class Service1 : IService1
    {
        public string GetData(int value)
        {
            return "Value: " + value;
        }
    }
}
