/*
 * Supplies new channel factories for T and looks up matching client endpoints in configuration.
 */
using System.ServiceModel.Configuration;

namespace EnterpriseServiceWrapper.Core
{
    public interface IChannelFactoryProvider<T>
    {
        IChannelFactoryFacade<T> CreateChannelFactory();

        ChannelEndpointElement GetChannelEndpoint(string endpointConfigurationName = null);
    }
}
