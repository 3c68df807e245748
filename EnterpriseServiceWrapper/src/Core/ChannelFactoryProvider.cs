/*
 * Works out the endpoint configuration name and address that a channel factory for contract T
 * needs, then builds factories from them. The constructor fills in any missing value from the
 * first matching client endpoint in the application's system.serviceModel/client configuration. It
 * throws if either value is still missing, and otherwise stores both. Each CreateChannelFactory
 * call then makes a new facade from that fixed pair.
 */
using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace EnterpriseServiceWrapper.Core
{
    public class ChannelFactoryProvider<T> : IChannelFactoryProvider<T>
    {
        private readonly string _endpointConfigurationName;
        private readonly EndpointAddress _endpointAddress;

        public ChannelFactoryProvider(string endpointConfigurationName = null, EndpointAddress endpointAddress = null)
        {
            // Configuration is read only when something is missing; if both values are given,
            // GetChannelEndpoint is never called. A given name narrows the lookup: name "A" with
            // no address matches only an endpoint named "A" whose contract is T's full name.
            if (string.IsNullOrWhiteSpace(endpointConfigurationName) || endpointAddress == null)
            {
                var channelEndpoint = GetChannelEndpoint(endpointConfigurationName);
                if (channelEndpoint != null)
                {
                    if (string.IsNullOrWhiteSpace(endpointConfigurationName))
                    {
                        endpointConfigurationName = channelEndpoint.Name;
                    }

                    if (endpointAddress == null)
                    {
                        // Only the configured Uri is taken here; an address passed in by the
                        // caller is kept as it is.
                        endpointAddress = new EndpointAddress(channelEndpoint.Address);
                    }
                }
            }

            // Reached when the name was blank and no configured endpoint matched, even if an
            // address was supplied.
            if (string.IsNullOrWhiteSpace(endpointConfigurationName))
            {
                throw new ArgumentNullException(nameof(endpointConfigurationName), "Either the argument was not supplied or ChannelFactoryProvider GetChannelEndpoint could not find the service binding. Make sure the contract attribute in the endpoint binding has the full name spaced address to the service interface, or pass the endpoint name to the constructor.");
            }

            if (endpointAddress == null)
            {
                throw new ArgumentNullException(nameof(endpointAddress), "Either the argument was not supplied or ChannelFactoryProvider GetChannelEndpoint could not find the service binding. Make sure the contract attribute in the endpoint binding has the full name spaced address to the service interface, or pass the endpoint name to the constructor.");
            }

            _endpointConfigurationName = endpointConfigurationName;
            _endpointAddress = endpointAddress;
        }

        /// <summary>
        /// Returns the first client endpoint whose contract equals the type's full name, and whose
        /// name equals the given one when a name is given, or null when none matches.
        /// </summary>
        public ChannelEndpointElement GetChannelEndpoint(string endpointConfigurationName = null)
        {
            var clientSection = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
            var channelEndpoints = clientSection.Endpoints.Cast<ChannelEndpointElement>();

            // Both comparisons are ordinal and case-sensitive, so the contract attribute must
            // equal typeof(T).FullName exactly; for a nested interface that name contains '+'.
            return channelEndpoints.FirstOrDefault(c => c.Contract.Equals(typeof(T).FullName) && (string.IsNullOrWhiteSpace(endpointConfigurationName) || c.Name == endpointConfigurationName));
        }

        public virtual IChannelFactoryFacade<T> CreateChannelFactory()
        {
            // Each call makes a new factory that the caller owns and must close or abort.
            return new ChannelFactoryFacade<T>(_endpointConfigurationName, _endpointAddress);
        }
    }
}
