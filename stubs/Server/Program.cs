// Stand-in for the three servers the app calls: the FenviTra portal API (/api/...), the Melvalio API
// (/melvalio/api/...) and the notifications API (/api/Notifications...), plus the store checkout page,
// which is billing and not rebuilt. One process on the URL of FENVITRA_SERVER_URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Server
{
    public static partial class StandInServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static void Main()
        {
            var url = Environment.GetEnvironmentVariable("FENVITRA_SERVER_URL");
            var app = Start(string.IsNullOrEmpty(url) ? DefaultUrl : url.TrimEnd('/'));
            Console.WriteLine("FenviTra server stand-in listening on " + app.Urls.First() + " (Ctrl+C stops it)");
            app.WaitForShutdown();
        }

        /// <summary>Starts the server on <paramref name="url"/> (e.g. http://127.0.0.1:5080) with a fresh store read from the seed.</summary>
        public static WebApplication Start(string url, string seedPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var store = Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), url);
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            app.Use(async (c, next) =>
            {
                await store.Gate.WaitAsync();
                try { if (store.Down.Contains(c.Request.Path)) c.Response.StatusCode = 503; else await next(); }
                catch (Refusal r) { await Json(r.Body, r.Status).ExecuteAsync(c); }
                finally { store.Gate.Release(); }
            });
            MapPortal(app, store);
            MapMelvalio(app, store);
            MapNotifications(app, store);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static Store GetStore(this WebApplication app) => app.Services.GetRequiredService<Store>();

        static IResult Json(object value, int status = 200) => Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

        static string Q(HttpContext c, string key) => c.Request.Query[key].FirstOrDefault();

        static async Task<T> Body<T>(HttpContext c)
        {
            using (var reader = new StreamReader(c.Request.Body))
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync()) ?? throw new Refusal(400, "The request has no body.");
        }

        static string Bearer(HttpContext c)
        {
            var header = c.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        static UserRow U(HttpContext c) => (UserRow)c.Items["user"];

        /// <summary>Routes that need a signed-in user: a missing or unknown token gets 401.</summary>
        static RouteGroupBuilder Authorized(WebApplication app, Store store, string prefix)
        {
            var group = app.MapGroup(prefix);
            group.AddEndpointFilter(async (ctx, next) =>
            {
                var user = store.UserByToken(Bearer(ctx.HttpContext));
                if (user == null)
                    return Json(new { Message = "Authorization has been denied for this request." }, 401);
                ctx.HttpContext.Items["user"] = user;
                return await next(ctx);
            });
            return group;
        }

        static void MapNotifications(WebApplication app, Store store)
        {
            var api = Authorized(app, store, "/api/Notifications");
            Notifications.SDK.Models.UserNotification View(UserRow u, NotificationRow n)
            {
                store.NotificationStates.TryGetValue(u.Id + "|" + n.Id, out var s);
                return new Notifications.SDK.Models.UserNotification
                {
                    Id = n.Id, Title = n.Title, Content = n.Content, MetaData = n.MetaData, UserMetaData = n.UserMetaData,
                    DateCreatedUtc = n.DateCreatedUtc, DateReadUtc = s.Read, DateDismissedUtc = s.Dismissed
                };
            }
            // Own (userId) or system (no userId) notifications the user has not dismissed.
            IEnumerable<Notifications.SDK.Models.UserNotification> Of(UserRow u, bool system) =>
                store.Notifications.Where(n => system ? n.UserId == null : n.UserId == u.Id).Select(n => View(u, n)).Where(n => n.DateDismissedUtc == null);
            NotificationRow Find(UserRow u, string id) =>
                store.Notifications.FirstOrDefault(n => n.Id == id && (n.UserId == null || n.UserId == u.Id)) ?? throw new Refusal(404, "Notification not found.");
            void Set(UserRow u, NotificationRow n, bool dismiss)
            {
                var key = u.Id + "|" + n.Id;
                store.NotificationStates.TryGetValue(key, out var s);
                store.NotificationStates[key] = dismiss ? (s.Read, s.Dismissed ?? DateTime.UtcNow) : (s.Read ?? DateTime.UtcNow, s.Dismissed);
            }

            api.MapGet("", (HttpContext c) => Json(Of(U(c), false).OrderByDescending(n => n.DateCreatedUtc)));
            api.MapGet("/System", (HttpContext c) => Json(Of(U(c), true).OrderByDescending(n => n.DateCreatedUtc)));
            api.MapGet("/System/{id}", (HttpContext c, string id) => Json(Of(U(c), true).FirstOrDefault(n => n.Id == id) ?? throw new Refusal(404, "Notification not found.")));
            api.MapGet("/UnreadCount", (HttpContext c) => Json(new Notifications.SDK.Models.Unread { UnreadCount = Of(U(c), false).Count(n => n.DateReadUtc == null) }));
            api.MapGet("/MarkAllAsRead", (HttpContext c) => { foreach (var n in store.Notifications.Where(n => n.UserId == U(c).Id)) Set(U(c), n, false); return Results.Ok(); });
            api.MapGet("/DismissAll", (HttpContext c) => { foreach (var n in store.Notifications.Where(n => n.UserId == U(c).Id)) Set(U(c), n, true); return Results.Ok(); });
            api.MapGet("/{id}", (HttpContext c, string id) => Json(View(U(c), Find(U(c), id))));
            api.MapGet("/{id}/MarkAsRead", (HttpContext c, string id) => { Set(U(c), Find(U(c), id), false); return Results.Ok(); });
            api.MapGet("/{id}/Dismiss", (HttpContext c, string id) => { Set(U(c), Find(U(c), id), true); return Results.Ok(); });
        }
    }
}
