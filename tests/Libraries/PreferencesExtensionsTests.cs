/*
 * Checks that an object saved with SetJson comes back through GetFromJson with its fields intact.
 * The settings file path comes from an environment variable pointed at a unique temp file.
 * Afterwards the old variable is restored and the file is deleted.
 */
using System;
using System.IO;
using Mobile.Exentions.Extensions;
using Xunit;

namespace Tests.Libraries
{
    public class PreferencesExtensionsTests
    {
        /// <summary>
        /// Holds a number and a string so the test can show that both survive the round trip.
        /// </summary>
        class Point { public int X { get; set; } public string Name { get; set; } }

        [Fact]
        public void ObjectRoundTripsThroughSetJsonAndGetFromJson()
        {
            var old = Environment.GetEnvironmentVariable("FENVITRA_SETTINGS_FILE");
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("FENVITRA_SETTINGS_FILE", file);
            try
            {
                PreferencesExtensions.SetJson("point", new Point { X = 3, Name = "a" });
                var back = PreferencesExtensions.GetFromJson<Point>("point");
                Assert.Equal((3, "a"), (back.X, back.Name));
            }
            finally
            {
                Environment.SetEnvironmentVariable("FENVITRA_SETTINGS_FILE", old);
                File.Delete(file);
            }
        }
    }
}
