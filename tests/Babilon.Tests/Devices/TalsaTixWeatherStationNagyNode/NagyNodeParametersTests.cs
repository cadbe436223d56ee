/*
 * Writes the node's settings from NEV/ERTEK text rows, reads them back with a version and compares
 * them. It also checks the parameter sets of several weather-station devices: each parameter's
 * ParameterGroup must be a key of ParameterGroups.DictParameterGroup.
 */
using System.Collections.Generic;
using TalsaTix.Devices;
using TalsaTix.Devices.TalsaTixWeatherStationNagyNode;
using Xunit;

namespace Babilon.Tests.Devices.TalsaTixWeatherStationNagyNode
{
    public class NagyNodeParametersTests
    {
        [Fact]
        public void Node_settings_from_beallitas_rows_are_sent_and_read_back()
        {
            // The BEALLITAS rows of the node (NEV, ERTEK as text).
            var sorok = new Dictionary<string, string>
            {
                { "LORA_CHANNEL", "3" },
                { "LORA_TIMEOUT", "4500" },
                { "LOG_MAX_COUNT", "40" },
            };
            // The rows go straight through the DictParameters indexer without a ContainsKey check,
            // so each row name here must be a parameter of the node.
            var kuldott = new TalsaTixWeatherStationNagyNodeParameters();
            foreach (var sor in sorok)
                kuldott.DictParameters[sor.Key].Value = sor.Value;
            // Verzio is carried in the same packet, as the read-back assert shows.
            kuldott.Verzio = 7;

            var olvasott = new TalsaTixWeatherStationNagyNodeParameters();
            // A fresh object reads the bytes, so every value compared below comes from the packet
            // and not from shared state.
            olvasott.FromBytes(kuldott.ToBytes());

            Assert.Equal(7, olvasott.Verzio);
            Assert.Equal("3", olvasott[TalsaTixWeatherStationNagyNodeParameterName.LORA_CHANNEL].Value);
            Assert.Equal("4500", olvasott[TalsaTixWeatherStationNagyNodeParameterName.LORA_TIMEOUT].Value);
            Assert.Equal("40", olvasott[TalsaTixWeatherStationNagyNodeParameterName.LOG_MAX_COUNT].Value);
        }

        [Fact]
        public void Every_setting_of_the_weather_station_families_has_a_settings_tab()
        {
            // One instance of each parameter set is enough, because only the ParameterGroup of
            // each defined parameter is inspected and no value is read.
            var beallitasok = new AParameters[]
            {
                new TalsaTixWeatherStationNagyNodeParameters(),
                new TalsaTix.Devices.TalsaTixWeatherStationKisNode.TalsaTixWeatherStationKisNodeParameters(),
                new TalsaTix.Devices.TalsaTixWeatherStationRTKBazis.TalsaTixWeatherStationRTKBazisParameters(),
                new TalsaTix.Devices.TalsaTixWeatherStationBazis.TalsaTixWeatherStationBazisParameters(),
                new TalsaTix.Devices.TalsaTixWeatherStation.TalsaTixWeatherStationParameters(),
                new TalsaTix.Devices.WeatherStation.WeatherStationParameters(),
                new TalsaTix.Devices.TalsaTixBSSD.TalsaTixBSSDParameters(),
            };
            // Every parameter of every set is checked. A failure message names the type and DBName
            // of the parameter whose group is missing.
            foreach (var ap in beallitasok)
                foreach (var p in ap.DictParameters.Values)
                    Assert.True(ParameterGroups.DictParameterGroup.ContainsKey(p.ParameterGroup), ap.GetType().Name + "." + p.DBName);
        }
    }
}
