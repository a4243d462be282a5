/*
 * Runs the account screens end to end against the test server. AppSession drives the app with text
 * commands such as click, type, row and dialog, and returns a text dump of the screen for the
 * tests to match, while server.Store shows what reached the server. Most tests begin with
 * MyAccount, which creates a user, clears saved settings so the app signs in through its login
 * screens, and opens My Account from More. RunWhileDown makes one endpoint fail during some steps,
 * to cover screens whose data did not load.
 */
using System.Linq;
using Android.App;
using Android.Text;
using Android.Widget;
using Tests.Support;
using Xunit;
using R = FenviTra.Android.Resource;

namespace Tests.App
{
    /// <summary>Issue [K]: profile, password and addresses, from More, My Account.</summary>
    public class AccountTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// One fixture instance serves every test in this class.
        /// </summary>
        readonly ServerFixture server;

        public AccountTests(ServerFixture server) => this.server = server;

        /// <summary>A fresh account (New User, no marketing updates, no ecom customer) on the My Account screen.</summary>
        string MyAccount(AppSession app)
        {
            // Blocks on the async sign-in because this helper is synchronous.
            var email = server.SignInNewUser().GetAwaiter().GetResult();
            // Signed out again, so the app signs in through Login and Password as the user does.
            Plugin.Settings.CrossSettings.Current.Clear();
            app.OpenMain(email);
            // The dump lists the fragments shown; MyAccountFragment must be in place before a test
            // goes on.
            Assert.Contains("fragments: MenuFragment MyAccountFragment", app.Run("click btnMore", "click llMyAccount"));
            return email;
        }

        /// <summary>
        /// Rebuilds the dump line for an alert with a single button so messages can be matched
        /// exactly; the button defaults to OK, and some dialogs use Ok instead.
        /// </summary>
        static string Message(string title, string message, string button = "OK") =>
            "dialog: AlertDialog title=\"" + title + "\" message=\"" + message + "\" buttons=[" + button + "]";

        /// <summary>
        /// Read on the UI thread from the current activity; a test compares the drawable id with
        /// remove or accept.
        /// </summary>
        static int MarketingIcon() => Device.Invoke(() => Device.CurrentActivity.FindViewById<ImageView>(R.Id.imgIsReceivingUpdates).ImageResource);

        [Fact]
        public void ProfileShowsTheUserAndASaveUpdatesTheServer()
        {
            using var app = new AppSession(server);
            var email = MyAccount(app);
            var profile = app.Run("click rlMyProfile");
            Assert.Contains("lblUserName TextView \"New User\"", profile);
            Assert.Contains("lblUserEmail TextView \"" + email + "\"", profile);
            // A new user does not receive updates, so the icon is the remove drawable.
            Assert.Equal(R.Drawable.remove, MarketingIcon());

            Assert.Contains("swReceiveUpdates Switch \"\" unchecked", app.Run("click btnEdit"));
            // Prefixing the email keeps it unique and still a valid address.
            var changed = "sam." + email;
            profile = app.Run("type txtFirstName Sam", "type txtEmailAddress " + changed, "switch swReceiveUpdates on", "click btnSave");
            // After Save the profile screen stays current and shows the new name, the new email
            // and the accept icon.
            Assert.StartsWith("activity: MyProfileActivity", profile);
            Assert.Contains("lblUserName TextView \"Sam User\"", profile);
            Assert.Contains("lblUserEmail TextView \"" + changed + "\"", profile);
            Assert.Equal(R.Drawable.accept, MarketingIcon());
            // Looking the user up by the new email shows the change reached the server.
            Assert.Equal("Sam", server.Store.UserByEmail(changed).FirstName);
        }

        [Fact]
        public void ProfileSaveRefusesMissingNameTakenEmailAndEmptyEmail()
        {
            using var app = new AppSession(server);
            var email = MyAccount(app);
            // A type command with no text clears the field.
            app.Run("click rlMyProfile", "click btnEdit", "type txtLastName ");
            Assert.Contains(Message("Error", "A first and last name are required."), app.Run("click btnSave"));
            // ServerFixture.UserEmail already belongs to an account, so the server refuses it.
            app.Run("dialog OK", "type txtLastName User", "type txtEmailAddress " + ServerFixture.UserEmail);
            Assert.Contains(Message("Error", "An account already exists with that email address."), app.Run("click btnSave"));
            var screen = app.Run("dialog OK", "type txtEmailAddress ", "click btnSave");
            Assert.Contains(Message("Error", "An email address is required."), screen);
            // The empty email is refused and no progress dialog is left on screen.
            Assert.DoesNotContain("ProgressDialog", screen);
            // None of the refused saves changed the stored last name.
            Assert.Equal("User", server.Store.UserByEmail(email).LastName);
        }

