// Stand-in replacement of CoreWCF (not served by the package registry): only the members that
// 013_VelrirexRobotPlatformIPCMigratio calls. The host-builder extensions: they record the net.tcp
// address, the services and their endpoints in the host's services. No listener is started here.
using System.Net;
using CoreWCF.Channels;
using CoreWCF.Description;
using Microsoft.AspNetCore.Builder;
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
    }

    public static class ServiceModelExtensions
    {
        public static IWebHostBuilder UseNetTcp(this IWebHostBuilder webHostBuilder, IPAddress address, int port)
        {
            return webHostBuilder.ConfigureServices(services => services.AddSingleton(new IPEndPoint(address, port)));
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
            configureServices(app.ApplicationServices.GetRequiredService<ServiceBuilder>());
            return app;
        }
    }
}
