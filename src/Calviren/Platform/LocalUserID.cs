using System;

namespace Calviren.Platform
{
    /// <summary>
    /// Identifies a local user within one platform manager. Equal by value.
    /// </summary>
    public readonly struct LocalUserID : IEquatable<LocalUserID>
    {
        public readonly int Value;

        public LocalUserID(int value)
        {
            Value = value;
        }

        public bool Equals(LocalUserID other) => Value == other.Value;

        public override bool Equals(object obj) => obj is LocalUserID other && Equals(other);

        public override int GetHashCode() => Value;

        public override string ToString() => $"LocalUserID {{ Value = {Value} }}";
    }
}
