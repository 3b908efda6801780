/*
 * Starts a self-hosted ASP.NET Core server on a given URL that serves the controllers in this
 * assembly with camel-case, null-omitting JSON. Startup records the URL and can write it to a port
 * file before building and running the host. Errors while writing that file go to
 * PortFileExceptionHandler instead of being thrown.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace Velrirex.Robot.Api
{

    public sealed class WebApp
    {
        public static string Url { get; private set; }
        /// <summary>
        /// Receives any exception from writing the port file; when it is null, such errors are
        /// dropped silently.
        /// </summary>
        public static Action<Exception> PortFileExceptionHandler;
        public static Task Startup(string url, bool runPortFile = false, string portFileName = null)
        {
            // Url is assigned first because WritePortFile writes this property's value.
            Url = url ?? throw new ArgumentNullException(nameof(url));
            if (runPortFile)
            {
                WritePortFile(portFileName ?? throw new ArgumentNullException(nameof(portFileName)));
            }

            // Turns off the host's reload-on-change for configuration files before the builder
            // reads its settings.
            Environment.SetEnvironmentVariable("ASPNETCORE_hostBuilder:reloadConfigOnChange", "false");
            var builder = WebApplication.CreateBuilder();
            var asm = typeof(WebApp).Assembly;
            builder.Services.AddControllers()
                .AddJsonOptions(o =>
                {
                    o.JsonSerializerOptions.PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase;
                    o.JsonSerializerOptions.DictionaryKeyPolicy = System.Text.Json.JsonNamingPolicy.CamelCase;
                    o.JsonSerializerOptions.PropertyNameCaseInsensitive = true;
                    o.JsonSerializerOptions.WriteIndented = true;

                    o.JsonSerializerOptions.DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull;
                })
                .PartManager.ApplicationParts.Add(new AssemblyPart(asm));
            builder.Services.AddEndpointsApiExplorer();
            builder.Services.AddCors(opt =>
            {
                opt.AddPolicy("default", p =>
                {
                    p.AllowAnyOrigin()
                    .AllowAnyMethod();
                });
            });

            var app = builder.Build();
            app.MapControllers();
            // Run blocks until the host shuts down, so the completed task is returned only after
            // the server stops, not once it starts listening.
            app.Run(Url);
            return Task.CompletedTask;
        }


        private static void WritePortFile(string portFileName)
        {
            try
            {
                var dir = Path.GetDirectoryName(portFileName);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(portFileName, Url);
            }
            catch (Exception ex)
            {
                PortFileExceptionHandler?.Invoke(ex);
            }
        }
    }
}
