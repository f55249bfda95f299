/*
 * Checks the text form of licensing responses: the response type name, then its code, then any
 * details, each joined by a colon and space.
 */
using Dranoro.Supervisor.Core.Licensing;
using Xunit;

namespace ScientificComputing.Tests.Licensing
{
    public sealed class ResponseTests
    {
        [Fact]
        public void ToString_NamesTheResponseItsCodeAndAnyDetails()
        {
            Assert.Equal("ValidateResponse: LicenseExpired: x", ValidateResponse.LicenseExpired(false, "x").ToString());
            Assert.Equal("CheckOutResponse: Success", CheckOutResponse.SuccessfulCheckOut().ToString());
        }
    }
}
