// Stand-in for the app's REST backend (ServiceClient's https://www.app-backend.example/api/v1) and
// for the host of the SF2 sound bank (https://sound-content.example/gs.sf2): a small ASP.NET Core
// server on 127.0.0.1 that keeps everything in memory. The app reaches it through
// ZENDELIX_SERVICE_URL (the base address) and ZENDELIX_SF2_URL (base address + "/gs.sf2").
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Zendelix.Backend
{
    public static class BackendServer
    {
        /// <summary>
        /// The size PlatformPlayer expects of the bank; a shorter download counts as broken.
        /// </summary>
        public const long Sf2Size = 38018086;

        static readonly object Gate = new object();
        static WebApplication _app;

        /// <summary>
        /// The base address of the server started by Start, or null while it is stopped.
        /// </summary>
        public static string Address { get; private set; }

        /// <summary>
        /// The data of the server last built, for tests that look at what was kept.
        /// </summary>
        public static Store Data { get; private set; }

        /// <summary>
        /// Starts the server in this process with empty data and returns its base address, such as
        /// http://127.0.0.1:5123; port 0 picks a free port. A second call returns the running one.
        /// </summary>
        public static string Start(int port = 0)
        {
            lock (Gate)
            {
                if (_app != null)
                    return Address;

                var app = Build(new string[0], true);
                app.Urls.Add("http://127.0.0.1:" + port);
                app.StartAsync().GetAwaiter().GetResult();
                _app = app;
                Address = app.Urls.First().TrimEnd('/');
                return Address;
            }
        }

        /// <summary>
        /// Stops the server started by Start; its data is dropped.
        /// </summary>
        public static void Stop()
        {
            lock (Gate)
            {
                if (_app == null)
                    return;

                _app.StopAsync().GetAwaiter().GetResult();
                ((IDisposable)_app).Dispose();
                _app = null;
                Address = null;
            }
        }

        /// <summary>
        /// dotnet run --project stubs/Backend -- --urls http://127.0.0.1:PORT
        /// </summary>
        public static void Main(string[] args)
        {
            var app = Build(args, false);
            if (app.Urls.Count == 0 && string.IsNullOrEmpty(app.Configuration["urls"]))
                app.Urls.Add("http://127.0.0.1:5123");
            app.Run();
        }

        static WebApplication Build(string[] args, bool inProcess)
        {
            var builder = WebApplication.CreateSlimBuilder(args);
            if (inProcess)
            {
                // Inside the host or a test the process owns the console and Ctrl+C.
                builder.Logging.ClearProviders();
                builder.Services.AddSingleton<IHostLifetime, InProcessLifetime>();
            }
            else
            {
                builder.Logging.SetMinimumLevel(LogLevel.Information);
            }

            var app = builder.Build();
            Api.Map(app, Data = new Store());

            // The blank bank: zero bytes made while they are sent, never kept on disk.
            app.MapGet("/gs.sf2", async (HttpContext c) =>
            {
                c.Response.ContentType = "application/octet-stream";
                c.Response.ContentLength = Sf2Size;
                var zeros = new byte[65536];
                for (long left = Sf2Size; left > 0; left -= zeros.Length)
                    await c.Response.Body.WriteAsync(zeros, 0, (int)Math.Min(left, zeros.Length), c.RequestAborted);
            });
            return app;
        }

        sealed class InProcessLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}
