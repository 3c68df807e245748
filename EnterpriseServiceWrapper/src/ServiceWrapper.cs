/*
 * Runs a delegate against a freshly created service channel, then tears down both the channel and
 * the factory. Each Call asks the provider for a new factory, creates one channel and invokes the
 * delegate. Whether the delegate returns or throws, the channel is closed first and then the
 * factory, and either one is aborted if its close fails.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace EnterpriseServiceWrapper
{
    public class ServiceWrapper<TService> : IServiceWrapper<TService>
    {
        private readonly Core.IChannelFactoryProvider<TService> _channelFactoryProvider;

        public ServiceWrapper(Core.IChannelFactoryProvider<TService> channelFactoryProvider)
        {
            if (channelFactoryProvider == null)
            {
                throw new ArgumentNullException(nameof(channelFactoryProvider));
            }
            _channelFactoryProvider = channelFactoryProvider;
        }

        /// <summary>
        /// Builds the default provider, which reads configuration and throws ArgumentNullException
        /// when no endpoint can be resolved.
        /// </summary>
        public ServiceWrapper(string endpointConfigurationName = null, EndpointAddress endpointAddress = null)
        {
            _channelFactoryProvider = new Core.ChannelFactoryProvider<TService>(endpointConfigurationName, endpointAddress);
        }

        public virtual TResult Call<TResult>(Func<TService, TResult> func)
        {
            var factory = _channelFactoryProvider.CreateChannelFactory();
            // Declared outside the try so the finally block can tell whether CreateChannel
            // succeeded; if it threw, only the factory is cleaned up.
            var client = default(TService);
            try
            {
                client = factory.CreateChannel();
                // If the delegate keeps the client for later use, it will find the channel closed
                // once Call returns.
                return func.Invoke(client);
            }
            finally
            {
                // The client, when one was created, is closed before the factory; the cast assumes
                // every created channel also implements IClientChannel.
                if (client != null)
                {
                    CloseAbortClient((IClientChannel)client);
                }
                CloseAbortFactory(factory);
            }
        }

        /// <summary>
        /// The catch swallows any exception from Close, for example on a faulted channel or a
        /// timeout, and falls back to Abort. This way a close failure does not replace the result
        /// or exception of the delegate.
        /// </summary>
        public virtual void CloseAbortClient(IClientChannel client)
        {
            try
            {
                client.Close();
            }
            catch
            {
                client.Abort();
            }
        }

        /// <summary>
        /// Same close-or-abort pattern for the factory, run after the client so the channel is
        /// released before its factory.
        /// </summary>
        public virtual void CloseAbortFactory(Core.IChannelFactoryFacade<TService> factory)
        {
            try
            {
                factory.Close();
            }
            catch
            {
                factory.Abort();
            }
        }
    }
}
