/*
 * Puts a WCF ChannelFactory behind an interface: CreateChannel is mapped explicitly, while Close
 * and Abort come from the inherited CommunicationObject members.
 */
using System.ServiceModel;

namespace EnterpriseServiceWrapper.Core
{
    public class ChannelFactoryFacade<T> : ChannelFactory<T>, IChannelFactoryFacade<T>
    {
        public ChannelFactoryFacade(string endpointConfigurationName, EndpointAddress endpointAddress)
            : base(endpointConfigurationName, endpointAddress)
        { }

        T IChannelFactoryFacade<T>.CreateChannel() => CreateChannel();
    }
}
