using System;
using System.Linq;
using FendaDex.DataStructures;
using Xunit;

namespace Tests
{
    // The log history of the debug console keeps the newest lines in a CircularBuffer.
    public class DataStructureTests
    {
        [Fact]
        public void CircularBufferKeepsTheNewestInOrderOnceFull()
        {
            var buffer = new CircularBuffer<int>(3);
            for (int i = 1; i <= 4; i++)
            {
                buffer.Add(i);
            }

            Assert.Equal(new[] { 2, 3, 4 }, buffer.ToArray());
            Assert.Equal(new[] { 3, 4 }, buffer.GetInterval(1, 3).ToArray());
            Assert.Throws<ArgumentOutOfRangeException>(() => buffer.GetInterval(0, 4));
        }
    }
}
