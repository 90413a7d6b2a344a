// Stand-in replacement for the SimpleJSON library: the forgiving node base and the missing-key node (written from the game's calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON value. Reading never throws on a wrong shape: a missing key, an index into a value
    /// that is not an object, or a JSON null gives a node that compares equal to null, whose Value
    /// is "", whose numbers are 0 and whose string conversion is null.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONMissing(); }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual IEnumerable<JSONNode> Childs
        {
            get { yield break; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        /// <summary>
        /// A fractional number is truncated; anything unreadable gives 0.
        /// </summary>
        public int AsInt
        {
            get
            {
                int intValue;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                {
                    return intValue;
                }

                return (int)AsDouble;
            }
        }

        public double AsDouble
        {
            get
            {
                double doubleValue;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue)
                    ? doubleValue
                    : 0.0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool boolValue;
                return bool.TryParse(Value, out boolValue) && boolValue;
            }
        }

        internal abstract void WriteTo(Utf8JsonWriter writer);

        public override string ToString()
        {
            using (var stream = new MemoryStream())
            {
                var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    WriteTo(writer);
                }

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static bool IsNullLike(object node)
        {
            return node is null || node is JSONMissing;
        }

        public static implicit operator string(JSONNode d)
        {
            return IsNullLike(d) ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            return IsNullLike(a) && IsNullLike(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// What a missing key or a JSON null reads as.
    /// </summary>
    internal sealed class JSONMissing : JSONNode
    {
        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteNullValue();
        }

        public override string ToString()
        {
            return "";
        }
    }
}
