/*
 * Exercises ATKUT70's public requests and events through a device process started by StandIn. A
 * typical test opens a StandIn, connects, and subscribes a BlockingCollection to one event. It
 * then makes a request and takes the event within a time limit, because events arrive on another
 * thread. The options given to StandIn set what the device reports, and the assertions check
 * values derived from them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace TELTAVIK.Tests
{
    /// <summary>
    /// What ATKUT70 offers its callers, against the stand-in tester.
    /// </summary>
    public class ATKUT70Tests
    {
        /// <summary>
        /// Waits up to three seconds, so a missing event fails the test with a message instead of
        /// hanging.
        /// </summary>
        private static T Next<T>(BlockingCollection<T> events)
        {
            T item;
            Assert.True(events.TryTake(out item, 3000), "no event came");
            return item;
        }

        private static ATKUT70 Connect()
        {
            // This needs a StandIn or NewRoot to have run first, since they set UT70_HID_ROOT.
            ATKUT70 device = new ATKUT70();
            Assert.True(device.ConnDev());
            return device;
        }

        [Fact]
        public void ConnectsAndDisconnects()
        {
            using (new StandIn())
            {
                ATKUT70 device = Connect();
                Assert.True(device.ConnState);
                device.Disconnect();
                Assert.False(device.ConnState);
            }
        }

        [Fact]
        public void FindsNoTesterWhereThereIsNone()
        {
            // An empty root that is then deleted, so no hidraw class folder exists under it and no
            // tester can be found.
            Directory.Delete(StandIn.NewRoot());
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is captured because the failure is checked only as text containing
            // not found; the finally block restores the console for later tests.
            Console.SetOut(output);
            try
            {
                ATKUT70 device = new ATKUT70();
                Assert.False(device.ConnDev());
                Assert.False(device.ConnState);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("not found", output.ToString());
        }

        [Fact]
        public void GetDevVerRaisesTheVersion()
        {
            using (new StandIn("--version 7 --text UT70A123"))
            {
                ATKUT70 device = Connect();
                BlockingCollection<string> versions = new BlockingCollection<string>();
                // The handler joins version and text, so one string compares both values set by
                // --version and --text.
                device.DevSNEvent += (version, text) => versions.Add(version + " " + text);
                Assert.True(device.GetDevVer());
                Assert.Equal("7 UT70A123", Next(versions));
            }
        }

        [Fact]
        public void PinRaisesTheLevel()
        {
            using (new StandIn())
            {
                ATKUT70 device = Connect();
                BlockingCollection<bool> levels = new BlockingCollection<bool>();
                device.PinEvent += levels.Add;
                Assert.True(device.Pin(0));
                // Level 0 reads back as false, and level 1 as true.
                Assert.False(Next(levels));
                Assert.True(device.Pin(1));
                Assert.True(Next(levels));
            }
        }

        [Fact]
        public void SetDevUIIsWhatGetDevUIGives()
        {
            using (new StandIn())
            {
                ATKUT70 device = Connect();
                BlockingCollection<DevUI> screens = new BlockingCollection<DevUI>();
                device.DevUIChanageEvent += screens.Add;
                Assert.True(device.SetDevUI(DevUI.WAVEFORM));
                // The setting is echoed by an event, and then GetDevUI reports the same screen
                // again.
                Assert.Equal(DevUI.WAVEFORM, Next(screens));
                Assert.True(device.GetDevUI());
                Assert.Equal(DevUI.WAVEFORM, Next(screens));
            }
        }

        [Fact]
        public void SetFrequencyChangesTheSamplesOfAReading()
        {
            using (new StandIn("--volts 5 --amps 2"))
            {
                ATKUT70 device = Connect();
                BlockingCollection<Frequency> rates = new BlockingCollection<Frequency>();
                BlockingCollection<List<CVDataModel>> readings = new BlockingCollection<List<CVDataModel>>();
                device.FrequencyEvent += rates.Add;
                device.ReceCVDataEvent += readings.Add;
                device.SetFrequency(Frequency._1000SPS);
                Assert.Equal(Frequency._1000SPS, Next(rates));
                Assert.True(device.GetFrequency());
                Assert.Equal(Frequency._1000SPS, Next(rates));
                Assert.Equal(5, device.Parameter.Frequency);

                // Draining first makes the next reading one sent after the rate change; it carries
                // five samples.
                while (readings.TryTake(out _)) { }
                // Successive samples in one reading differ by one sample's energy: 5 V times 2 A
                // is 10 W, and over 1 ms that adds 10 / 3,600,000 ≈ 0.0000028 Wh, checked to 8
                // places.
                List<CVDataModel> reading = Next(readings);
                Assert.Equal(5, reading.Count);
                // 1000 SPS: a sample stands for 1 ms
                Assert.Equal(5 * 2 / 3600000.0, reading[1].WattHours - reading[0].WattHours, 8);
            }
        }

        [Fact]
        public void FastChargeProtocolIsSetAndDetected()
        {
            using (new StandIn())
            {
                ATKUT70 device = Connect();
                BlockingCollection<string> charges = new BlockingCollection<string>();
                BlockingCollection<string> descriptions = new BlockingCollection<string>();
                device.FastChargeEvent += (type, value) => charges.Add(type + " " + value);
                device.FastChargeDescEvent += (type, ok, text) => descriptions.Add(type + " " + ok + " " + text);
                device.SetProtocol_PD(PD.PD_20V);
                // The protocol event gives type and value, here PD and 4 for PD_20V; the
                // description starts with the type, the success flag and a text beginning with PD.
                Assert.Equal("PD 4", Next(charges));
                Assert.StartsWith("PD True PD", Next(descriptions));
                // Auto-detection reports the protocol that was just set.
                Assert.True(device.AutoDetectionProtocol());
                Assert.Equal("PD 4", Next(charges));
            }
        }

        [Fact]
        public void ReadingsMatchTheTesterAndResteAHZeroesTheSums()
        {
            using (new StandIn("--volts 5.1 --amps 1.2 --dplus 0.6 --dminus 0.4"))
            {
                ATKUT70 device = Connect();
                BlockingCollection<List<CVDataModel>> readings = new BlockingCollection<List<CVDataModel>>();
                device.ReceCVDataEvent += readings.Add;
                // Four readings of one sample each; the fourth is checked, and the third gives the
                // step size.
                List<CVDataModel> models = Enumerable.Range(0, 4).Select(i => Next(readings).Single()).ToList();
                CVDataModel model = models[3];
                Assert.Equal(5.1f, model.Voltage);
                Assert.Equal(1.2f, model.Current);
                Assert.Equal(0.6f, model.DataPlusVoltage);
                Assert.Equal(0.4f, model.DataMinusVoltage);
                // Power is 5.1 × 1.2 = 6.12 W and resistance is 5.1 / 1.2 = 4.25 Ω, both checked
                // to 4 places.
                Assert.Equal(5.1 * 1.2, model.Power, 4);
                Assert.Equal(5.1 / 1.2, model.Resistance, 4);
                // 4 SPS: a sample stands for 250 ms
                Assert.Equal(5.1 * 1.2 / 14400, models[3].WattHours - models[2].WattHours, 7);
                // The charge step is 1.2 / 14400 ≈ 0.0000833 Ah; the energy step above is 6.12 /
                // 14400 = 0.000425 Wh.
                Assert.Equal(1.2 / 14400, models[3].AmpHours - models[2].AmpHours, 7);

                device.ResteAH();
                // Readings are drained so the next one was sent after the reset; totals below the
                // third reading's show that the sums started again.
                while (readings.TryTake(out _)) { }
                model = Next(readings).Single();
                Assert.True(model.WattHours < models[2].WattHours);
                Assert.True(model.AmpHours < models[2].AmpHours);
            }
        }

        /// <summary>
        /// Zero current gives resistance 0 rather than a division by zero; 20 V / 0.001 A = 20000 Ω
        /// is capped at 9999.
        /// </summary>
        [Theory]
        [InlineData("--volts 5 --amps 0", 0f)]
        [InlineData("--volts 20 --amps 0.001", 9999f)]
        public void ResistanceIsZeroWithoutCurrentAndAtMost9999(string options, float resistance)
        {
            using (new StandIn(options))
            {
                ATKUT70 device = Connect();
                BlockingCollection<List<CVDataModel>> readings = new BlockingCollection<List<CVDataModel>>();
                device.ReceCVDataEvent += readings.Add;
                Assert.Equal(resistance, Next(readings).Single().Resistance);
            }
        }

        [Fact]
        public void RequestsFailWhenTheTesterIsGone()
        {
            using (StandIn standIn = new StandIn())
            {
                ATKUT70 device = Connect();
                device.Disconnect();
                // Requests fail after Disconnect, and a new ConnDev on the same StandIn works
                // again.
                Assert.False(device.GetDevVer());

                Assert.True(device.ConnDev());
                Assert.True(device.GetDevVer());
                // Stop kills the device process; the loop then polls for up to 100 × 20 ms = 2 s
                // for ConnState to drop on its own, with no Disconnect call.
                standIn.Stop();
                for (int i = 0; i < 100 && device.ConnState; i++)
                {
                    Thread.Sleep(20);
                }
                Assert.False(device.ConnState);
                Assert.False(device.GetDevVer());
            }
        }
    }
}
