/*
 * Record that wraps a Steam achievement API name as a NativeAchievementID, with its record members
 * written out by hand. ToString wraps PrintMembers output in "SteamNativeAchievementID { ... }",
 * and PrintMembers appends the base's members, then a comma, then Value. Equality and hashing
 * combine the base's result with Value, so two IDs are equal only when both parts match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Calviren.Platform;

namespace Calviren.Platform.Steam
{
    /// <summary>A <see cref="NativeAchievementID"/> implementation for Steam. The backing value is the API name of the achievement</summary>
    public record SteamNativeAchievementID(string Value) : NativeAchievementID
    {
        /// <inheritdoc/>
        public override bool Valid => Value != null;

        /// <summary>
        /// Reads id.Value, so converting a null id throws NullReferenceException.
        /// </summary>
        public static implicit operator string(SteamNativeAchievementID id) => id.Value;

        /// <summary>
        /// Shared cache whose factory builds each ID through the primary constructor.
        /// </summary>
        public static readonly NativeIDCache<SteamNativeAchievementID, string> Cache = new(value => new(value));

        public override string StringValue => Value;

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder builder = new();
            builder.Append(nameof(SteamNativeAchievementID));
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
            builder.Append(Value);
            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Combines the base hash with the Value hash by multiply-and-add; a null Value hashes
            // as 0.
            return base.GetHashCode() * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Value);
        }

        /// <inheritdoc/>
        public virtual bool Equals(SteamNativeAchievementID other)
        {
            // Reference equality short-circuits; otherwise both base equality and an ordinal
            // string comparison of Value must hold.
            return (ReferenceEquals(this, other) || (base.Equals(other) && EqualityComparer<string>.Default.Equals(Value, other.Value)));
        }

        /// <summary>
        /// Copy constructor used by with-expressions; it copies Value after the base copy.
        /// </summary>
        protected SteamNativeAchievementID(SteamNativeAchievementID original) : base(original)
        {
            Value = original.Value;
        }

        /// <inheritdoc/>
        public void Deconstruct(out string Value)
        {
            Value = this.Value;
        }
    }
}
