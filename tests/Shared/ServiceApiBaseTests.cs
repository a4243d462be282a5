/*
 * Checks that ServiceApiBase.BuildQueryString escapes every value and writes enums and bools by
 * name.
 */
using System.Collections.Generic;
using FenviTra.Shared.Models;
using FenviTra.Shared.Service;
using Xunit;

namespace Tests.Shared
{
    public class ServiceApiBaseTests
    {
        [Fact]
        public void QueryStringEscapesValues()
        {
            var query = ServiceApiBase.BuildQueryString(new Dictionary<string, object>
            {
                { "type", ProductType.Points }, { "caliberIds", "a, b" }, { "token", "x+y/z=&?" }, { "isQrCode", true }
            });
            // Commas, spaces and reserved characters are percent-encoded, the enum appears as its
            // name and true as "True".
            Assert.Equal("?type=Points&caliberIds=a%2C%20b&token=x%2By%2Fz%3D%26%3F&isQrCode=True", query);
            // An empty dictionary gives an empty string with no leading "?".
            Assert.Equal("", ServiceApiBase.BuildQueryString(new Dictionary<string, object>()));
        }
    }
}
