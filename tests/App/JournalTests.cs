/*
 * Tests the journal features: range logs, notes, and the errata list. Each test drives an
 * AppSession against the shared ServerFixture, asserts on the screen dumps, and checks
 * server.Store after saves and deletes. NewUser returns the store's row for the new account so
 * tests can filter RangeLogs and Notes by its Id. Discard matches the unsaved-changes dialog
 * title. CounterColor reads the text color of the character counter, which the dump does not show.
 */
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Widget;
using FenviTra.Poco.Models;
using Tests.Support;
using Xunit;
using R = FenviTra.Android.Resource;

namespace Tests.App
{
    /// <summary>Issue [J]: range logs, notes and errata.</summary>
    public class JournalTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Command prefix for the start link; a caliber id is appended.
        /// </summary>
        const string Link = "start fenvitra://open?caliberId=";
        const string Discard = "title=\"Unsaved Changes\"";
        readonly ServerFixture server;

        public JournalTests(ServerFixture server) => this.server = server;

        /// <summary>A fresh account signed in on the Main screen.</summary>
        global::Server.UserRow NewUser(AppSession app)
        {
            var email = server.SignInNewUser().GetAwaiter().GetResult();
            app.OpenMain(email);
            // The row is returned rather than the email so tests can match stored logs and notes
            // by user.Id.
            return server.Store.UserByEmail(email);
        }

        [Fact]
        public void RangeLogsAreAddedSearchedEditedAndDeleted()
        {
            using var app = new AppSession(server);
            var user = NewUser(app);
            Assert.Contains("[0] \"No Range Logs yet.\"", app.Run("click btnLog"));

            // Searching "308" in the caliber picker leaves exactly two rows: 308 Winchester and
            // its Match variant.
            var picker = app.Run("click btnAdd", "click llSelectCaliber", "type txtSearch 308");
            Assert.Contains("[1] lblCaliberName=\"308 Winchester Match\"", picker);
            Assert.DoesNotContain("[2] lblCaliberName", picker);
            Assert.Contains("lblCaliberName TextView \"308 Winchester\"", app.Run("row lvAllCalibers 0"));
            // Saving a titled entry returns to the list, which shows the new log with its caliber.
            var list = app.Run("type txtTitle Zero at 100", "type txtTextEntry Good groups", "click btnSave");
            Assert.Contains("[0] lblTitle=\"Zero at 100\" | lblDate=", list);
            Assert.Contains("lblCaliber=\"308 Winchester\"", list);

            // The search runs over the reloaded list, by title or caliber.
            Assert.Contains("lblTitle=\"Zero at 100\" |", app.Run("type txtSearch zero"));
            // A search matching neither title nor caliber shows the empty row; an empty search
            // brings the log back.
            Assert.Contains("[0] \"No Range Logs yet.\"", app.Run("type txtSearch 223"));
            Assert.Contains("lblTitle=\"Zero at 100\" |", app.Run("type txtSearch"));

            // Opening a log and backing out unchanged returns without a prompt. After an edit,
            // Back asks to discard, and Discard keeps the old title.
            Assert.StartsWith("activity: MainActivity", app.Run("row lvLogs 0", "click btnBack"));
            Assert.Contains(Discard, app.Run("row lvLogs 0", "type txtTitle Moved", "click btnBack"));
            Assert.Contains("lblTitle=\"Zero at 100\" |", app.Run("dialog Discard"));
            app.Run("row lvLogs 0", "type txtTitle Zero at 200", "click btnSave");
            // Single throws unless exactly one log belongs to the user, so this also proves the
            // edit updated the log rather than adding a new one.
            Assert.Equal("Zero at 200", server.Store.RangeLogs.Single(r => r.UserId == user.Id).Title);

            // Delete asks for confirmation. Confirm empties both the list and the store.
            var ask = app.Run("row lvLogs 0", "click btnDelete");
            Assert.Contains("message=\"Are you sure you want to permanently delete this range log?\"", ask);
            Assert.Contains("[0] \"No Range Logs yet.\"", app.Run("dialog Confirm"));
            Assert.DoesNotContain(server.Store.RangeLogs, r => r.UserId == user.Id);
        }

