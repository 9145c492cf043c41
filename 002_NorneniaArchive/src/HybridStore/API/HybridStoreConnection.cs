using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Linq;

namespace HybridStore.API
{
    /// <summary>
    /// <para>Zarządza parametrami połączenia do usługi WCF archiwum.</para>
    /// <para>Obsługuje połączenia nazwane (net.pipe), http, https oraz net.tcp.</para>
    /// </summary>
    public class HybridStoreConnection
    {
        /// <summary>
        /// Tworzy parametry połączenia, działającego w trybie połączenia nazwanego.
        /// </summary>
        /// <param name="secure">Czy używać zabezpieczenia transportu.</param>
        /// <returns>Parametry połączenia.</returns>
        public static System.ServiceModel.NetNamedPipeBinding CreateNamedPipeBinding(bool secure = false)
        {
            // Transport security is used only when secure is true; otherwise the pipe runs with no
            // security. The limits below let streamed messages of any size through, 25 MB per
            // read.
            var namedPipeBinding = new NetNamedPipeBinding(secure ? NetNamedPipeSecurityMode.Transport : NetNamedPipeSecurityMode.None)
            {
                MaxConnections = 50,
                Namespace = API.Namespace,
                TransferMode = TransferMode.Streamed,
                ReaderQuotas = { MaxStringContentLength = int.MaxValue, MaxBytesPerRead = 1024 * 1024 * 25, MaxArrayLength = int.MaxValue},
                MaxReceivedMessageSize = long.MaxValue,
                SendTimeout = TimeSpan.FromMinutes(30),
            };

            return namedPipeBinding;
        }

        /// <summary>
        /// Tworzy parametry połączenia, działającego w trybie protokołu http (niezabezpieczonego).
        /// </summary>
        /// <returns>Parametry połączenia.</returns>
        public static System.ServiceModel.BasicHttpBinding CreateBasicHttpBinding()
        {
            // Uchwyt w BasicHttpBinding do bug u Microsoft z konwertem utf-8 w niektórych konfiguracjach z mono
            // wydany ze znakiem ? a w ?adkach bez polskich liter ciągłe ???????.
            // http://stackoverflow.com/questions/9416848/soap-xml-die-when-beginning-with-%C4%85-character
            var basicHttpBinding = new System.ServiceModel.BasicHttpBinding(BasicHttpSecurityMode.None);
            // The default TextEncoding is cloned before its fallback is changed, so the shared
            // encoding instance itself is never modified.
            Encoding utf8ReplacementFallback = (Encoding) basicHttpBinding.TextEncoding.Clone();
            // A character UTF-8 cannot encode is written as ">" instead of throwing during
            // serialization.
            utf8ReplacementFallback.EncoderFallback = new EncoderReplacementFallback(">");
            basicHttpBinding.TextEncoding = utf8ReplacementFallback;

            basicHttpBinding.Namespace = API.Namespace;
            basicHttpBinding.TransferMode = TransferMode.Streamed;
            // Mtom goes with Streamed transfer so that large binary content is not base64-inlined
            // in the SOAP text.
            basicHttpBinding.MessageEncoding = WSMessageEncoding.Mtom;
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = 1024 * 1024 * 25;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            // With long.MaxValue any message size is accepted; the quotas above still cap each
            // single read at 25 MB.
            basicHttpBinding.MaxReceivedMessageSize = long.MaxValue;
            basicHttpBinding.SendTimeout = TimeSpan.FromMinutes(30);
            return basicHttpBinding;
        }

