/*
 * Holds a set of device readings and settings as plain get/set properties that store and return
 * values unchanged, with no validation or conversion. It also keeps a raw byte list reachable only
 * through internal get and set methods. A frequency lookup turns the public Frequency field into a
 * rate. Nothing is computed on assignment, and Frequency is the only input the lookup reads.
 */
using System.Collections.Generic;

namespace TELTAVIK
{
	public class Parameter
	{
		private byte cellPower;

		private byte inputVoltage;

		private byte upperVoltage;

		private byte averageValue;

		private byte highVoltage;

		private byte sampleNumber;

		private byte nominalMode;

		private byte noiseSetting;

		private byte colorValue;

		private byte themeIndex;

		private int voltage;

		private int current;

		private ushort dischargePower;

		private ushort dischargeMode;

		private string devSN;

		/// <summary>
		/// Stays null until SetDataBytes is called. GetDataBytes returns the same list reference
		/// that was stored, so every holder of it sees the same changes.
		/// </summary>
		private List<byte> dataBytes;

		private float wattHours;

		private float ampHours;

		private byte fastChargeQN;

		private byte fastChargeM;

		private string fastChargeStr;

		/// <summary>
		/// Filled once by the constructor with six entries, which Frequency indexes from 0 to 5.
		/// </summary>
		private float[] frequencyTable;

		/// <summary>
		/// Read by LookupFrequency as an index into frequencyTable, not as a rate.
		/// </summary>
		public ushort Frequency;

		public string DevSN
		{
			get
			{
				return devSN;
			}
			set
			{
				devSN = value;
			}
		}

		public byte CellPower
		{
			get
			{
				return cellPower;
			}
			set
			{
				cellPower = value;
			}
		}

		public byte InputVoltage
		{
			get
			{
				return inputVoltage;
			}
			set
			{
				inputVoltage = value;
			}
		}

		public byte UpperVoltage
		{
			get
			{
				return upperVoltage;
			}
			set
			{
				upperVoltage = value;
			}
		}

		public byte AverageValue
		{
			get
			{
				return averageValue;
			}
			set
			{
				averageValue = value;
			}
		}

		public byte HighVoltage
		{
			get
			{
				return highVoltage;
			}
			set
			{
				highVoltage = value;
			}
		}

		public byte SampleNumber
		{
			get
			{
				return sampleNumber;
			}
			set
			{
				sampleNumber = value;
			}
		}

		public byte NominalMode
		{
			get
			{
				return nominalMode;
			}
			set
			{
				nominalMode = value;
			}
		}

		public byte NoiseSetting
		{
			get
			{
				return noiseSetting;
			}
			set
			{
				noiseSetting = value;
			}
		}

		public int Voltage
		{
			get
			{
				return voltage;
			}
			set
			{
				voltage = value;
			}
		}

		public int Current
		{
			get
			{
				return current;
			}
			set
			{
				current = value;
			}
		}

		public ushort DischargePower
		{
			get
			{
				return dischargePower;
			}
			set
			{
				dischargePower = value;
			}
		}

		public ushort DischargeMode
		{
			get
			{
				return dischargeMode;
			}
			set
			{
				dischargeMode = value;
			}
		}

		public float WattHours
		{
			get
			{
				return wattHours;
			}
			set
			{
				wattHours = value;
			}
		}

		public float AmpHours
		{
			get
			{
				return ampHours;
			}
			set
			{
				ampHours = value;
			}
		}

		public byte ColorValue
		{
			get
			{
				return colorValue;
			}
			set
			{
				colorValue = value;
			}
		}

		public byte ThemeIndex
		{
			get
			{
				return themeIndex;
			}
			set
			{
				themeIndex = value;
			}
		}

		internal List<byte> GetDataBytes()
		{
			return dataBytes;
		}

		internal void SetDataBytes(List<byte> value)
		{
			dataBytes = value;
		}

		public byte FastCharge_QN
		{
			get
			{
				return fastChargeQN;
			}
			set
			{
				fastChargeQN = value;
			}
		}

		public byte FastCharge_M
		{
			get
			{
				return fastChargeM;
			}
			set
			{
				fastChargeM = value;
			}
		}

		public string FastCharge_str
		{
			get
			{
				return fastChargeStr;
			}
			set
			{
				fastChargeStr = value;
			}
		}

		public Parameter()
		{
			// Index 0 gives 250 and index 5 gives 1, with each later entry smaller than the one
			// before.
			frequencyTable = new float[6]
			{
			250f,
			100f,
			20f,
			5f,
			2f,
			1f
			};
		}

		/// <summary>
		/// For example, Frequency 2 returns 20, while Frequency 9 is outside 0 to 5 and returns
		/// 250, the same as index 0.
		/// </summary>
		public float LookupFrequency()
		{
			// Frequency is unsigned, so only the upper bound of 5 can exclude a value.
			if (Frequency >= 0 && Frequency <= 5)
			{
				return frequencyTable[Frequency];
			}
			return 250f;
		}
	}
}