        [Fact]
        public void RangeLogsFromAnOverviewAreFilteredToItsCaliber()
        {
            using var app = new AppSession(server);
            var user = NewUser(app);
            // A seeded 223 log lets the filtered view prove it excludes other calibers.
            server.Store.SaveRangeLog(user, new RangeLogViewModel { CaliberId = "c-223", Title = "Varmint day" }, true);

            var filtered = app.Run(Link + "c-308", "click llRangeLog");
            Assert.Contains("lblFilteredCaliber TextView \"Filtered by: 308 Winchester\"", filtered);
            Assert.Contains("[0] \"No Range Logs yet.\"", filtered);

            // Adding from the filtered list preselects 308 Winchester, so a title alone is enough
            // to save.
            Assert.Contains("lblCaliberName TextView \"308 Winchester\"", app.Run("click btnAdd"));
            Assert.Contains("lblTitle=\"Cold bore\" |", app.Run("type txtTitle Cold bore", "click btnSave"));

            // Clearing the filter hides the banner and shows the 223 log. Back then returns to the
            // 308 overview.
            var all = app.Run("click btnClear");
            Assert.Contains("rlFiltered RelativeLayout gone", all);
            Assert.Contains("lblTitle=\"Varmint day\" |", all);
            var overview = app.Run("click btnBack");
            Assert.Contains("fragments: MenuFragment ReloadingOverviewFragment", overview);
            Assert.Contains("lblCaliberName TextView \"308 Winchester\"", overview);
        }

        [Fact]
        public void RangeLogEditorRequiresCaliberAndTitleAndLimitsTheEntry()
        {
            using var app = new AppSession(server);
            NewUser(app);
            // A title with no caliber is refused.
            var refused = app.Run("click btnLog", "click btnAdd", "type txtTitle Untied", "click btnSave");
            Assert.Contains("message=\"A caliber and title are required to save.\"", refused);

            // 512 characters fills the entry exactly, and Save stays enabled. 513 disables Save
            // and turns the counter to Rgb(210, 38, 48).
            var full = app.Run("dialog OK", "type txtTextEntry " + new string('x', 512));
            Assert.Contains("lblCharacterCount TextView \"512/512\"", full);
            Assert.DoesNotContain("btnSave Button \"Save\" disabled", full);
            Assert.Contains("btnSave Button \"Save\" disabled", app.Run("type txtTextEntry " + new string('x', 513)));
            Assert.Equal(Color.Rgb(210, 38, 48), CounterColor());
        }

        [Fact]
        public void NotesAreAddedSearchedEditedAndDeleted()
        {
            using var app = new AppSession(server);
            var user = NewUser(app);
            Assert.Contains("[0] \"No Notes yet.\"", app.Run("click btnNotes"));

            // Picks 9mm Luger through the picker and saves a note.
            app.Run("click btnAdd", "click llSelectCaliber", "type txtSearch 9mm", "row lvAllCalibers 0");
            var list = app.Run("type txtNoteEntry Use CCI primers", "click btnSave");
            Assert.Contains("lblCaliber=\"9mm Luger\" | lblNote=\"Use CCI primers\"", list);
            // "federal" matches nothing; "cci" matches the note text.
            Assert.Contains("[0] \"No Notes yet.\"", app.Run("type txtSearch federal"));
            Assert.Contains("lblNote=\"Use CCI primers\"", app.Run("type txtSearch cci"));

            // The reloaded list keeps matching the search text.
            Assert.Contains("[0] \"No Notes yet.\"", app.Run("row lvNotes 0", "type txtNoteEntry Use Federal primers", "click btnSave"));
            // With "cci" still typed, the edited note drops out of the list, while the store holds
            // the new text.
            Assert.Equal("Use Federal primers", server.Store.Notes.Single(n => n.UserId == user.Id).TextEntry);

            // Clearing the search brings the note back so it can be deleted.
            var ask = app.Run("type txtSearch", "row lvNotes 0", "click btnDelete");
            Assert.Contains("message=\"Are you sure you want to permanently delete this note?\"", ask);
            Assert.Contains("[0] \"No Notes yet.\"", app.Run("dialog Confirm"));
            Assert.DoesNotContain(server.Store.Notes, n => n.UserId == user.Id);
        }

