// Stand-in for the databases behind the FenviTra portal, Melvalio and the notifications API:
// an in-memory store seeded from seed.json, with the rules the answers are computed by.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using FenviTra.Poco.Enums;
using FenviTra.Poco.Models;
using Melvalio.Poco.Enums;
using Melvalio.Poco.Models.Loyalty;
using Melvalio.Poco.Models.RewardPoints;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>An answer other than success: the status and the JSON body to send.</summary>
    public class Refusal : Exception
    {
        public Refusal(int status, string message) : this(status, (object)new { Message = message }) { }
        public Refusal(int status, object body) : base(JsonConvert.SerializeObject(body)) { Status = status; Body = body; }
        public int Status { get; }
        public object Body { get; }
    }

    public class EditionRow { public string Id, Name, Url; public EditionStatus Status; }
    public class SectionRow { public string Id, EditionId, Name, CoverPhotoUrl, PdfBlob, PdfUrl; public SectionType Type; public SectionType? HomeType; public int SortOrder; }
    public class CaliberRow : CaliberMobileViewModel { public string SectionId; }
    public class GrainRow : GrainViewModel { public string CaliberId; }
    public class GrainBulletRow : GrainBulletRecord { public string GrainId; }
    public class VelocityRow : VelocityTable { public string GrainId; }
    public class GuideRow : BulletGuideCaliberRecord { public string SectionId; }
    public class BulletRow : BulletRecord { public string CaliberId; }
    public class PdfRow : FileUploadViewModel { public string SectionId; }
    public class ErratumRow : ErrataEntryRecord { public string Id; }
    public class VideoRow : HomescreenVideoRecord { public bool Active; }
    public class CustomerRow { public int Id; public string UserId; }
    public class CodeRow { public string Code, Description; }
    public interface IOwned { string Id { get; } string UserId { get; } }
    public class NoteRow : UserNoteViewModel, IOwned { public string UserId { get; set; } }
    public class RangeLogRow : RangeLogViewModel, IOwned { public string UserId { get; set; } }
    public class NotificationRow { public string Id, UserId, Title, Content; public DateTime DateCreatedUtc; public Dictionary<string, string> MetaData = new Dictionary<string, string>(), UserMetaData = new Dictionary<string, string>(); }

    public class UserRow
    {
        public string Id, Email, Password, FirstName, LastName;
        public bool? ShouldReceiveMarketingUpdates;
        public bool IsActive = true, IsAnonymous, SubscriptionRenews;
        public DateTime? SubscriptionEndUtc;
        public int Points;
        public List<RewardPointsHistoryModel> PointsHistory = new List<RewardPointsHistoryModel>();
        public HashSet<string> Purchased = new HashSet<string>(), OwnedEditions = new HashSet<string>(), Favorites = new HashSet<string>(), RedeemedCodes = new HashSet<string>();
        public bool Subscribed => SubscriptionEndUtc >= DateTime.UtcNow;
    }

    public class Store
    {
        public List<EditionRow> Editions;
        public List<SectionRow> Sections;
        public List<CaliberRow> Calibers;
        public List<GrainRow> Grains;
        public List<GrainBulletRow> GrainBullets;
        public List<VelocityRow> VelocityTables;
        public List<GuideRow> BulletGuides;
        public List<BulletRow> Bullets;
        public List<PdfRow> FreePdfs;
        public List<ErratumRow> Errata;
        public List<VideoRow> Videos;
        public List<StateProvinceViewModel> States;
        public List<CountryViewModel> Countries;
        public List<UserRow> Users;
        public List<CustomerRow> Customers;
        public List<AddressViewModel> Addresses;
        public List<CodeRow> Codes;
        public List<NotificationRow> Notifications;
        public List<NoteRow> Notes = new List<NoteRow>();
        public List<RangeLogRow> RangeLogs = new List<RangeLogRow>();
        /// <summary>Emails of the password-reset requests received, oldest first.</summary>
        public List<string> PasswordResets = new List<string>();
        /// <summary>Read and dismissed dates per "userId|notificationId".</summary>
        public Dictionary<string, (DateTime? Read, DateTime? Dismissed)> NotificationStates = new Dictionary<string, (DateTime?, DateTime?)>();
        readonly Dictionary<string, (string UserId, DateTime ExpiresUtc)> tokens = new Dictionary<string, (string, DateTime)>();

        /// <summary>Paths answered 503, as a server that is down would (only a test sets them).</summary>
        public HashSet<string> Down = new HashSet<string>();

        /// <summary>One request (or one test call) at a time.</summary>
        public readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);

        /// <summary>Reads the seed; "~/" at the start of a string becomes the server's own URL.</summary>
        public static Store Load(string seedPath, string baseUrl)
        {
            var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(seedPath).Replace("\"~/", "\"" + baseUrl.TrimEnd('/') + "/"));
            foreach (var c in store.Calibers)
            {
                var section = store.Sections.Single(s => s.Id == c.SectionId);
                c.SectionName = section.Name;
                c.EditionId = section.EditionId;
                c.EditionName = store.Editions.Single(e => e.Id == section.EditionId).Name;
                c.IsNew = c.IsNew ?? false;
            }
            foreach (var a in store.Addresses)
            {
                a.StateProvinceName = store.States.First(s => s.Id == a.StateProvinceId).Abbreviation;
                a.CountryName = store.Countries.First(k => k.Id == a.CountryId).Name;
            }
            return store;
        }

        #region Test grants (users start unpaid; only a test calls these)
        public void GrantPurchase(string email, params string[] caliberIds) => Locked(() => { foreach (var id in caliberIds) AddPurchase(UserByEmail(email), Caliber(id)); });
        public void GrantSubscription(string email, DateTime endUtc) => Locked(() => { var u = UserByEmail(email); u.SubscriptionEndUtc = endUtc; u.SubscriptionRenews = true; });
        public void GrantPoints(string email, int points) => Locked(() => AddPoints(UserByEmail(email), points));

        void Locked(Action action)
        {
            Gate.Wait();
            try { action(); } finally { Gate.Release(); }
        }
        #endregion

        #region Users and tokens
        public UserRow UserByEmail(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public UserRow UserByToken(string token)
        {
            return token != null && tokens.TryGetValue(token, out var t) && t.ExpiresUtc > DateTime.UtcNow ? Users.First(u => u.Id == t.UserId) : null;
        }

        public (string Token, DateTime ExpiresUtc) IssueToken(UserRow user)
        {
            var token = Guid.NewGuid().ToString("N");
            var expires = DateTime.UtcNow.AddDays(30);
            tokens[token] = (user.Id, expires);
            return (token, expires);
        }

        public UserRow Login(string email, string password)
        {
            var user = UserByEmail(email);
            if (user == null || user.Password != password)
                throw new Refusal(400, "The email or password is incorrect.");
            if (!user.IsActive)
                throw new Refusal(400, "This account is disabled.");
            return user;
        }

        /// <summary>The portal is told a token was refreshed: the old one stops working.</summary>
        public void TokenRefreshed(UserRow user, string newToken, string oldToken)
        {
            if (oldToken == null || !tokens.TryGetValue(oldToken, out var old) || old.UserId != user.Id)
                throw new Refusal(400, new { error = "The old token is not known for this account." });
            if (oldToken != newToken)
                tokens.Remove(oldToken);
        }

        static bool ValidEmail(string email) => Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        static string PasswordProblem(string password) =>
            password == null || password.Length < 8 || !password.Any(char.IsUpper) || !password.Any(char.IsLower) || !password.Any(char.IsDigit)
                ? "The password must be at least 8 characters long and contain an upper-case letter, a lower-case letter and a digit." : null;

        /// <summary>Validates the form; errors are answered as {"Field": ["message"]}.</summary>
        public UserRow Register(IDictionary<string, string> form)
        {
            string F(string k) => form.TryGetValue(k, out var v) ? v?.Trim() : null;
            var errors = new Dictionary<string, string[]>();
            void Check(string field, string problem) { if (problem != null) errors[field] = new[] { problem }; }
            var email = F("Email");
            Check("Email", string.IsNullOrEmpty(email) ? "The email is required." : !ValidEmail(email) ? "The email is not a valid email address."
                : UserByEmail(email) != null ? "An account with this email already exists." : null);
            Check("Password", PasswordProblem(form.TryGetValue("Password", out var pw) ? pw : null));
            Check("ConfirmPassword", form.TryGetValue("ConfirmPassword", out var cpw) && cpw == pw ? null : "The password and the confirmation do not match.");
            Check("FirstName", string.IsNullOrEmpty(F("FirstName")) ? "The first name is required." : null);
            Check("LastName", string.IsNullOrEmpty(F("LastName")) ? "The last name is required." : null);
            if (errors.Count > 0)
                throw new Refusal(400, errors);
            var id = F("Id");
            var user = new UserRow
            {
                Id = string.IsNullOrEmpty(id) || Users.Any(u => u.Id == id) ? Guid.NewGuid().ToString("N") : id,
                Email = email, Password = pw, FirstName = F("FirstName"), LastName = F("LastName"),
                ShouldReceiveMarketingUpdates = bool.TryParse(F("ShouldReceiveMarketingUpdates"), out var m) ? m : (bool?)null
            };
            Users.Add(user);
            return user;
        }

        public void UpdateProfile(UserRow user, string id, string firstName, string lastName, string email, bool? marketing, bool isActive)
        {
            if (!string.IsNullOrEmpty(id) && id != user.Id)
                throw new Refusal(403, "You can only update your own profile.");
            if (string.IsNullOrWhiteSpace(firstName) || string.IsNullOrWhiteSpace(lastName))
                throw new Refusal(400, "The first and last name are required.");
            if (!ValidEmail(email))
                throw new Refusal(400, "The email is not a valid email address.");
            var other = UserByEmail(email);
            if (other != null && other != user)
                throw new Refusal(400, "An account with this email already exists.");
            user.FirstName = firstName.Trim();
            user.LastName = lastName.Trim();
            user.Email = email.Trim();
            user.ShouldReceiveMarketingUpdates = marketing;
            user.IsActive = isActive;
        }

        public void UpdatePassword(UserRow user, string email, string oldPassword, string newPassword)
        {
            if (!string.Equals(email?.Trim(), user.Email, StringComparison.OrdinalIgnoreCase))
                throw new Refusal(400, "The email does not match the signed-in account.");
            if (oldPassword != user.Password)
                throw new Refusal(400, "The current password is incorrect.");
            var problem = PasswordProblem(newPassword);
            if (problem != null)
                throw new Refusal(400, problem);
            user.Password = newPassword;
        }

        public void RequestPasswordReset(string email)
        {
            if (UserByEmail(email) == null)
                throw new Refusal(404, "No account uses this email.");
            PasswordResets.Add(email.Trim());
        }

        public void CancelSubscription(UserRow user, string email)
        {
            if (!string.Equals(email?.Trim(), user.Email, StringComparison.OrdinalIgnoreCase))
                throw new Refusal(400, "The email does not match the signed-in account.");
            if (!user.Subscribed || !user.SubscriptionRenews)
                throw new Refusal(400, "There is no active subscription to cancel.");
            user.SubscriptionRenews = false;
        }

        /// <summary>Moves what an anonymous account bought onto the signed-in account.</summary>
        public void MergeAnonymousPurchases(UserRow user, string anonymousUserId)
        {
            var anonymous = Users.FirstOrDefault(u => u.Id == anonymousUserId && u.IsAnonymous);
            if (anonymous == null)
                throw new Refusal(404, "No anonymous account has this id.");
            user.Purchased.UnionWith(anonymous.Purchased);
            user.OwnedEditions.UnionWith(anonymous.OwnedEditions);
            anonymous.Purchased.Clear();
            anonymous.OwnedEditions.Clear();
        }
        #endregion

        #region Points, purchases, editions, codes
        public void AddPoints(UserRow user, int points)
        {
            user.Points += points;
            user.PointsHistory.Add(new RewardPointsHistoryModel { Points = points, DateCreatedUtc = DateTime.UtcNow });
        }

        /// <summary>Buying a caliber includes the calibers it lists as included.</summary>
        void AddPurchase(UserRow user, CaliberRow caliber)
        {
            user.Purchased.Add(caliber.Id);
            user.Purchased.UnionWith(caliber.IncludedCalibers);
        }

        public bool Owns(UserRow user, CaliberRow caliber) => user.Purchased.Contains(caliber.Id) || user.OwnedEditions.Contains(caliber.EditionId);

        /// <summary>Buys a caliber with reward points.</summary>
        public void BuyWithPoints(UserRow user, string caliberId)
        {
            var caliber = Caliber(caliberId);
            if (Owns(user, caliber))
                throw new Refusal(400, "You already own this caliber.");
            if (user.Points < caliber.PointCost)
                throw new Refusal(400, "You do not have enough points for this caliber.");
            AddPoints(user, -caliber.PointCost);
            AddPurchase(user, caliber);
        }

        public int PurchasedCount(UserRow user, string editionId) => Calibers.Count(c => c.EditionId == editionId && user.Purchased.Contains(c.Id));

        /// <summary>Twenty calibers of an edition bought unlock the whole edition.</summary>
        public void UnlockEdition(UserRow user, string editionId)
        {
            Edition(editionId);
            if (PurchasedCount(user, editionId) < 20)
                throw new Refusal(400, "Twenty calibers of this edition must be purchased to unlock it.");
            user.OwnedEditions.Add(editionId);
        }

        /// <summary>Load data (grain bullets, powder tables) needs the caliber bought or an active subscription.</summary>
        public void CheckLoadDataAccess(UserRow user, string grainId)
        {
            var grain = Grains.FirstOrDefault(g => g.Id == grainId) ?? throw new Refusal(404, "Grain not found.");
            if (!user.Subscribed && !Owns(user, Caliber(grain.CaliberId)))
                throw new Refusal(403, "Purchase this caliber or subscribe to see its load data.");
        }

        public CodeRow ValidateCode(UserRow user, string code)
        {
            var row = Codes.FirstOrDefault(c => string.Equals(c.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? throw new Refusal(404, "This code is not valid.");
            if (user.RedeemedCodes.Contains(row.Code))
                throw new Refusal(400, "This code has already been redeemed.");
            return row;
        }

        public void RedeemCode(UserRow user, string code)
        {
            var row = ValidateCode(user, code);
            if (user.Subscribed)
                throw new Refusal(400, "This promotion is only available for users without a current active subscription.");
            user.RedeemedCodes.Add(row.Code);
        }
        #endregion

        #region Catalogue
        public EditionRow Edition(string id) => Editions.FirstOrDefault(e => e.Id == id) ?? throw new Refusal(404, "Edition not found.");
        public SectionRow Section(string id) => Sections.FirstOrDefault(s => s.Id == id) ?? throw new Refusal(404, "Section not found.");
        public CaliberRow Caliber(string id) => Calibers.FirstOrDefault(c => c.Id == id) ?? throw new Refusal(404, "Caliber not found.");

        /// <summary>The caliber as this user sees it: bought, favorite, own notes and logs counted.</summary>
        public CaliberMobileViewModel CaliberFor(UserRow user, CaliberRow row)
        {
            var view = JObject.FromObject(row).ToObject<CaliberMobileViewModel>();
            view.Purchased = Owns(user, row);
            view.Favorite = user.Favorites.Contains(row.Id);
            view.HasErrata = Errata.Any(e => e.CaliberId == row.Id);
            view.RangeLogsCount = RangeLogs.Count(r => r.UserId == user.Id && r.CaliberId == row.Id);
            view.UserNotesCount = Notes.Count(n => n.UserId == user.Id && n.CaliberId == row.Id);
            return view;
        }

        public List<SectionMobileViewModel> SectionsOf(string editionId, bool homeScreen) =>
            Sections.Where(s => s.EditionId == editionId && (!homeScreen || s.HomeType != null)).Select(s => new SectionMobileViewModel
            {
                Id = s.Id, Name = s.Name, Type = homeScreen ? s.HomeType.Value : s.Type, SortOrder = s.SortOrder, CoverPhotoUrl = s.CoverPhotoUrl,
                PdfBlob = s.PdfBlob, PdfUrl = s.PdfUrl, ContainsNewCalibers = Calibers.Any(c => c.SectionId == s.Id && c.IsNew == true)
            }).ToList();

        public ErrataEntryRecord Erratum(ErratumRow row) => new ErrataEntryRecord
        {
            CaliberId = row.CaliberId, CaliberName = Calibers.FirstOrDefault(c => c.Id == row.CaliberId)?.Name, Reason = row.Reason, DateCreatedUtc = row.DateCreatedUtc
        };
        #endregion

        #region Notes and range logs
        public T Own<T>(List<T> rows, UserRow user, string id) where T : class, IOwned =>
            rows.FirstOrDefault(r => r.Id == id && r.UserId == user.Id) ?? throw new Refusal(404, "Not found.");

        public NoteRow SaveNote(UserRow user, UserNoteViewModel model, bool create)
        {
            if (string.IsNullOrWhiteSpace(model?.TextEntry))
                throw new Refusal(400, "The note is empty.");
            var caliber = Caliber(model.CaliberId);
            var row = create ? new NoteRow { Id = Guid.NewGuid().ToString("N"), UserId = user.Id, DateCreatedUtc = DateTime.UtcNow } : Own(Notes, user, model.Id);
            if (create)
                Notes.Add(row);
            row.CaliberId = caliber.Id;
            row.CaliberName = caliber.Name;
            row.TextEntry = model.TextEntry;
            return row;
        }

        public RangeLogRow SaveRangeLog(UserRow user, RangeLogViewModel model, bool create)
        {
            if (string.IsNullOrWhiteSpace(model?.Title))
                throw new Refusal(400, "The range log needs a title.");
            var caliber = Caliber(model.CaliberId);
            var row = create ? new RangeLogRow { Id = Guid.NewGuid().ToString("N"), UserId = user.Id, DateCreatedUtc = DateTime.UtcNow } : Own(RangeLogs, user, model.Id);
            if (create)
                RangeLogs.Add(row);
            row.CaliberId = caliber.Id;
            row.CaliberName = caliber.Name;
            row.Title = model.Title;
            row.TextEntry = model.TextEntry;
            return row;
        }
        #endregion

        #region Addresses
        public CustomerRow CustomerOf(UserRow user) => Customers.FirstOrDefault(c => c.UserId == user.Id);

        public AddressViewModel OwnAddress(UserRow user, int id) =>
            Addresses.FirstOrDefault(a => a.Id == id && a.CustomerId == CustomerOf(user)?.Id) ?? throw new Refusal(404, "Address not found.");

        public AddressViewModel SaveAddress(UserRow user, AddressViewModel model)
        {
            var customer = CustomerOf(user);
            if (customer == null || model.CustomerId != customer.Id)
                throw new Refusal(403, "This customer is not yours.");
            if (new[] { model.FirstName, model.LastName, model.Address1, model.City, model.Zip }.Any(string.IsNullOrWhiteSpace))
                throw new Refusal(400, "A required field is missing.");
            var state = States.FirstOrDefault(s => s.Id == model.StateProvinceId) ?? throw new Refusal(400, "The state is not valid.");
            var country = Countries.FirstOrDefault(c => c.Id == model.CountryId) ?? throw new Refusal(400, "The country is not valid.");
            if (!new[] { state.Abbreviation, state.Name }.Contains(model.StateProvinceName, StringComparer.OrdinalIgnoreCase))
                throw new Refusal(400, "The state name does not match the state.");
            var saved = JObject.FromObject(model).ToObject<AddressViewModel>();
            saved.StateProvinceName = state.Abbreviation;
            saved.CountryName = country.Name;
            if (model.Id == 0)
                saved.Id = Addresses.Select(a => a.Id).DefaultIfEmpty().Max() + 1;
            else
                Addresses.Remove(OwnAddress(user, model.Id));
            Addresses.Add(saved);
            return saved;
        }

        /// <summary>FedEx-style check: reports missing or wrong fields, else corrects what it can.</summary>
        public AddressValidationResult ValidateAddress(AddressViewModel a)
        {
            string Tidy(string s) => Regex.Replace(s ?? "", @"\s+", " ").Trim();
            var result = new AddressValidationResult();
            var state = States.FirstOrDefault(s => s.Abbreviation.Equals(Tidy(a.StateProvinceName), StringComparison.OrdinalIgnoreCase)
                || s.Name.Equals(Tidy(a.StateProvinceName), StringComparison.OrdinalIgnoreCase)) ?? States.FirstOrDefault(s => s.Id == a.StateProvinceId);
            var zip = Regex.Replace(a.Zip ?? "", @"[\s-]", "");
            if (Tidy(a.Address1) == "") result.Errors.Add("The street address is missing.");
            if (Tidy(a.City) == "") result.Errors.Add("The city is missing.");
            if (state == null) result.Errors.Add(Tidy(a.StateProvinceName) == "" ? "The state is missing." : "The state is not known.");
            if (zip == "") result.Errors.Add("The ZIP code is missing.");
            else if (!Regex.IsMatch(zip, @"^\d{5}(\d{4})?$")) result.Errors.Add("The ZIP code is not valid.");
            if (result.Errors.Count > 0)
                return result;
            result.FixedAddress = new ValidatedAddress
            {
                Address1 = Tidy(a.Address1), Address2 = Tidy(a.Address2), City = Tidy(a.City), State = state.Abbreviation,
                ZipCode = zip.Length == 9 ? zip.Substring(0, 5) + "-" + zip.Substring(5) : zip,
                Country = Countries.FirstOrDefault(c => c.Id == a.CountryId)?.Name ?? a.CountryName
            };
            var f = result.FixedAddress;
            result.AddressWasFixed = f.Address1 != a.Address1 || f.Address2 != (a.Address2 ?? "") || f.City != a.City || f.State != (a.StateProvinceName ?? f.State) || f.ZipCode != a.Zip;
            return result;
        }
        #endregion
    }
}
