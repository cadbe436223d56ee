/*
 * Fills KullancsParameters by name from text rows, writes them with ToBytes, reads the bytes into
 * a fresh object with FromBytes and compares values. The three tests cover a full round trip with
 * a version number, an input cut to the length GetSizeFromBytes reports, and a Copy sent in place
 * of the original. Every value is compared as text, because each parameter's Value is a string.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Devices.Kullancs;
using Xunit;

namespace Babilon.Tests.Devices
{
    // Kullancs settings as the BEALLITAS rows hold them (NEV, ERTEK as text), written into the
    // settings packet for the device and read back from the device's answer.
    public class KullancsParametersTests
    {
        /// <summary>
        /// Only names already in DictParameters are copied, so a row whose name has no parameter is
        /// skipped without error. Every other parameter keeps its default.
        /// </summary>
        private static KullancsParameters _beallitasSorokbol(Dictionary<string, string> sorok)
        {
            KullancsParameters ap = new KullancsParameters();
            foreach (KeyValuePair<string, string> sor in sorok)
            {
                if (ap.DictParameters.ContainsKey(sor.Key))
                    ap.DictParameters[sor.Key].Value = sor.Value;
            }
            return ap;
        }

        [Fact]
        public void Settings_FromBeallitasRows_SentAndReadBack()
        {
            // NINCS_ILYEN has no parameter, so the helper drops it and the round trip below must
            // still succeed.
            KullancsParameters kuldott = _beallitasSorokbol(new Dictionary<string, string>
            {
                { "GSM_IP_CIM", "192.0.2.44" },
                { "GSM_PORT", "30123" },
                { "GPS_ALERT_DISTANCE", "750" },
                { "NINCS_ILYEN", "1" },
            });
            // Verzio is set apart from the rows and travels in the same byte packet, as the assert
            // on olvasott.Verzio shows.
            kuldott.Verzio = 12;

            KullancsParameters olvasott = new KullancsParameters();
            olvasott.FromBytes(kuldott.ToBytes());

            Assert.Equal(12, olvasott.Verzio);
            Assert.Equal("192.0.2.44", olvasott[KullancsParameterName.GSM_IP_CIM].Value);
            Assert.Equal("30123", olvasott[KullancsParameterName.GSM_PORT].Value);
            Assert.Equal("750", olvasott[KullancsParameterName.GPS_ALERT_DISTANCE].Value);
        }

        [Fact]
        public void Settings_OlderLayout_OptionalFieldsKeepDefault()
        {
            KullancsParameters kuldott = _beallitasSorokbol(new Dictionary<string, string> { { "GPS_ALERT_DISTANCE", "750" } });
            // The packet is cut to the length GetSizeFromBytes reports, which is shorter than the
            // full ToBytes output. GPS_ALERT_DISTANCE lies past the cut, so the 750 written into
            // it is lost and the default "500" must come back.
            byte[] regi = new byte[kuldott.GetSizeFromBytes()];
            Array.Copy(kuldott.ToBytes(), regi, regi.Length);

            KullancsParameters olvasott = new KullancsParameters();
            olvasott.FromBytes(regi);

            Assert.Equal("500", olvasott[KullancsParameterName.GPS_ALERT_DISTANCE].Value);
            // One byte less than that length is refused, and the thrown type is exactly Exception,
            // because Assert.Throws does not accept derived types.
            Assert.Throws<Exception>(() => new KullancsParameters().FromBytes(new byte[regi.Length - 1]));
        }

        [Fact]
        public void Settings_Copy_SentWithSameVersion()
        {
            KullancsParameters eredeti = _beallitasSorokbol(new Dictionary<string, string> { { "GSM_PORT", "30123" } });
            eredeti.Verzio = 12;

            KullancsParameters olvasott = new KullancsParameters();
            // The copy is cast back to KullancsParameters and serialized in place of the original.
            // Verzio 12 and the port must survive, so Copy has to carry the version as well as the
            // values.
            olvasott.FromBytes(((KullancsParameters)eredeti.Copy()).ToBytes());

            Assert.Equal(12, olvasott.Verzio);
            Assert.Equal("30123", olvasott[KullancsParameterName.GSM_PORT].Value);
        }
    }
}