        [Fact]
        public void PasswordUpdateClearsTheFieldsAndTheNewPasswordSignsIn()
        {
            using var app = new AppSession(server);
            var email = MyAccount(app);
            // The user's info failed to load: the email kept at sign-in goes with the update.
            app.RunWhileDown("/melvalio/api/users/me", "click rlUpdatePassword", "dialog Ok");
            app.Run("click btnOldShowHide", "click btnNewShowHide");
            // Both show/hide buttons switch their fields to visible password text.
            Assert.Equal(InputTypes.ClassText | InputTypes.TextVariationVisiblePassword, Device.Invoke(() => Device.CurrentActivity.FindViewById<EditText>(R.Id.txtOldPassword).InputType));
            Assert.Equal(InputTypes.ClassText | InputTypes.TextVariationVisiblePassword, Device.Invoke(() => Device.CurrentActivity.FindViewById<EditText>(R.Id.txtNewPassword).InputType));
            var screen = app.Run("type txtOldPassword " + ServerFixture.UserPassword, "type txtNewPassword N3wPassword", "click btnUpdatePassword");
            // A successful update empties both fields.
            Assert.Contains("txtOldPassword EditText \"\"", screen);
            Assert.Contains("txtNewPassword EditText \"\"", screen);
            Assert.Contains(Message("Success", "Password successfully updated."), screen);
            // Signing in with the new password shows the server stored it.
            Assert.NotNull(server.SignIn(email, "N3wPassword").GetAwaiter().GetResult());
        }

        [Fact]
        public void PasswordUpdateRefusesAnEmptyFieldAndAWrongOldPassword()
        {
            using var app = new AppSession(server);
            var email = MyAccount(app);
            // Only the new password is filled, so the first attempt fails the both-required check.
            app.Run("click rlUpdatePassword", "type txtNewPassword N3wPassword");
            Assert.Contains(Message("Error", "Both old password and new password are required."), app.Run("click btnUpdatePassword"));
            var screen = app.Run("dialog OK", "type txtOldPassword Wrong1234", "click btnUpdatePassword");
            // A wrong old password keeps the typed new password, and this dialog's button reads
            // Ok.
            Assert.Contains(Message("Error", "The current password is incorrect.", "Ok"), screen);
            Assert.Contains("txtNewPassword EditText \"N3wPassword\"", screen);
            // The stored password is unchanged after both refusals.
            Assert.Equal(ServerFixture.UserPassword, server.Store.UserByEmail(email).Password);
        }

        [Fact]
        public void AddressAddCreatesTheCustomerPicksStateAndCountryAndSavesTheCorrection()
        {
            using var app = new AppSession(server);
            var email = MyAccount(app);
            // Opening the addresses screen for a new user leaves a customer record on the server.
            Assert.Contains("[0] \"No addresses on file\"", app.Run("click rlMyAddresses"));
            var customer = server.Store.CustomerOf(server.Store.UserByEmail(email));
            Assert.NotNull(customer);

            app.Run("click btnAdd", "type txtFirstName Nia", "type txtLastName New", "type txtAddress1 1  Main St", "type txtCity Austin",
                "type txtZip 737011234", "type txtPhoneNumber 512-555-0101");
            Assert.Contains("lblSelectTitle TextView \"Select State\"", app.Run("click llSelectState"));
            var states = app.Run("type txtSearch tex");
            Assert.Contains("lvSelectList ListView rows=1\n    [0] lblName=\"Texas\"", states.Replace("\r", ""));
            Assert.Contains("lblState TextView \"Texas\"", app.Run("row lvSelectList 0"));
            Assert.Contains("lblCountry TextView \"United States\"", app.Run("click llSelectCountry", "row lvSelectList 0"));

            // The entry has two spaces in "1  Main St" and a nine-digit ZIP, 737011234. The check
            // proposes "1 Main St" and "73701-1234", and "Yes and Save" stores that corrected
            // form.
            Assert.Contains("We found this address, is this correct ?\\n\\n1 Main St\\nAustin, TX 73701-1234\\nUnited States", app.Run("click btnSave"));
            var list = app.Run("dialog Yes and Save");
            Assert.StartsWith("activity: MyAddressesActivity", list);
            Assert.Contains("[0] name=\"Nia New\" | address1=\"1 Main St\" | citystatezip=\"Austin, TX 73701-1234\" | country=\"United States\"", list);
            // Exactly one address now belongs to this customer.
            Assert.Single(server.Store.Addresses, a => a.CustomerId == customer.Id);

            // The state list failed when the form opened; a state picked later still saves.
            app.RunWhileDown("/melvalio/api/addresses/states", "click btnAdd", "dialog Ok");
            app.Run("type txtFirstName Nia", "type txtLastName New", "type txtAddress1 2 Main St", "type txtCity Austin", "type txtZip 73701",
                "type txtPhoneNumber 512-555-0101", "click llSelectState", "row lvSelectList 2", "click llSelectCountry", "row lvSelectList 0");
            // A five-digit ZIP is saved straight back to the list, with no correction dialog.
            Assert.StartsWith("activity: MyAddressesActivity", app.Run("click btnSave"));
            // The second address joins the first.
            Assert.Equal(2, server.Store.Addresses.Count(a => a.CustomerId == customer.Id));
        }

