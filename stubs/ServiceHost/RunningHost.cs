// Stand-in for the host service: loads the service module, serves its controller and hub on one HTTP listener.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using ChromaBroadcasterLib.Common;
using ChromaBroadcasterLib.Hub;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Contract.Central;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hosting;
using SimpleInjector;
using SimpleInjector.Integration.WebApi;

namespace ServiceHost
{
    public sealed class RunningHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly HttpServer _server;
        private readonly HttpMessageInvoker _invoker;
        private readonly SignalRServer _signalR;
        private readonly ITextLogger _logger;

        private RunningHost(string baseUrl, string appsFile, string dataFolder)
        {
            HttpConfiguration config = new HttpConfiguration();
            config.Routes.MapHttpRoute("Default", "{controller}/{action}");
            Container = HostRegistrations.Compose(appsFile, dataFolder, config);
            config.DependencyResolver = new SimpleInjectorWebApiDependencyResolver(Container);

            _logger = Container.GetInstance<ITextLogger>();
            _server = new HttpServer(config);
            _invoker = new HttpMessageInvoker(_server);
            _signalR = new SignalRServer(t => (Hub)Container.GetInstance(t), typeof(ChromaBroadcasterHub));

            // A signed-in start: the module's manager sees the user's settings load once.
            Container.GetInstance<IChromaBroadcasterManager>();
            ((Accounts)Container.GetInstance<IAccounts>()).LoadUserSettings(UserSettingsChangedEnum.Loaded);

            _listener.Prefixes.Add(baseUrl);
            _listener.Start();
            Task.Run(ListenAsync);
            _logger.Info("Service host listening on {0}", baseUrl);
        }

        public Container Container { get; }

        public static RunningHost Start(string baseUrl, string appsFile, string dataFolder)
        {
            return new RunningHost(baseUrl, appsFile, dataFolder);
        }

        public void Dispose()
        {
            _listener.Close();
            _invoker.Dispose();
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            try
            {
                if (_signalR.CanHandle(context.Request.Url.AbsolutePath))
                    await _signalR.ProcessRequestAsync(context);
                else
                    await ServeWebApiAsync(context);
            }
            catch (Exception ex)
            {
                _logger.Error("Request {0} failed: {1}", context.Request.Url, ex.Message);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
            }
        }

        private async Task ServeWebApiAsync(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(request.HttpMethod), request.Url))
            {
                if (request.HasEntityBody)
                    message.Content = new StreamContent(request.InputStream);
                foreach (string name in request.Headers.AllKeys)
                {
                    string[] values = request.Headers.GetValues(name);
                    if (!message.Headers.TryAddWithoutValidation(name, values))
                        message.Content?.Headers.TryAddWithoutValidation(name, values);
                }

                using (HttpResponseMessage response = await _invoker.SendAsync(message, CancellationToken.None))
                {
                    HttpListenerResponse output = context.Response;
                    output.StatusCode = (int)response.StatusCode;
                    byte[] body = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync();
                    if (response.Content?.Headers.ContentType != null)
                        output.ContentType = response.Content.Headers.ContentType.ToString();
                    output.ContentLength64 = body.Length;
                    await output.OutputStream.WriteAsync(body, 0, body.Length);
                    output.Close();
                }
            }
        }
    }
}
