/*
 * Runs one session with a tester. It attaches console-printing handlers to the device's events,
 * connects, queries and sets several values, resets a counter and disconnects. The handlers are
 * attached before the connection opens, so they are in place before any later call could raise
 * them. The process returns 1 when no device connects and 0 after a full session.
 */
using System;
using System.Threading;
using TELTAVIK;

namespace Example
{
    /// <summary>
    /// Connects to the first UT70, asks and sets what it can, and prints what it answers.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            ATKUT70 device = new ATKUT70();
            device.DevSNEvent += (version, text) => Console.WriteLine("version {0}: {1}", version, text);
            device.PinEvent += level => Console.WriteLine("PIN: {0}", level);
            device.DevUIChanageEvent += screen => Console.WriteLine("screen: {0}", screen);
            device.FrequencyEvent += rate => Console.WriteLine("sampling: {0}", rate);
            device.FastChargeEvent += (type, value) => Console.WriteLine("fast charge: {0} {1}", type, value);
            device.FastChargeDescEvent += (type, ok, text) => Console.WriteLine("fast charge {0}: {1} {2}", type, ok, text);
            device.ProtocolDescEvent += text => Console.WriteLine("protocol: {0}", text);
            device.RecordDataEvent += (volts, amps, count) => Console.WriteLine("record: {0} points", count);
            device.RecordGroupInfoEvent += group => Console.WriteLine("record group: {0}, {1}", group.GetTimeTotal(), group.GetPointNum());
            // Each batch can hold several readings, and each one prints on its own line: volts and
            // amps to three decimals, resistance to two, and the energy and charge totals to six.
            device.ReceCVDataEvent += readings =>
            {
                foreach (CVDataModel m in readings)
                {
                    Console.WriteLine("{0:0.000} V  {1:0.000} A  D+ {2:0.000} V  D- {3:0.000} V  {4:0.000} W  {5:0.00} Ohm  {6:0.000000} Wh  {7:0.000000} Ah",
                        m.Voltage, m.Current, m.DataPlusVoltage, m.DataMinusVoltage, m.Power, m.Resistance, m.WattHours, m.AmpHours);
                }
            };

            // On a failed connection the method exits with code 1 before any query or setting is
            // sent.
            if (!device.ConnDev())
            {
                Console.WriteLine("No UT70 tester found.");
                return 1;
            }
            Console.WriteLine("GetDevVer: {0}", device.GetDevVer());
            Console.WriteLine("GetDevUI: {0}", device.GetDevUI());
            Console.WriteLine("GetFrequency: {0}", device.GetFrequency());
            Console.WriteLine("Pin: {0}", device.Pin(1));
            Console.WriteLine("SetDevUI: {0}", device.SetDevUI(DevUI.WAVEFORM));
            // Unlike the calls around them, the results of these two setters are not printed.
            device.SetFrequency(Frequency._10SPS);
            device.SetProtocol_QC2(QC2.QC2_9V);
            Console.WriteLine("AutoDetectionProtocol: {0}", device.AutoDetectionProtocol());
            // The connection stays open for this one-second pause, so events raised during it can
            // still reach the handlers above.
            Thread.Sleep(1000);
            device.ResteAH();
            Console.WriteLine("ResteAH");
            device.Disconnect();
            // This line prints the state the object reports after Disconnect.
            Console.WriteLine("connected: {0}", device.ConnState);
            return 0;
        }
    }
}