        [Fact]
        public void NotesFromAnOverviewAreFilteredAndANewOneAsksBeforeDiscarding()
        {
            using var app = new AppSession(server);
            var user = NewUser(app);
            // Two notes for different calibers let the filtered list show that it excludes the 223
            // note.
            server.Store.SaveNote(user, new UserNoteViewModel { CaliberId = "c-308", TextEntry = "Neck size only" }, true);
            server.Store.SaveNote(user, new UserNoteViewModel { CaliberId = "c-223", TextEntry = "Small base dies" }, true);

            var filtered = app.Run(Link + "c-308", "click llMyNotes");
            Assert.Contains("lblFilteredCaliber TextView \"Filtered by: 308 Winchester\"", filtered);
            Assert.Contains("lblNote=\"Neck size only\"", filtered);
            Assert.DoesNotContain("Small base dies", filtered);

            // On an unsaved new note, btnDelete asks to discard. Discard returns to the filtered
            // list, and clearing the filter shows the 223 note.
            Assert.Contains(Discard, app.Run("click btnAdd", "type txtNoteEntry Draft", "click btnDelete"));
            Assert.Contains("Small base dies", app.Run("dialog Discard", "click btnClear"));
            Assert.Contains("lblCaliberName TextView \"308 Winchester\"", app.Run("click btnBack"));
        }

        [Fact]
        public void NoteEditorRequiresCaliberAndEntryAndLimitsTheEntry()
        {
            using var app = new AppSession(server);
            NewUser(app);
            // Saving with neither caliber nor entry is refused.
            var refused = app.Run("click btnNotes", "click btnAdd", "click btnSave");
            Assert.Contains("message=\"A caliber and entry are required to save.\"", refused);

            // At 513 characters the counter reads 513/512, Save is disabled and the counter turns
            // red.
            var over = app.Run("dialog OK", "type txtNoteEntry " + new string('x', 513));
            Assert.Contains("lblCharacterCount TextView \"513/512\"", over);
            Assert.Contains("btnSave Button \"Save\" disabled", over);
            Assert.Equal(Color.Rgb(210, 38, 48), CounterColor());
        }

        [Fact]
        public void GuestsGetTheSignInWarningAndPrompt()
        {
            using var app = new AppSession(server);
            app.Start();
            app.Run("click btnContinue", "row lvEditions 0");

            // A guest's logs screen shows the login warning and hides search. Add on logs and on
            // notes both ask for sign-in.
            var logs = app.Run("click btnLog");
            Assert.Contains("rlLoginWarning RelativeLayout\n", logs);
            Assert.Contains("txtSearch EditText \"\" gone", logs);
            Assert.Contains("title=\"Add Range Log\"", app.Run("click btnAdd"));
            Assert.Contains("title=\"Add Note\"", app.Run("dialog Cancel", "click btnNotes", "click btnAdd"));
        }

        [Fact]
        public void ErrataListNewestFirstFilterByCaliberAndOpenTheOverview()
        {
            using var app = new AppSession(server);
            NewUser(app);
            // More, then Errata, opens the full errata list.
            var all = app.Run("click btnMore", "click llErrata");
            // Finds each expected reason in the dump. order[0] > 0 demands the first one be found,
            // and the ascending positions prove newest first. The dump is the failure message.
            var order = new[] { "COL corrected", "Varget 2800", "IMR 4064" }.Select(r => all.IndexOf(r)).ToArray();
            Assert.True(order[0] > 0 && order[0] < order[1] && order[1] < order[2], all);

            // Searching "varget" leaves one row, and tapping it opens the 308 overview.
            var found = app.Run("type txtSearch varget");
            Assert.Contains("tvErrataItemCaliber=\"308 Winchester\" | tvErrataItemReason=\"Varget 2800 fps charge removed.\"", found);
            Assert.DoesNotContain("[1] tvErrata", found);
            Assert.Contains("lblCaliberName TextView \"308 Winchester\"", app.Run("row lvErrata 0"));

            // The overview's errata button shows a list filtered to 308 Winchester with at least
            // two rows. Back returns to the overview.
            var mine = app.Run("click btnErrata");
            Assert.Contains("lblFilteredCaliber TextView \"Filtered by: 308 Winchester\"", mine);
            Assert.Contains("[1] tvErrataItemDate=", mine);
            Assert.DoesNotContain("9mm Luger", mine);
            Assert.Contains("fragments: MenuFragment ReloadingOverviewFragment", app.Run("click btnBack"));
            // System back returns to the full list, where searching "COL" still works.
            Assert.Contains("tvErrataItemReason=\"COL corrected", app.Run("back", "type txtSearch COL"));
        }

        /// <summary>
        /// Reads the counter's current text color from the live activity.
        /// </summary>
        static Color CounterColor() => Device.Invoke(() => Device.CurrentActivity.FindViewById<TextView>(R.Id.lblCharacterCount).TextColor);
    }
}
