/*
 * Names integer codes for fast-charge voltages. The 5V through 48V values are single bits 7
 * through 23, one for each voltage, so they don't overlap and can be combined with OR. The PPSI
 * value 16777344 is bit 24 plus bit 7, so ANDing it with the 5V constant gives a nonzero result.
 */
namespace TELTAVIK
{
    public class VoltageParameter
    {
        public const int FAST_CHARGE_PROTOCOL_5V = 128;

        public const int FAST_CHARGE_PROTOCOL_6V = 256;

        public const int FAST_CHARGE_PROTOCOL_7V = 512;

        public const int FAST_CHARGE_PROTOCOL_8V = 1024;

        public const int FAST_CHARGE_PROTOCOL_9V = 2048;

        public const int FAST_CHARGE_PROTOCOL_10V = 4096;

        public const int FAST_CHARGE_PROTOCOL_11V = 8192;

        public const int FAST_CHARGE_PROTOCOL_12V = 16384;

        public const int FAST_CHARGE_PROTOCOL_15V = 32768;

        public const int FAST_CHARGE_PROTOCOL_16V = 65536;

        public const int FAST_CHARGE_PROTOCOL_18V = 131072;

        public const int FAST_CHARGE_PROTOCOL_20V = 262144;

        public const int FAST_CHARGE_PROTOCOL_25V = 524288;

        public const int FAST_CHARGE_PROTOCOL_28V = 1048576;

        public const int FAST_CHARGE_PROTOCOL_30V = 2097152;

        public const int FAST_CHARGE_PROTOCOL_36V = 4194304;

        public const int FAST_CHARGE_PROTOCOL_48V = 8388608;

        public const int FAST_CHARGE_PROTOCOL_PPSI = 16777344;
    }
}
