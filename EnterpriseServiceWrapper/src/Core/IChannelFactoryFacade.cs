/*
 * A narrow channel-factory surface: create a channel, then close or abort the factory.
 */
using System.ServiceModel;

namespace EnterpriseServiceWrapper.Core
{
    public interface IChannelFactoryFacade<T>
    {
        T CreateChannel();

        void Close();

        void Abort();
    }
}
