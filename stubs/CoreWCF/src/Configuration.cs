// Stand-in replacement of CoreWCF (not served by the package registry): only the members that
// Velrirex.Robot.Platform.IPCMigration calls. The host-builder extensions: Kestrel listens on the
// net.tcp address and hands each connection to a net.tcp session serving the configured endpoints.
using System.Net;
using CoreWCF.Channels;
using CoreWCF.Description;
using CoreWCF.Dispatcher;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace CoreWCF.Configuration
{
    public interface IServiceBuilder
    {
        IServiceBuilder AddService<TService>() where TService : class;

        IServiceBuilder AddServiceEndpoint<TService, TContract>(Binding binding, string address);
    }

    /// <summary>
    /// The services and endpoints configured through UseServiceModel, keyed by service type.
    /// </summary>
    public sealed class ServiceBuilder : IServiceBuilder
    {
        public Dictionary<Type, ServiceDescription> Services { get; } = new Dictionary<Type, ServiceDescription>();

        public IServiceBuilder AddService<TService>() where TService : class
        {
            Services[typeof(TService)] = new ServiceDescription(typeof(TService));
            return this;
        }

        public IServiceBuilder AddServiceEndpoint<TService, TContract>(Binding binding, string address)
        {
            Services[typeof(TService)].Endpoints.Add(new ServiceEndpoint(typeof(TContract), binding, address));
            return this;
        }

        internal List<EndpointHost> Hosts { get; } = new List<EndpointHost>();

        /// <summary>
        /// Gives each endpoint its channel dispatcher and applies the service's behaviours to them.
        /// </summary>
        internal void Open()
        {
            foreach (var description in Services.Values)
            {
                var host = new ServiceHostBase();
                foreach (var endpoint in description.Endpoints)
                {
                    var dispatcher = new ChannelDispatcher();
                    host.ChannelDispatchers.Add(dispatcher);
                    Hosts.Add(new EndpointHost(endpoint, description.ServiceType, dispatcher));
                }

                foreach (var behavior in description.ServiceType.GetCustomAttributes(true).OfType<IServiceBehavior>())
                {
                    behavior.Validate(description, host);
                    behavior.AddBindingParameters(description, host, description.Endpoints, new BindingParameterCollection());
                    behavior.ApplyDispatchBehavior(description, host);
                }
            }
        }
    }

    public static class ServiceModelExtensions
    {
        public static IWebHostBuilder UseNetTcp(this IWebHostBuilder webHostBuilder, IPAddress address, int port)
        {
            return webHostBuilder.ConfigureKestrel(options =>
                options.Listen(new IPEndPoint(address, port), listen => listen.UseConnectionHandler<NetTcpConnectionHandler>()));
        }

        public static IServiceCollection AddServiceModelServices(this IServiceCollection services)
        {
            services.TryAddSingleton<ServiceBuilder>();
            return services;
        }

        /// <summary>
        /// No metadata (WSDL) endpoint is served, so nothing is added.
        /// </summary>
        public static IServiceCollection AddServiceModelMetadata(this IServiceCollection services)
        {
            return services;
        }

        public static IApplicationBuilder UseServiceModel(this IApplicationBuilder app, Action<IServiceBuilder> configureServices)
        {
            var builder = app.ApplicationServices.GetRequiredService<ServiceBuilder>();
            configureServices(builder);
            builder.Open();
            return app;
        }
    }
}
