/*
 * Keeps a running sum beside a queue of at most Size samples, so Add updates the mean by adding
 * the new sample and subtracting the one that drops out. Every member locks the queue, so samples
 * may be added and read from different threads.
 */
using System.Collections.Generic;

namespace IXMENEX
{
    // Mean of the last Size samples. Clear empties the window; Reset also forgets LastSample.
    class RollingAverage
    {
        private readonly Queue<double> m_Samples = new Queue<double>();
        private double m_Sum;

        public RollingAverage(int size)
        {
            // A size below 1 becomes 1.
            Size = size < 1 ? 1 : size;
        }

        public int Size { get; private set; }
        public double LastSample { get; private set; }

        // 0 while the window is empty.
        public double Mean { get { lock (m_Samples) { return m_Samples.Count == 0 ? 0.0 : m_Sum / m_Samples.Count; } } }

        public void Add(double sample)
        {
            lock (m_Samples)
            {
                m_Samples.Enqueue(sample);
                m_Sum += sample;
                // With Size 3, adding 1, 2, 3 and 4 leaves a sum of 10 - 1 = 9 and a mean of 3.
                if (m_Samples.Count > Size)
                    m_Sum -= m_Samples.Dequeue();
                LastSample = sample;
            }
        }

        // True once the window is full.
        public bool IsReady()
        {
            lock (m_Samples) { return m_Samples.Count >= Size; }
        }

        public void Clear()
        {
            lock (m_Samples)
            {
                m_Samples.Clear();
                m_Sum = 0;
            }
        }

        public void Reset()
        {
            lock (m_Samples)
            {
                // Clear takes the same lock again; a thread may re-enter a lock it already holds.
                Clear();
                LastSample = 0;
            }
        }
    }
}
