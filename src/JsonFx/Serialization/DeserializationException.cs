using System;
using System.Runtime.Serialization;

namespace JsonFx.Serialization
{
    /// <summary>
    /// Exception to represent errors in serializing or deserializing an object graph.
    /// </summary>
    public class DeserializationException : SerializationException
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="DeserializationException"/> type.
        /// </summary>
        public DeserializationException(string message, long index)
            : this(message, index, -1, -1)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DeserializationException"/> type.
        /// </summary>
        public DeserializationException(string message, long index, int line, int column)
            : base(message)
        {
            this.column = column;
            this.line = line;
            this.index = index;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DeserializationException"/> type.
        /// </summary>
        public DeserializationException(string message, long index, Exception innerException)
            : this(message, index, -1, -1, innerException)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DeserializationException"/> type.
        /// </summary>
        public DeserializationException(string message, long index, int line, int column, Exception innerException)
            : base(message, innerException)
        {
            this.column = column;
            this.line = line;
            this.index = index;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="System.Exception"/> type with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        /// <remarks>
        /// This constructor is called during deserialization to reconstitute the exception object transmitted over a stream.
        /// </remarks>
        public DeserializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the column number of the data
        /// </summary>
        public int Column
        {
            get { return this.column; }
        }
        /// <summary>
        /// -1 means the position was not supplied; the constructors that take only an index pass -1
        /// for both line and column.
        /// </summary>
        private readonly int column = -1;

        /// <summary>
        /// Gets the index within the input string
        /// </summary>
        public long Index
        {
            get { return this.index; }
        }
        private readonly long index = -1;

        /// <summary>
        /// Gets the line number of the data
        /// </summary>
        public int Line
        {
            get { return this.line; }
        }
        private readonly int line = -1;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Derives a 1-based line and column by scanning backwards from Index. An index past the
        /// end is clamped to the source length, and an index of zero or less gives line 1, column
        /// 1.
        /// </summary>
        public void GetLineAndColumn(string source, out int line, out int col)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            col = 1;
            line = 1;
            bool hitLong = false;

            // For "ab\ncd" and index 4 this gives line 2, column 3: col counts back to the nearest
            // newline, and the newline itself is included.
            for (int i = Math.Min((int)this.index, source.Length); i > 0; i--)
            {
                if (!hitLong)
                {
                    col++;
                }
                char c = source[i - 1];
                // Every newline before the index adds a line, but only the nearest one stops the
                // column count.
                if (c == '\n') // current=\n. count it, end
                {
                    line++;
                    hitLong = true;
                }
            }
        }

        #endregion Methods
    }
}
