/*
 * Builds WCF channel factories for a URL and ends channels made from them. ChannelFactory picks a
 * binding from the URL's scheme, gives open, close, send and receive one shared timeout, sets
 * credentials only when a user name is given, and with trace on adds a behavior that logs each
 * request and reply through log4net. TestChannelFactory lets a caller keep a cached factory until
 * it faults and then build a new one; Close and Abort take a channel typed as object and end it
 * through ICommunicationObject.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using log4net;

namespace Nornenia.SAP
{
    /// <summary>
    /// Creates and checks WCF channel factories; the binding follows the scheme of the URL
    /// (http, https, net.tcp, net.pipe).
    /// </summary>
    public class WcfProxy
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WcfProxy));

        /// <summary>
        /// Returns the factory if it can still be used, otherwise null (a faulted factory is aborted and dropped).
        /// </summary>
        public ChannelFactory<T> TestChannelFactory<T>(ref ChannelFactory<T> factory)
        {
            // A faulted factory cannot open channels any more, so it is aborted and the caller's
            // field is cleared through ref; a null result tells the caller to call ChannelFactory
            // again.
            if (factory != null && factory.State == CommunicationState.Faulted)
            {
                factory.Abort();
                factory = null;
            }
            return factory;
        }

        public ChannelFactory<T> ChannelFactory<T>(string url, TimeSpan timeout, bool trace, string user, string pass)
        {
            // A null or empty user means no credentials at all: the HTTP bindings then use no
            // client credential type and the credential block below is skipped.
            bool withUser = !string.IsNullOrEmpty(user);
            Binding binding = CreateBinding(new Uri(url).Scheme, withUser);
            binding.OpenTimeout = binding.CloseTimeout = binding.SendTimeout = binding.ReceiveTimeout = timeout;

            var factory = new ChannelFactory<T>(binding, new EndpointAddress(url));
            if (withUser)
            {
                factory.Credentials.UserName.UserName = user;
                factory.Credentials.UserName.Password = pass;
                // Both user-name and Windows credentials get the same pair, so whichever the
                // chosen binding asks for is filled: Basic on the HTTP bindings, Windows on
                // net.tcp and net.pipe with their default security.
                factory.Credentials.Windows.ClientCredential = new System.Net.NetworkCredential(user, pass);
            }
            if (trace)
                factory.Endpoint.EndpointBehaviors.Add(new TraceBehavior());
            return factory;
        }

        private static Binding CreateBinding(string scheme, bool withUser)
        {
            switch (scheme)
            {
                case "net.pipe": return new NetNamedPipeBinding();
                case "net.tcp": return new NetTcpBinding();
                // For https the transport does the security; the client credential is Basic when a
                // user is given and None otherwise.
                case "https": return new BasicHttpBinding(BasicHttpSecurityMode.Transport) { Security = { Transport = { ClientCredentialType = withUser ? HttpClientCredentialType.Basic : HttpClientCredentialType.None } } };
                default:
                    // Any other scheme, plain http included, falls here; with a user,
                    // TransportCredentialOnly sends Basic credentials over the HTTP transport,
                    // without one the binding has no security.
                    var binding = new BasicHttpBinding(withUser ? BasicHttpSecurityMode.TransportCredentialOnly : BasicHttpSecurityMode.None);
                    if (withUser)
                        binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                    return binding;
            }
        }

        /// <summary>
        /// If Close throws, for example on a faulted channel, Abort still releases it. A channel
        /// that is not an ICommunicationObject fails the cast inside the try, and the same cast in
        /// Abort then lets InvalidCastException escape.
        /// </summary>
        public static void Close(object channel)
        {
            try
            {
                ((ICommunicationObject)channel).Close();
            }
            catch (Exception)
            {
                Abort(channel);
            }
        }

        public static void Abort(object channel)
        {
            ((ICommunicationObject)channel).Abort();
        }

        /// <summary>
        /// Logs each request and reply of a channel.
        /// </summary>
        private class TraceBehavior : IEndpointBehavior, IClientMessageInspector
        {
            /// <summary>
            /// Adding itself as message inspector makes BeforeSendRequest and AfterReceiveReply run
            /// on each call; the other behavior members stay empty because only the client side is
            /// used.
            /// </summary>
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { clientRuntime.MessageInspectors.Add(this); }
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
            public void Validate(ServiceEndpoint endpoint) { }

            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                log.InfoFormat("WCF request to {0}: {1}", channel.RemoteAddress, request);
                // No correlation state is needed, so null is what AfterReceiveReply later
                // receives.
                return null;
            }

            public void AfterReceiveReply(ref Message reply, object correlationState)
            {
                log.InfoFormat("WCF reply: {0}", reply);
            }
        }
    }
}