        [Fact]
        public void AddressEditNoAndSaveKeepsTheEntry()
        {
            using var app = new AppSession(server);
            // This test signs in without a new user and edits the existing address with id 1.
            app.OpenMain();
            app.Run("click btnMore", "click llMyAccount", "click rlMyAddresses");
            // Loading the entry is not a change; a state pick is.
            Assert.StartsWith("activity: MyAddressesActivity", app.Run("row lvMyAddresses 0", "click btnBack"));
            // A state pick makes the form dirty, so Back asks about unsaved changes; after Discard
            // the stored ZIP is still 68801.
            Assert.Contains("title=\"Unsaved Changes\"", app.Run("row lvMyAddresses 0", "click llSelectState", "row lvSelectList 2", "click btnBack"));
            Assert.Contains("txtZip EditText \"68801\"", app.Run("dialog Discard", "row lvMyAddresses 0"));
            // For "68801 2345" the check proposes "68801-2345". "No and Save" keeps the text as
            // typed, so the store holds the ZIP with a space.
            Assert.Contains("Grand Island, NE 68801-2345", app.Run("type txtZip 68801 2345", "click btnSave"));
            var list = app.Run("dialog No and Save");
            Assert.Contains("[0] name=\"Pat Shooter\" | address1=\"100 Range Rd\" | citystatezip=\"Grand Island, NE 68801 2345\"", list);
            Assert.Equal("68801 2345", server.Store.Addresses.Single(a => a.Id == 1).Zip);

            // An entry the check finds correct (the state not picked again) is saved without asking.
            Assert.StartsWith("activity: MyAddressesActivity", app.Run("row lvMyAddresses 0", "type txtZip 68801", "click btnSave"));
        }

        [Fact]
        public void AddressSaveRefusesMissingFieldsAndCheckErrorsAndBackAsksToDiscard()
        {
            using var app = new AppSession(server);
            MyAccount(app);
            app.Run("click rlMyAddresses", "click btnAdd", "type txtFirstName Nia", "type txtLastName New", "type txtAddress1 1 Main St",
                "type txtCity Austin", "type txtZip 7370", "type txtPhoneNumber 512-555-0101");
            // The ZIP has four digits and no state or country is set; the form reports missing
            // information.
            Assert.Contains(Message("Missing Information", "A required field is missing, please review."), app.Run("click btnSave"));

            app.Run("dialog OK", "click llSelectState", "row lvSelectList 2", "click llSelectCountry", "row lvSelectList 0");
            // With state and country set, the four-digit ZIP goes to the address check, whose
            // error text appears in the message.
            Assert.Contains(Message("Error", "An error occurred when validating the address: The ZIP code is not valid."), app.Run("click btnSave"));

            // Typed fields count as changes, so Back asks to discard them.
            Assert.Contains("title=\"Unsaved Changes\"", app.Run("dialog OK", "click btnBack"));
            Assert.StartsWith("activity: MyAddressesActivity", app.Run("dialog Discard"));
            // After Discard the list still shows only its empty placeholder.
            Assert.Contains("[0] \"No addresses on file\"", app.Run("show"));
        }
    }
}
