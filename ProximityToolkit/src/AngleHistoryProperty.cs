/*
 * Keeps a history of Angle samples and returns as its Value either the last stored sample or a
 * cached weighted average of the most recent samples. While smoothing is on, each write to Value
 * adds to the history and recomputes the cache straight away, so reads never compute it.
 * Derivative gives the change between the last two samples. The confidence members pass straight
 * through to the history.
 */
using System;

namespace ProximityToolkit
{
    public class AngleHistoryProperty : ISmoothable
    {
        /// <summary>
        /// Boolean flag to use smoothed result or not
        /// </summary>
        private bool smooth = false;

        /// <summary>
        /// Stored smoothed value that is updated on 
        /// every interval rather than calculated on each request.
        /// </summary>
        private Angle smoothvalue = new Angle();

        private HistoryProperty<Angle> historyprop = new HistoryProperty<Angle>();

        public Angle Value
        {
            get
            {
                // While smoothing is on, the cache is returned even before any sample exists, and
                // in that case it holds the default Angle.
                if (smooth)
                {
                    return smoothvalue;
                }
                else if (historyprop.Count == 0)
                {
                    return new Angle();
                }
                return historyprop.Value;
            }
            set
            {
                historyprop.Value = value;
                if (smooth)
                {
                    CalculateSmoothValue();
                }
            }
        }

        public bool Smooth
        {
            get { return smooth; }
            set
            {
                // Only the switch from off to on recomputes the cache, because while smoothing
                // stays on every Value write has already refreshed it. While smoothing is off, the
                // cache is not kept current and is not read.
                if(!smooth)
                {
                    if(value)
                    {
                        CalculateSmoothValue();
                    }
                }
                smooth = value;
            }
        }

        public int Depth
        {
            get { return historyprop.Depth; }
            set { historyprop.Depth = value; }
        }

        public Angle this[int index]
        {
            get { return historyprop[index]; }
        }

        #region Movement and Smoothing Methods

        private double[] smoothingfilter = { 1.0 };

        private void CalculateSmoothValue()
        {
            Angle result = new Angle();
            double divisor = 0;

            // Weight i applies to the sample i places back from the last one, and only as many
            // weights as there are samples are used. The divisor is therefore the sum of the
            // weights actually used. With filter {2, 1} and samples ending 10, 20, the result is
            // (2·20 + 1·10) / 3 = 50/3.
            for (int i = 0; (i < smoothingfilter.Length) && (i < historyprop.Count); i++)
            {
                divisor += smoothingfilter[i];
                result += (historyprop.history[historyprop.Count - 1 - i] * smoothingfilter[i]);
            }
            // With an empty history there is no sample to average, so the default angle is kept.
            smoothvalue = historyprop.Count == 0 ? new Angle() : result / divisor;
        }

        public void SetSmoothFilter(double[] filtervector)
        {
            double sum = 0;
            foreach (double value in filtervector)
            {
                sum += value;
            }
            // The check covers the whole vector, so {1, -1} or an empty array throws. The array is
            // kept by reference, so later changes to it alter the filter.
            if (sum == 0)
                throw new ArgumentException("Invalid smoothing filter!  The sum of weight values cannot add to 0.");


            smoothingfilter = filtervector;
            if (smooth) CalculateSmoothValue();
        }
        #endregion

        public Angle Derivative()
        {
            switch (historyprop.Count)
            {
                // With one sample, the sample itself is returned as a change from zero. With
                // samples ending 3 and 5, the result is 2.
                case 0: return new Angle();
                case 1: return historyprop[historyprop.Count - 1];
                default: return historyprop[historyprop.Count - 1] - historyprop[historyprop.Count - 2];

            }
        }

        #region IConfidence Implementation
        public float Certainty
        {
            get { return historyprop.Certainty; }
        }

        public TimeSpan DecayLimit
        {
            get { return historyprop.DecayLimit; }
            set { historyprop.DecayLimit = value; }
        }

        public TimeSpan DecayTime
        {
            get { return historyprop.DecayTime; }
        }

        public void DecayUpdate()
        {
            historyprop.DecayUpdate();
        }
        #endregion
    }
}