        /// <summary>
        /// Tworzy parametry połączenia, działającego w trybie protokołu https (zabezpieczonego certyfikatem SSL).
        /// </summary>
        /// <returns>Parametry połączenia.</returns>
        public static System.ServiceModel.BasicHttpsBinding CreateBasicHttpsBinding()
        {
            // Uchwyt w BasicHttpBinding do bug u Microsoft z konwertem utf-8 w niektórych konfiguracjach z mono
            // wydany ze znakiem ? a w ?adkach bez polskich liter ciągłe ???????.
            // http://stackoverflow.com/questions/9416848/soap-xml-die-when-beginning-with-%C4%85-character
            var basicHttpBinding = new System.ServiceModel.BasicHttpsBinding(BasicHttpsSecurityMode.Transport);
            // Same encoder fallback as the plain http binding: the encoding is cloned, then
            // unencodable characters become ">".
            Encoding utf8ReplacementFallback = (Encoding) basicHttpBinding.TextEncoding.Clone();
            utf8ReplacementFallback.EncoderFallback = new EncoderReplacementFallback(">");
            basicHttpBinding.TextEncoding = utf8ReplacementFallback;

            basicHttpBinding.Namespace = API.Namespace;
            basicHttpBinding.TransferMode = TransferMode.Streamed;
            basicHttpBinding.MessageEncoding = WSMessageEncoding.Mtom;
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = 1024 * 1024 * 25;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            basicHttpBinding.MaxReceivedMessageSize = long.MaxValue;
            basicHttpBinding.SendTimeout = TimeSpan.FromMinutes(30);
            // The server certificate secures the channel, and the client sends no credential of
            // its own.
            basicHttpBinding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.None;
            return basicHttpBinding;
        }

        /// <summary>
        /// Tworzy parametry połączenia, działającego za pośrednictwem TCP.
        /// </summary>
        /// <param name="secure">Czy używać zabezpieczenia transportu.</param>
        /// <returns>Parametry połączenia.</returns>
        public static NetTcpBinding CreateNetTcpBinding(bool secure = false)
        {
            // The Message credential setting only matters if message security is on; with
            // SecurityMode.None or Transport it is inert.
            var netTcpBinding = new NetTcpBinding(secure ? SecurityMode.Transport : SecurityMode.None)
            {
                Security = { Message = { ClientCredentialType = MessageCredentialType.None } },
                MaxConnections = 50,
                Namespace = API.Namespace,
                TransferMode = TransferMode.Streamed,
                ReaderQuotas = { MaxStringContentLength = int.MaxValue, MaxBytesPerRead = 1024 * 1024 * 25, MaxArrayLength = int.MaxValue },
                MaxReceivedMessageSize = long.MaxValue,
                SendTimeout = TimeSpan.FromMinutes(30),
            };
            return netTcpBinding;
        }

        /// <summary>
        /// Parsed form of a connection string. A zero timeOut means the default of 60 minutes is
        /// used in CreateBinding.
        /// </summary>
        public class ConnectionSettings
        {
            public Uri url;
            /// <summary>
            /// Dla bindingu ipc i net.tcp inidykuje uzywanie połączenia bezpiecznego
            /// </summary>
            public bool? secure;
            public TimeSpan timeOut;
        }

        /// <summary>
        /// Czy podany connection string jest adresem URL
        /// </summary>
        /// <param name="urlOrName"></param>
        /// <returns></returns>
        public static bool IsUrl(string urlOrName)
        {
            // The prefixes are compared case-insensitively; anything else counts as a
            // configuration name. A null argument throws.
            if (
            urlOrName.StartsWith("net.pipe://", StringComparison.InvariantCultureIgnoreCase)
            || urlOrName.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase)
            || urlOrName.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase)
            || urlOrName.StartsWith("net.tcp://", StringComparison.InvariantCultureIgnoreCase)
            )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tworzy adres punktu połączenia dla interfejsu administracyjnego
        /// </summary>
        /// <param name="urlOrName"></param>
        /// <returns></returns>
        public static String CreateAdminUrlOrName(string urlOrName)
        {
            if (IsUrl(urlOrName))
            {
                var urlComponents = urlOrName.Split('|');
                urlComponents[0] += "/Admin";
                return string.Join("|", urlComponents);
            }
            else
            {
                // A configuration name gets the suffix directly, for example "Main" becomes
                // "Main/Admin".
                return urlOrName + "/Admin";
            }
        }

