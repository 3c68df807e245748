using System;
using EnterpriseServiceWrapper.Core;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ServiceExample.Contracts;

namespace EnterpriseServiceWrapper.UnitTests.Core
{
    /// <summary>
    /// Unit tests for <see cref="ChannelFactoryProvider{T}"/> class.
    /// </summary>
    [TestClass]
    public class ChannelFactoryProviderTests
    {
        /// <summary>
        /// Tests that the Constructor works by finding teh binding.
        /// </summary>
        [TestMethod]
        public void ChannelFactoryProvider_Constructor()
        {
            // cf is declared outside the lambda so the instance built inside the action can still
            // be checked after the action runs.
            ChannelFactoryProvider<IService1> cf = null;
            Action act = () =>
                {
                    cf = new ChannelFactoryProvider<IService1>(null, null);
                };

            // Only ArgumentNullException is ruled out here, so a null name and a null address are
            // expected to be accepted rather than rejected.
            act.ShouldNotThrow<ArgumentNullException>();
            cf.Should().NotBeNull();
        }

        /// <summary>
        /// Tests that the Constructor uses the name when locating the binding.
        /// </summary>
        [TestMethod]
        public void ChannelFactoryProvider_Constructor_ShouldPassName()
        {
            ChannelFactoryProvider<IService1> cf = null;
            Action act = () =>
            {
                cf = new ChannelFactoryProvider<IService1>("BasicHttpBinding_IService1", null);
            };

            act.ShouldNotThrow<ArgumentNullException>();
            cf.Should().NotBeNull();

            // With two endpoints for the contract, the address comes from the named one, not the first.
            var factory = (ChannelFactoryFacade<IService1>)new ChannelFactoryProvider<IService1>("BasicHttpBinding_IService1_Second").CreateChannelFactory();
            factory.Endpoint.Address.Uri.ShouldBeEquivalentTo(new Uri("http://localhost:8735/Design_Time_Addresses/ServiceExample/Service1/"));
        }

        /// <summary>
        /// Tests that the Constructor uses the endpoint.
        /// </summary>
        [TestMethod]
        public void ChannelFactoryProvider_Constructor_ShouldPassEndpoint()
        {
            ChannelFactoryProvider<IService1> cf = null;
            Action act = () =>
            {
                // This address is the same one GetChannelEndpoint_ShouldFindConfigElement expects
                // from configuration.
                cf = new ChannelFactoryProvider<IService1>(null, new System.ServiceModel.EndpointAddress("http://localhost:8733/Design_Time_Addresses/ServiceExample/Service1/"));
            };

            act.ShouldNotThrow<ArgumentNullException>();
            cf.Should().NotBeNull();
        }

        /// <summary>
        /// Tests that the <see cref="ChannelFactoryProvider{T}.GetChannelEndpoint"/> method gets the endpoint from the configuration.
        /// </summary>
        [TestMethod]
        public void GetChannelEndpoint_ShouldFindConfigElement()
        {
            // With no name and no address, the endpoint is looked up in the test project's
            // configuration. The asserted address and name must match that configuration file, so
            // editing it breaks this test.
            var cf = new ChannelFactoryProvider<IService1>(null, null);
            var element = cf.GetChannelEndpoint();
            element.Should().NotBeNull();
            element.Address.ShouldBeEquivalentTo("http://localhost:8733/Design_Time_Addresses/ServiceExample/Service1/");
            element.Name.ShouldBeEquivalentTo("BasicHttpBinding_IService1");
        }

        /// <summary>
        /// Tests that the <see cref="ChannelFactoryProvider{T}.CreateChannelFactory"/> method gets a channel factory.
        /// </summary>
        [TestMethod]
        public void CreateChannelFactory_ShouldReturnFactory()
        {
            // The null name and address leave configuration as the only source for the factory's
            // endpoint.
            var cf = new ChannelFactoryProvider<IService1>(null, null);
            var factory = cf.CreateChannelFactory();
            factory.Should().NotBeNull();
        }

        /// <summary>
        /// Tests that the Constructor names the missing value when no endpoint is configured for the contract.
        /// </summary>
        [TestMethod]
        public void ChannelFactoryProvider_Constructor_ShouldThrow_WhenNotConfigured()
        {
            // No configured endpoint has IDisposable as its contract.
            Action noName = () => new ChannelFactoryProvider<IDisposable>();
            Action noAddress = () => new ChannelFactoryProvider<IDisposable>("BasicHttpBinding_IService1");

            noName.ShouldThrow<ArgumentNullException>().Where(e => e.ParamName == "endpointConfigurationName");
            noAddress.ShouldThrow<ArgumentNullException>().Where(e => e.ParamName == "endpointAddress");
        }
    }
}
