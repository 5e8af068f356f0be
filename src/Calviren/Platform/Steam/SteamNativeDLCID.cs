/*
 * Record that wraps a Steam AppId_t as a NativeDLCID, with its record members written out by hand.
 * The Cache field builds instances from an AppId_t through the primary constructor, and the
 * implicit conversion turns an ID back into its AppId_t. ToString and PrintMembers follow the
 * record layout, with the base's members listed before Value. Equality and hashing fold Value into
 * the base's result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Steamworks;

namespace Calviren.Platform.Steam
{
    public record SteamNativeDLCID(AppId_t Value) : NativeDLCID
    {
        /// <inheritdoc/>
        public override bool Valid => Value != AppId_t.Invalid;

        /// <summary>
        /// Reads id.Value, so converting a null id throws NullReferenceException.
        /// </summary>
        public static implicit operator AppId_t(SteamNativeDLCID id) => id.Value;

        public static readonly NativeIDCache<SteamNativeDLCID, AppId_t> Cache = new(value => new(value));

        /// <summary>
        /// Uses AppId_t's own ToString, the same text PrintMembers writes.
        /// </summary>
        public override string StringValue => Value.ToString();

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder builder = new();
            builder.Append(nameof(SteamNativeDLCID));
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
            // Combines the base hash and the AppId_t hash by multiply-and-add.
            return base.GetHashCode() * -1521134295 + EqualityComparer<AppId_t>.Default.GetHashCode(Value);
        }

        /// <inheritdoc/>
        public virtual bool Equals(SteamNativeDLCID other)
        {
            // Reference equality short-circuits; otherwise the base must match and both AppId_t
            // values must compare equal.
            return (ReferenceEquals(this, other) || (base.Equals(other) && EqualityComparer<AppId_t>.Default.Equals(Value, other.Value)));
        }

        protected SteamNativeDLCID(SteamNativeDLCID original) : base(original)
        {
            Value = original.Value;
        }

        /// <inheritdoc/>
        public void Deconstruct(out AppId_t Value)
        {
            Value = this.Value;
        }
    }
}
