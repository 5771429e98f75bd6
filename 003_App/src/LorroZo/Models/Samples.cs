namespace LorroZo.Models
{
    /// <summary>
    /// Sonar samples along a track.
    /// </summary>
    public sealed class Samples
    {
        /// <summary>
        /// One value at a key, such as a depth at a time offset in milliseconds.
        /// </summary>
        public sealed class Sample<T>
        {
            public Sample(double key, T value)
            {
                Key = key;
                Value = value;
            }

            public double Key { get; }

            public T Value { get; }
        }
    }
}
