/*
 * Keeps a history of Vector3 samples and returns as its Value either the last stored sample or a
 * cached weighted average of the most recent ones. While smoothing is on, the cache is refreshed
 * on each write. The members that read or change the samples or the filter lock the history
 * object, so the cache, the filter and the samples change together. Apply transforms the stored
 * samples by a Matrix, and Derivative gives the difference of the last two samples.
 */
using System;


namespace ProximityToolkit
{
    public class Vector3HistoryProperty : ISmoothable
    {
		/// <summary>
		/// Boolean flag to use smoothed result or not
		/// </summary>
        private bool smooth = false;

		/// <summary>
		/// Stored smoothed value that is updated on 
		/// every interval rather than calculated on each request.
		/// </summary>
        private Vector3 smoothvalue = new Vector3();

        private HistoryProperty<Vector3> historyprop = new HistoryProperty<Vector3>();

		public Vector3 Value
        {
            get
            {
                lock (historyprop)
                {
                    // While smoothing is on, the cache is returned; it is the zero vector when no
                    // sample exists.
                    if (smooth)
                    {
                        return smoothvalue;
                    }
                    else if (historyprop.Count == 0)
                    {
                        return new Vector3();
                    }
                    return historyprop.Value;
                }
            }
            set
            {
                lock (historyprop)
                {
                    historyprop.Value = value;
                    if (smooth)
                    {
                        CalculateSmoothValue();
                    }
                }
            }
        }

		public bool Smooth
        {
            get { return smooth; }
            set
            {
                lock (historyprop)
                {
                    // Only the switch from off to on recomputes the cache, because while smoothing
                    // stays on every Value write has already refreshed it.
                    if (!smooth)
                    {
                        if (value)
                        {
                            CalculateSmoothValue();
                        }
                    }
                    smooth = value;
                }
            }
        }

		public int Depth
        {
            get { return historyprop.Depth; }
            set 
            { 
                lock (historyprop)
                {
                    historyprop.Depth = value; 
                }    
            }
        }

		public Vector3 this[int index]
        {
            get
            {
                lock (historyprop)
                {
                    return historyprop[index];
                }
            }
        }

        #region Movement and Smoothing Methods

        private double[] smoothingfilter = { 1.0 };

        /// <summary>
        /// This is called only from members that already hold the lock on historyprop. Weight i
        /// applies to the sample i places back from the last one, and with fewer samples than
        /// weights the divisor is the sum of just the weights used. For example, filter {1, 1, 1}
        /// over the two samples (0,0,0), (3,0,0) gives (3,0,0) / 2 = (1.5,0,0).
        /// </summary>
        private void CalculateSmoothValue()
        {
            Vector3 result = new Vector3();
            double divisor = 0;

            for (int i = 0; (i < smoothingfilter.Length) && (i < historyprop.Count); i++)
            {
                divisor += smoothingfilter[i];
                result += (historyprop.history[historyprop.Count - 1 - i] * smoothingfilter[i]);
            }
            // With an empty history there is no sample to average, so the zero vector is kept.
            smoothvalue = historyprop.Count == 0 ? new Vector3() : result / divisor;
        }

        public void SetSmoothFilter(double[] filtervector)
        {
            double sum = 0;
            foreach (double value in filtervector)
            {
                sum += value;
            }
            // An empty array, or weights such as {1, -1}, sum to zero and throw before any state
            // changes. The array is kept by reference, so later edits to it alter the filter.
            if (sum == 0)
                throw new ArgumentException("Invalid smoothing filter!  The sum of weight values cannot add to 0.");


            lock (historyprop)
            {
                smoothingfilter = filtervector;
                // Depth is raised to at least the filter length so the history's depth setting
                // covers every weight; a shorter filter leaves Depth unchanged.
                if (filtervector.Length > historyprop.Depth) historyprop.Depth = filtervector.Length;
                if (smooth) CalculateSmoothValue();
            }
        }
        #endregion

        public Vector3 Derivative()
        {
            lock (historyprop)
            {
                switch (historyprop.Count)
                {
                    // With one sample, the sample is returned as it stands, as a change from zero.
                    // Samples ending (1,2,0) and (4,2,0) give (3,0,0).
                    case 0: return new Vector3();
                    case 1: return historyprop[historyprop.Count - 1];
                    default: return historyprop[historyprop.Count - 1] - historyprop[historyprop.Count - 2];

                }
            }
        }

        public void Apply(Matrix trans)
        {
            lock (historyprop)
            {
                // The stored samples are replaced by the array that Matrix.Apply returns.
                historyprop.history = trans.Apply(historyprop.history);
            }
        }

        public void Apply(Matrix trans, bool rotation, bool translation)
        {
            lock (historyprop)
            {
                // The two flags are passed on to Matrix.Apply unchanged, together with the stored
                // samples.
                historyprop.history = trans.Apply(historyprop.history, rotation, translation);
            }
        }

        #region IConfidence Implementation

        /// <summary>
        /// The confidence members delegate to the history unchanged.
        /// </summary>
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