        /// <summary>
        /// Tworzy wiązanie komunikacji na podstawie ustawień
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static System.ServiceModel.Channels.Binding CreateBinding(ConnectionSettings settings)
        {
            // TimeSpan.Zero means no timeout was given, so 60 minutes is used instead of an
            // instant timeout.
            var timeout = settings.timeOut == TimeSpan.Zero ? TimeSpan.FromMinutes(60) : settings.timeOut;
            System.ServiceModel.Channels.Binding binding;

            // Uri.Scheme is always lowercase, so the cases match no matter how the text was
            // written.
            switch (settings.url.Scheme)
            {
                case @"net.pipe":
                    binding = CreateNamedPipeBinding(settings.secure.GetValueOrDefault(false));
                    break;
                case @"http":
                    binding = CreateBasicHttpBinding();
                    break;
                case @"https":
                    binding = CreateBasicHttpsBinding();
                    break;
                case @"net.tcp":
                    binding = CreateNetTcpBinding(settings.secure.GetValueOrDefault(false));
                    break;
                default:
                    throw new ArgumentException($"Wrong protocol {settings.url}");
            }

            // This replaces the 30-minute SendTimeout set by each factory method.
            binding.SendTimeout  = timeout;
            return binding;
        }

        /// <summary>
        /// Parsuje connection string na opcje połączenia.
        /// </summary>
        /// <param name="textUrl"></param>
        /// <returns></returns>
        public static ConnectionSettings ParseUrl(string textUrl)
        {
            var opts = new ConnectionSettings();
            // The format is address|option|option...; the only option read is "Secure", matched
            // case-insensitively in any position, including the address itself.
            var split = textUrl.Split('|');
            // The Uri constructor throws on a malformed address.
            opts.url = new Uri(split[0]); // np. net.pipe://whatever
            if (split.Contains("Secure", StringComparer.InvariantCultureIgnoreCase))
            {
                opts.secure = true;
            }
            return opts;
        }

        /// <summary>
        /// Lokalizuje i tworzy punkt połączenia przy pomocy fabryki. Jest to implementacja wspólna dla klienta
        /// wysyłającego komendy działającą w 2 trybach - adresie URL i nazwie konfiguracyjnej.
        /// </summary>
        /// <param name="urlOrName"></param>
        /// <param name="createWithUrl"></param>
        /// <param name="createByName"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T CreateClient<T>(string urlOrName, Func<System.ServiceModel.Channels.Binding, EndpointAddress, T> createWithUrl, Func<string, T> createByName)
        {
            // TimeSpan.Zero selects the 60-minute default in CreateBinding.
            return CreateClient(urlOrName, TimeSpan.Zero, createWithUrl, createByName);
        }

        /// <summary>
        /// Lokalizuje i tworzy punkt połączenia przy pomocy fabryki. Jest to implementacja wspólna dla klienta
        /// wysyłającego komendy działającą w 2 trybach - adresie URL i nazwie konfiguracyjnej.
        /// </summary>
        /// <param name="urlOrName"></param>
        /// <param name="wcfTimeOut"></param>
        /// <param name="createWithUrl"></param>
        /// <param name="createByName"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T CreateClient<T>(string urlOrName, TimeSpan wcfTimeOut, Func<System.ServiceModel.Channels.Binding, EndpointAddress, T> createWithUrl, Func<string, T> createByName)
        {
            // A URL builds the binding and endpoint here; a name is passed as is to createByName,
            // which resolves it from configuration.
            if (IsUrl(urlOrName))
            {
                var opts = ParseUrl(urlOrName);
                // This overwrites any timeout, because ParseUrl never sets one.
                opts.timeOut = wcfTimeOut;
                var binding = CreateBinding(opts);
                var endpoint = new EndpointAddress(opts.url);

                return createWithUrl(binding, endpoint);
            }
            else
            {
                return createByName(urlOrName);
            }
        }
    }
}
