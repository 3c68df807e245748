/*
 * Tests for ServiceWrapper<T>: its constructors resolve configuration or reject a null provider,
 * and Call runs a caller's lambda against a channel and then cleans up. Most Call tests build a
 * chain of substitutes (provider, then factory facade, then a channel that is both the contract
 * and IClientChannel) and use closure flags to record which of Close and Abort the wrapper
 * invokes. The tests cover three cases: Close succeeds, Close throws and Abort follows, and the
 * lambda throws while both Close calls still happen. One test self-hosts the real Service1 so Call
 * makes a real round trip.
 */
using System;
using System.ServiceModel;
using EnterpriseServiceWrapper.Core;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using NSubstitute;
using ServiceExample;
using ServiceExample.Contracts;

namespace EnterpriseServiceWrapper.UnitTests
{
    /// <summary>
    /// Unit tests for <see cref="ServiceWrapper{T}"/> class.
    /// </summary>
    [TestClass]
    public class ServiceWrapperTests
    {
        /// <summary>
        /// Tests that the Constructor works by finding teh binding.
        /// </summary>
        [TestMethod]
        public void ServiceWrapperConstructor_ShouldLocateBinding()
        {
            // Declared outside the lambda so the instance built inside the action can be asserted
            // after ShouldNotThrow runs it.
            ServiceWrapper<IService1> sw = null;
            Action act = () =>
                {
                    sw = new ServiceWrapper<IService1>();
                };

            act.ShouldNotThrow();
            sw.Should().NotBeNull();
        }

        /// <summary>
        /// Tests that the Constructor uses the name when locating the endpoint.
        /// </summary>
        [TestMethod]
        public void ServiceWrapperConstructor_ShouldLocateBinding_FromName()
        {
            ServiceWrapper<IService1> sw = null;
            Action act = () =>
                {
                    sw = new ServiceWrapper<IService1>("BasicHttpBinding_IService1");
                };

            act.ShouldNotThrow();
            sw.Should().NotBeNull();
        }

        /// <summary>
        /// Tests that the Constructor uses the name and endpoint.
        /// </summary>
        [TestMethod]
        public void ServiceWrapperConstructor_ShouldPassNameAndEndPoint()
        {
            var endpoint = new EndpointAddress(
                              "http://localhost:8733/Design_Time_Addresses/ServiceExample/Service1/");
            var target = new ServiceWrapper<IService1>("BasicHttpBinding_IService1", endpoint);
            target.Should().NotBeNull();
        }

        /// <summary>
        /// Tests that the Constructor uses the endpoint.
        /// </summary>
        [TestMethod]
        public void ServiceWrapperConstructor_ShouldPassEndpoint()
        {
            ServiceWrapper<IService1> sw = null;
            // Constructing with an address that has no service behind it is expected to succeed,
            // so the constructor must not contact the service.
            EndpointAddress endpointAddress = new EndpointAddress(
                                       "http://localhost:8733/Design_Time_Addresses/ServiceExample/Service1/FAKE");
            
            Action act = () =>
                {
                    sw = new ServiceWrapper<IService1>(null, endpointAddress);
                };
            act.ShouldNotThrow();
            sw.Should().NotBeNull();
        }

        /// <summary>
        /// Tests that the Constructor throws when the provider is null.
        /// </summary>
        [TestMethod]
        public void ServiceWrapperConstructor_ShouldRaiseNullArgumentException()
        {
            Action act = () =>
                {
                    // The cast picks the provider overload, since a bare null would be ambiguous
                    // with the string-name constructor.
                    new ServiceWrapper<IService1>((IChannelFactoryProvider<IService1>)null);
                };

            // ArgumentNullException puts the parameter name into its Message, so this checks which
            // argument was rejected.
            act.ShouldThrow<ArgumentNullException>()
                .Where(e => e.Message.Contains("channelFactoryProvider"));
        }

        /// <summary>
        /// Tests the <see cref="ServiceWrapper{T}.Call{TR}"/> method.
        /// </summary>
        [TestMethod]
        public void Call_ShouldCloseChannel()
        {
            // One substitute implements both interfaces, so the casts below reach the same object
            // whose Close and Abort the wrapper drives.
            var mockService = Substitute.For<IService1, IClientChannel>();
            // A random value means the result can only have come from the stubbed GetData, not
            // from a default.
            var expected = Guid.NewGuid().ToString("N");
            mockService.GetData(Arg.Any<int>()).ReturnsForAnyArgs(expected);

            // The flags are captured by the callbacks and read after Call returns to see which
            // cleanup path ran.
            bool clientCloseWasCalled = false;
            ((IClientChannel)mockService).When(x => x.Close()).Do(info => { clientCloseWasCalled = true; });

            bool clientAbortWasCalled = false;
            ((IClientChannel)mockService).When(x => x.Abort()).Do(info => { clientAbortWasCalled = true; });

            var mockFactory = Substitute.For<IChannelFactoryFacade<IService1>>();
            mockFactory.CreateChannel().ReturnsForAnyArgs(mockService);

            bool factoryCloseWasCalled = false;
            mockFactory.When(x => x.Close()).Do(info => { factoryCloseWasCalled = true; });

            bool factoryAbortWasCalled = false;
            mockFactory.When(x => x.Abort()).Do(info => { factoryAbortWasCalled = true; });

            var mockProvider = Substitute.For<IChannelFactoryProvider<IService1>>();
            // The provider is the wrapper's only source of a factory, so this chain replaces all
            // WCF configuration.
            mockProvider.CreateChannelFactory().Returns(mockFactory);

            var target = new ServiceWrapper<IService1>(mockProvider);
            string result = target.Call(service1 => service1.GetData(4));

            // On success both the channel and the factory are expected to be closed and neither
            // aborted.
            clientCloseWasCalled.Should().BeTrue();
            clientAbortWasCalled.Should().BeFalse();
            factoryCloseWasCalled.Should().BeTrue();
            factoryAbortWasCalled.Should().BeFalse();
            result.ShouldAllBeEquivalentTo(expected);
        }

