/*
 * Checks how SoapResponseParser turns SOAP reply text into result codes and values. Each test
 * builds a full envelope with Reply around a small body fragment, so the parser sees the same
 * framing as a real reply. The assertions fix which element wins when several are present, and
 * that null input or a missing element gives -1 for codes or null for values.
 */
using Xunit;

namespace PririRen.Tests
{
    public class SoapResponseParserTest
    {
        /// <summary>
        /// The fragment goes between the Body tags unchanged, so a fragment can hold several
        /// sibling elements and keeps their order.
        /// </summary>
        static string Reply(string body)
        {
            return "<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }

        [Fact]
        public void ResponseCodes()
        {
            // A reply with no ResponseCode gives -1, the same as null input, so -1 means no code
            // and is kept apart from 0.
            Assert.Equal(-1, SoapResponseParser.ParseResponseCode(Reply("<X/>")));
            Assert.Equal(-1, SoapResponseParser.ParseResponseCode(null));
            // The nonzero code comes back unchanged rather than being folded into -1.
            Assert.Equal(401, SoapResponseParser.ParseDeleteMacAddress(Reply("<ResponseCode>401</ResponseCode>")));
        }

        [Fact]
        public void AuthenticateResponseCodeComesBeforeResponseCode()
        {
            // With both elements present, the AuthenticateResponseCode of 401 is returned even
            // though ResponseCode says 0.
            Assert.Equal(401, SoapResponseParser.ParseAuthenticate(Reply("<AuthenticateResponseCode>401</AuthenticateResponseCode><ResponseCode>0</ResponseCode>")));
            Assert.Equal(0, SoapResponseParser.ParseAuthenticate(Reply("<ResponseCode>0</ResponseCode>")));
            Assert.Equal(-1, SoapResponseParser.ParseAuthenticate(null));
            // True is expected even when the authenticate code is 0, and false for a plain
            // ResponseCode of 401, so the check turns on that element being present.
            Assert.True(SoapResponseParser.WasAuthenticationFailure(Reply("<AuthenticateResponseCode>0</AuthenticateResponseCode>")));
            Assert.False(SoapResponseParser.WasAuthenticationFailure(Reply("<ResponseCode>401</ResponseCode>")));
        }

        [Fact]
        public void TheEnableStatusFoldsEveryFailureIntoMinusOne()
        {
            // The ParentalControl value comes back only alongside a ResponseCode of 0; the three
            // cases below show that a failing code, a missing code or a missing value each give
            // -1.
            Assert.Equal(1, SoapResponseParser.ParseGetEnableStatus(Reply("<ParentalControl>1</ParentalControl><ResponseCode>0</ResponseCode>")));
            Assert.Equal(0, SoapResponseParser.ParseGetEnableStatus(Reply("<ParentalControl>0</ParentalControl><ResponseCode>0</ResponseCode>")));
            Assert.Equal(-1, SoapResponseParser.ParseGetEnableStatus(Reply("<ParentalControl>1</ParentalControl><ResponseCode>401</ResponseCode>")));
            Assert.Equal(-1, SoapResponseParser.ParseGetEnableStatus(Reply("<ParentalControl>1</ParentalControl>")));
            Assert.Equal(-1, SoapResponseParser.ParseGetEnableStatus(Reply("<ResponseCode>0</ResponseCode>")));
        }

        [Fact]
        public void TheValueReadersAcceptAMissingCodeButNotAFailedOne()
        {
            // Unlike the enable status, a missing ResponseCode still lets the value through, while
            // any nonzero code gives null.
            Assert.Equal("D1", SoapResponseParser.ParseGetDNSMasqDeviceID(Reply("<NewDeviceID>D1</NewDeviceID>")));
            Assert.Equal("D1", SoapResponseParser.ParseGetDNSMasqDeviceID(Reply("<NewDeviceID>D1</NewDeviceID><ResponseCode>0</ResponseCode>")));
            Assert.Null(SoapResponseParser.ParseGetDNSMasqDeviceID(Reply("<NewDeviceID>D1</NewDeviceID><ResponseCode>1</ResponseCode>")));
            // An empty NewDeviceID with code 0 gives null, not an empty string.
            Assert.Null(SoapResponseParser.ParseGetDNSMasqDeviceID(Reply("<NewDeviceID></NewDeviceID><ResponseCode>0</ResponseCode>")));
            Assert.Null(SoapResponseParser.ParseGetDNSMasqDeviceID(null));
            // The same rule holds for the model name and the WAN MAC address, where codes 2 and 3
            // both reject the value.
            Assert.Equal("R7000", SoapResponseParser.ParseGetModelName(Reply("<ModelName>R7000</ModelName>")));
            Assert.Null(SoapResponseParser.ParseGetModelName(Reply("<ModelName>R7000</ModelName><ResponseCode>2</ResponseCode>")));
            Assert.Equal("00:11:22:33:44:55", SoapResponseParser.ParseGetWan(Reply("<NewMACAddress>00:11:22:33:44:55</NewMACAddress><ResponseCode>0</ResponseCode>")));
            Assert.Null(SoapResponseParser.ParseGetWan(Reply("<NewMACAddress>00:11:22:33:44:55</NewMACAddress><ResponseCode>3</ResponseCode>")));
        }
    }
}
