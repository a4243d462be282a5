// Stand-in for the FenviTra portal API: the routes of ServiceApi / ServiceApiBase, the register form,
// the token-refresh report, and the store checkout page (billing: not rebuilt, only described).
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FenviTra.Poco.Enums;
using FenviTra.Poco.Models;
using Melvalio.Poco.Models.Authentication;
using Melvalio.Poco.Models.Catalog;
using Melvalio.Poco.Models.Users;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class StandInServer
    {
        static void MapPortal(WebApplication app, Store store)
        {
            Func<HttpContext, Task<IResult>> register = async c =>
            {
                var form = await c.Request.ReadFormAsync();
                var user = store.Register(form.ToDictionary(f => f.Key, f => f.Value.ToString()));
                var token = store.IssueToken(user);
                return Json(new AccessTokenResponse { AccessToken = token.Token, UserId = user.Id, ExpiresUtc = token.ExpiresUtc });
            };
            app.MapPost("/api/Account/Register", register);
            app.MapPost("/api/Account/RegisterAnonymous", register);
            app.MapGet("/api/account/TokenRefreshSuccess", (HttpContext c) =>
            {
                var user = store.UserByToken(Bearer(c)) ?? throw new Refusal(401, new { error = "The access token is not valid." });
                store.TokenRefreshed(user, Bearer(c), Q(c, "oldToken"));
                return Results.Ok();
            });
            app.MapGet("/store/checkout", (HttpContext c) => Results.Content("<html><body><h1>Store checkout</h1><p>Billing is not rebuilt in the stand-in; nothing is charged or granted.</p><p>"
                + WebUtility.HtmlEncode(string.Join(", ", c.Request.Query.Where(q => q.Key != "token").Select(q => q.Key + " = " + q.Value)))
                + (store.UserByToken(Q(c, "token")) is UserRow u ? "<br>for " + WebUtility.HtmlEncode(u.Email) : "") + "</p></body></html>", "text/html"));
            app.MapGet("/files/{name}", (string name) => Results.Text("Stand-in file " + name));

            var api = Authorized(app, store, "/api");
            CaliberMobileViewModel Cal(HttpContext c, CaliberRow row) => store.CaliberFor(U(c), row);

            // Users, subscription, points, codes
            api.MapPut("/Users", async Task<IResult> (HttpContext c) =>
            {
                var m = await Body<UserViewModel>(c);
                store.UpdateProfile(U(c), m.Id, m.FirstName, m.LastName, m.Email, m.ShouldReceiveMarketingUpdates, m.IsActive);
                return Results.Ok();
            });
            api.MapPost("/Users/UpdatePassword", async Task<IResult> (HttpContext c) =>
            {
                var m = await Body<UpdatePasswordModel>(c);
                store.UpdatePassword(U(c), m.Email, m.OldPassword, m.NewPassword);
                return Json("Your password has been updated.");
            });
            api.MapGet("/Users/AddPoint", () => Json(new { Message = "No verified purchase backs this point." }, 400));
            api.MapPut("/Users/InAppSubscription", () => Json(new { Message = "No verified in-app purchase backs this subscription date." }, 400));
            api.MapPost("/InAppPurchases/VerifyAppleReceipt", () => Json(new { Message = "The receipt could not be verified." }, 400));
            api.MapGet("/Users/CheckSubscription", (HttpContext c) => Json(U(c).Subscribed));
            api.MapGet("/Users/CancelSubscription", (HttpContext c) => { store.CancelSubscription(U(c), Q(c, "email")); return Results.Ok(); });
            api.MapGet("/Users/MergeAnonymousPurchases", (HttpContext c) => { store.MergeAnonymousPurchases(U(c), Q(c, "anonymousUserId")); return Results.Ok(); });
            api.MapPost("/CodeRedemption/ValidateCode", async Task<IResult> (HttpContext c) => Json(new CodeRedemptionViewModel { Code = store.ValidateCode(U(c), (await Body<CodeRedemptionViewModel>(c)).Code).Code }));
            api.MapPost("/CodeRedemption/Redeem", async Task<IResult> (HttpContext c) => { store.RedeemCode(U(c), (await Body<CodeRedemptionViewModel>(c)).Code); return Json("The code has been redeemed."); });

            // Editions and sections
            api.MapGet("/Editions/MobileGrid", () => Json(store.Editions.Select(e => new EditionRecord { Id = e.Id, Name = e.Name, Url = e.Url })));
            api.MapGet("/Editions/UnlockEdition", (HttpContext c) => { store.UnlockEdition(U(c), Q(c, "id")); return Results.Ok(); });
            api.MapGet("/Editions/IsOwned", (HttpContext c) => Json(U(c).OwnedEditions.Contains(store.Edition(Q(c, "id")).Id)));
            api.MapGet("/Editions/EditionStatus", (HttpContext c) => Json(store.Edition(Q(c, "editionId")).Status));
            api.MapGet("/Editions/{id?}", (string id) => Json(new EditionViewModel { Name = store.Edition(id).Name }));
            api.MapGet("/Sections/MobileList", (HttpContext c) => Json(store.SectionsOf(Q(c, "editionId"), Q(c, "isHomeScreen")?.ToLowerInvariant() == "true")));
            api.MapGet("/Sections/ReloadingSections", (HttpContext c) => Json(store.SectionsOf(Q(c, "editionId"), false).Where(s => s.Type == SectionType.ReloadingData).OrderBy(s => s.SortOrder)));
            api.MapGet("/Sections", (HttpContext c) => { var s = store.Section(Q(c, "id")); return Json(new SectionViewModel { Name = s.Name, PdfUrl = s.PdfUrl, PdfBlob = s.PdfBlob }); });
            api.MapGet("/PdfCollection", (HttpContext c) => Json(store.FreePdfs.FirstOrDefault(p => p.Id == Q(c, "id")) ?? throw new Refusal(404, "PDF not found.")));
            api.MapGet("/PdfCollection/Grid", (HttpContext c) => Json(store.FreePdfs.Where(p => p.SectionId == Q(c, "sectionId"))));
            api.MapGet("/HomescreenVideos/AllActive", () => Json(store.Videos.Where(v => v.Active).Select(v => new HomescreenVideoRecord { Url = v.Url })));

            // Bullet guides, calibers, grains, load data
            api.MapGet("/Calibers/BulletGuideMobile", (HttpContext c) => Json(store.BulletGuides.Where(g => g.SectionId == Q(c, "sectionId")).Select(g => new BulletGuideCaliberRecord { Id = g.Id, Name = g.Name, Type = g.Type })));
            api.MapGet("/Bullets/BulletGuideMobile", (HttpContext c) => Json(store.Bullets.Where(b => b.CaliberId == Q(c, "caliberId"))));
            api.MapGet("/Calibers/MobileList", (HttpContext c) => Json(store.Calibers.Where(k => k.SectionId == Q(c, "sectionId")).Select(k => Cal(c, k))));
            api.MapGet("/Calibers/GetCaliber", (HttpContext c) => Json(Cal(c, store.Caliber(Q(c, "id")))));
            api.MapGet("/Calibers/AllCalibersList/Edition", (HttpContext c) => Json(store.Calibers.Where(k => k.EditionId == Q(c, "editionId")).Select(k => new CaliberRecord { Id = k.Id, Name = k.Name })));
            api.MapGet("/Calibers/FavoriteAdd", (HttpContext c) => { U(c).Favorites.Add(store.Caliber(Q(c, "caliberId")).Id); return Results.Ok(); });
            api.MapDelete("/Calibers/RemoveFavorite", (HttpContext c) => U(c).Favorites.Remove(Q(c, "id")) ? Results.Ok() : throw new Refusal(404, "This caliber is not a favorite."));
            api.MapGet("/Calibers/FavoritesList", (HttpContext c) => Json(store.Calibers.Where(k => U(c).Favorites.Contains(k.Id)).Select(k => Cal(c, k))));
            api.MapGet("/Calibers/PurchasedAdd", (HttpContext c) => { store.BuyWithPoints(U(c), Q(c, "caliberId")); return Results.Ok(); });
            api.MapGet("/Calibers/PurchasedList", (HttpContext c) => Json(store.Calibers.Where(k => store.Owns(U(c), k)).Select(k => Cal(c, k))));
            api.MapGet("/Calibers/PurchasedCount", (HttpContext c) => Json(store.PurchasedCount(U(c), Q(c, "editionId"))));
            api.MapGet("/Grains/MobileList", (HttpContext c) => Json(store.Grains.Where(g => g.CaliberId == Q(c, "caliberId"))));
            api.MapGet("/GrainBullets/MobileList", (HttpContext c) =>
            {
                store.CheckLoadDataAccess(U(c), Q(c, "grainId"));
                return Json(store.GrainBullets.Where(b => b.GrainId == Q(c, "grainId")));
            });
            api.MapGet("/PowderEntries/MobileList", (HttpContext c) =>
            {
                store.CheckLoadDataAccess(U(c), Q(c, "grainId"));
                return Json(store.VelocityTables.FirstOrDefault(v => v.GrainId == Q(c, "grainId")) ?? new VelocityTable());
            });

            // Range logs, notes, errata
            api.MapGet("/RangeLogs", (HttpContext c) => Json(store.Own(store.RangeLogs, U(c), Q(c, "id"))));
            api.MapGet("/RangeLogs/GetAll", (HttpContext c) => Json(store.RangeLogs.Where(r => r.UserId == U(c).Id).OrderByDescending(r => r.DateCreatedUtc)));
            api.MapGet("/RangeLogs/GetByCaliber", (HttpContext c) => Json(store.RangeLogs.Where(r => r.UserId == U(c).Id && r.CaliberId == Q(c, "caliberId")).OrderByDescending(r => r.DateCreatedUtc)));
            api.MapPost("/RangeLogs", async Task<IResult> (HttpContext c) => Json(store.SaveRangeLog(U(c), await Body<RangeLogViewModel>(c), true)));
            api.MapPut("/RangeLogs", async Task<IResult> (HttpContext c) => Json(store.SaveRangeLog(U(c), await Body<RangeLogViewModel>(c), false)));
            api.MapDelete("/RangeLogs", (HttpContext c) => { store.RangeLogs.Remove(store.Own(store.RangeLogs, U(c), Q(c, "id"))); return Results.Ok(); });
            api.MapGet("/UserNotes", (HttpContext c) => Json(store.Own(store.Notes, U(c), Q(c, "id"))));
            api.MapGet("/UserNotes/GetAll", (HttpContext c) => Json(store.Notes.Where(n => n.UserId == U(c).Id).OrderByDescending(n => n.DateCreatedUtc)));
            api.MapGet("/UserNotes/GetByCaliber", (HttpContext c) => Json(store.Notes.Where(n => n.UserId == U(c).Id && n.CaliberId == Q(c, "caliberId")).OrderByDescending(n => n.DateCreatedUtc)));
            api.MapPost("/UserNotes", async Task<IResult> (HttpContext c) => Json(store.SaveNote(U(c), await Body<UserNoteViewModel>(c), true)));
            api.MapPut("/UserNotes", async Task<IResult> (HttpContext c) => Json(store.SaveNote(U(c), await Body<UserNoteViewModel>(c), false)));
            api.MapDelete("/UserNotes", (HttpContext c) => { store.Notes.Remove(store.Own(store.Notes, U(c), Q(c, "id"))); return Results.Ok(); });
            api.MapGet("/ErrataEntries/Grid", (HttpContext c) => Json(store.Errata.Where(e => Q(c, "caliberId") == null || e.CaliberId == Q(c, "caliberId")).Select(store.Erratum)));
            api.MapGet("/ErrataEntries", (HttpContext c) => Json(store.Erratum(store.Errata.FirstOrDefault(e => e.Id == Q(c, "id")) ?? throw new Refusal(404, "Erratum not found."))));
        }
    }
}