        /// <summary>
        /// Tests the <see cref="ServiceWrapper{T}.Call{TR}"/> method.
        /// </summary>
        [TestMethod]
        public void Call_ShouldAbort_OnError()
        {
            var mockService = Substitute.For<IService1, IClientChannel>();
            var expected = Guid.NewGuid().ToString("N");
            mockService.GetData(Arg.Any<int>()).ReturnsForAnyArgs(expected);

            bool clientCloseWasCalled = false;
            ((IClientChannel)mockService).When(x => x.Close()).Do(info =>
            {
                clientCloseWasCalled = true;
                // A failing Close should make the wrapper fall back to Abort, and the exception is
                // expected not to escape Call.
                throw new Exception("Close Error.");
            });

            bool clientAbortWasCalled = false;
            ((IClientChannel)mockService).When(x => x.Abort()).Do(info => { clientAbortWasCalled = true; });

            var mockFactory = Substitute.For<IChannelFactoryFacade<IService1>>();
            mockFactory.CreateChannel().ReturnsForAnyArgs(mockService);

            bool factoryCloseWasCalled = false;
            mockFactory.When(x => x.Close()).Do(info =>
            {
                factoryCloseWasCalled = true;
                // The factory's Close fails too, so the fallback is checked separately for the
                // factory.
                throw new Exception("Close Error.");
            });

            bool factoryAbortWasCalled = false;
            mockFactory.When(x => x.Abort()).Do(info => { factoryAbortWasCalled = true; });

            var mockProvider = Substitute.For<IChannelFactoryProvider<IService1>>();
            mockProvider.CreateChannelFactory().Returns(mockFactory);

            var target = new ServiceWrapper<IService1>(mockProvider);
            string result = target.Call(service1 => service1.GetData(4));

            // Both Close attempts happened, both were followed by Abort, and the service result
            // was still returned.
            clientCloseWasCalled.Should().BeTrue();
            clientAbortWasCalled.Should().BeTrue();
            factoryCloseWasCalled.Should().BeTrue();
            factoryAbortWasCalled.Should().BeTrue();
            result.ShouldAllBeEquivalentTo(expected);
        }

        /// <summary>
        /// Tests that <see cref="ServiceWrapper{T}.Call{TR}"/> reaches a live service at the supplied address.
        /// </summary>
        [TestMethod]
        public void Call_ShouldReturnServiceAnswer_AtSuppliedAddress()
        {
            // Another port than the configured 8733, so the call only succeeds when the supplied
            // address is kept.
            var address = "http://localhost:8734/Design_Time_Addresses/ServiceExample/Service1/";
            // Port 8734 differs from the configured 8733, so a reply proves the wrapper used the
            // supplied address.
            var host = new ServiceHost(typeof(Service1));
            host.AddServiceEndpoint(typeof(IService1), new BasicHttpBinding(), address);
            host.Open();
            // The finally closes the host even when an assertion fails, so the listener on the
            // port is released for later tests.
            try
            {
                // A null name with an explicit address, the same combination the provider tests
                // accept without throwing.
                var target = new ServiceWrapper<IService1>(null, new EndpointAddress(address));
                string result = target.Call(service1 => service1.GetData(7));

                // The expected text comes from calling Service1 directly, so the test does not
                // hard-code the service's reply format.
                result.Should().Be(new Service1().GetData(7));
            }
            finally
            {
                host.Close();
            }
        }

        /// <summary>
        /// Tests that <see cref="ServiceWrapper{T}.Call{TR}"/> lets the caller's exception through and still closes.
        /// </summary>
        [TestMethod]
        public void Call_ShouldRethrowAndClose_WhenFuncThrows()
        {
            // GetData is left unstubbed because the lambda throws before calling it.
            var mockService = Substitute.For<IService1, IClientChannel>();
            var mockFactory = Substitute.For<IChannelFactoryFacade<IService1>>();
            mockFactory.CreateChannel().ReturnsForAnyArgs(mockService);
            var mockProvider = Substitute.For<IChannelFactoryProvider<IService1>>();
            mockProvider.CreateChannelFactory().Returns(mockFactory);

            var target = new ServiceWrapper<IService1>(mockProvider);
            var error = new InvalidOperationException("Caller Error.");
            // The type argument is written out because a lambda that only throws gives nothing to
            // infer TR from.
            Action act = () => target.Call<string>(service1 => { throw error; });

            // Comparing by reference checks the caller's own exception comes out, not a wrapped or
            // new one.
            act.ShouldThrow<InvalidOperationException>().Where(e => e == error);
            ((IClientChannel)mockService).Received(1).Close();
            // Together with the channel check above, this requires cleanup to run exactly once
            // even when the lambda fails.
            mockFactory.Received(1).Close();
        }
    }
}
