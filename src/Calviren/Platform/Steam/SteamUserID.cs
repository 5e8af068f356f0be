/*
 * Record that wraps a Steam user's 64-bit ID as a NativeUserID, with its record members written
 * out by hand. Instances come from the primary constructor or the shared Cache, and the implicit
 * conversion yields the raw ulong. ToString prints the base's members before Value. Equality and
 * hashing need both the base part and Value to agree.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Calviren.Platform.Steam
{
    public record SteamUserID(ulong Value) : NativeUserID
    {
        /// <summary>
        /// A zero ID is invalid; every other value counts as valid.
        /// </summary>
        public override bool Valid => Value != 0;

        /// <summary>
        /// Reads id.Value, so converting a null id throws NullReferenceException.
        /// </summary>
        public static implicit operator ulong(SteamUserID id) => id.Value;

        public static readonly NativeIDCache<SteamUserID, ulong> Cache = new(value => new(value));

        public override string StringValue => Value.ToString();

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder builder = new();
            builder.Append(nameof(SteamUserID));
            builder.Append(" { ");

            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        /// <inheritdoc/>
        protected override bool PrintMembers(StringBuilder builder)
        {
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }
            
            builder.Append($"{nameof(Value)} = ");
            builder.Append(Value.ToString());
            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Combines the base hash and the ulong hash by multiply-and-add.
            return base.GetHashCode() * -1521134295 + EqualityComparer<ulong>.Default.GetHashCode(Value);
        }

        /// <inheritdoc/>
        public virtual bool Equals(SteamUserID other)
        {
            return (ReferenceEquals(this, other) || (base.Equals(other) && EqualityComparer<ulong>.Default.Equals(Value, other.Value)));
        }

        /// <summary>
        /// Copy constructor used by with-expressions; it copies Value after the base copy.
        /// </summary>
        protected SteamUserID(SteamUserID original) : base(original)
        {
            Value = original.Value;
        }

        /// <inheritdoc/>
        public void Deconstruct(out ulong Value)
        {
            Value = this.Value;
        }
    }
}
