/*
 * Event data for a time-sliced algorithm that carries a result object and a flag saying whether
 * that result is final.
 */
using System;

namespace Yargis.AI
{
	public class TimeSlicedAlgorithmEventArgs : EventArgs
	{
		public TimeSlicedAlgorithmEventArgs(bool isFinal, object result)
		{
			IsFinal = isFinal;
			Result = result;
		}

		bool _IsFinal;
		public bool IsFinal
		{
			get { return _IsFinal; }
			set { _IsFinal = value; }
		}
		object _Result;
		public object Result
		{
			get { return _Result; }
			set { _Result = value; }
		}
	}
}
