/*
 * Holds one set of electrical readings as settable floats, with no validation or units applied.
 */
using System;

namespace TELTAVIK
{
	/// <summary>
	/// Deriving from EventArgs lets an instance be passed as the data of a standard event.
	/// </summary>
	public class CVDataModel : EventArgs
	{
		public float Voltage
		{
			get;
			set;
		}

		public float Current
		{
			get;
			set;
		}

		public float DataPlusVoltage
		{
			get;
			set;
		}

		public float DataMinusVoltage
		{
			get;
			set;
		}

		public float Resistance
		{
			get;
			set;
		}

		public float Power
		{
			get;
			set;
		}

		public float WattHours
		{
			get;
			set;
		}

		public float AmpHours
		{
			get;
			set;
		}
	}
}
