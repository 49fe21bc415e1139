/*
 * Keeps up to 100 recent long samples as a ring buffer and reports their mean as an offset and
 * their population standard deviation, all under one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreTro.Client 
{
	internal class TimeAdjuster : List<Int64>
	{
		const int size = 100;
		int index;

		object criticalSection = new object();

		public double StdDev()
		{
			lock (criticalSection)
			{
				double stdDev = 0;
				var count = this.Count();
				if (count > 1)
				{
					var avg = this.Average();
					stdDev = Math.Sqrt(this.Sum(d => (d - avg) * (d - avg)) / (count));
				}
				return stdDev;
             }
		}

        public double GetOffset()
        {
            lock (criticalSection)
            {
                if (Count == 0)
                    return 0;
                else
                    return this.Average();
            }
        }

        public void ClearSafe()
        {
            lock (criticalSection)
            {
                Clear();
            }
        }

        public void AddValue(long value)
        {
            lock (criticalSection)
            {
                // The first 100 values are appended, and after that index cycles, so the 101st
                // value overwrites slot 0 and the 102nd overwrites slot 1.
                if (Count < size)
                    Add(value);					
                else
                    this[index++ % size] = value;
            }
        }
    }
}
