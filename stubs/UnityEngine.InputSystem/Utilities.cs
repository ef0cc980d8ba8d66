// Stand-in for Unity's Input System package, UnityEngine.InputSystem.Utilities: ReadOnlyArray (a
// read-only view over an array, as maps, actions and devices hand out their lists) and FourCC (the
// four-letter code that names an input event's type).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] array;

        internal ReadOnlyArray(TValue[] array) { this.array = array ?? new TValue[0]; }

        public int Count => array?.Length ?? 0;
        public TValue this[int index] => array[index];

        public IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return array[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct FourCC : IEquatable<FourCC>
    {
        readonly int code;

        internal FourCC(char a, char b, char c, char d) { code = (a << 24) | (b << 16) | (c << 8) | d; }

        public static bool operator ==(FourCC left, FourCC right) => left.code == right.code;
        public static bool operator !=(FourCC left, FourCC right) => left.code != right.code;
        public bool Equals(FourCC other) => code == other.code;
        public override bool Equals(object obj) => obj is FourCC other && Equals(other);
        public override int GetHashCode() => code;
        public override string ToString() => new string(new[] { (char)(code >> 24), (char)((code >> 16) & 0xff), (char)((code >> 8) & 0xff), (char)(code & 0xff) });
    }
}
