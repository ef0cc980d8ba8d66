/*
 * CharArray is a growable char buffer that builds display text without creating strings: it
 * appends strings, chars, and integers or floats formatted as decimal digits, then hands its
 * backing array and count straight to TextMeshPro. It is built on FastList, whose array and count
 * are public fields, so CharArray, the extension method and callers all read and write the same
 * storage. Call Clear before rebuilding text each time, since appends always go after the current
 * count.
 */
using UnityEngine;
using TMPro;
using System.Runtime.CompilerServices;

[System.Serializable]
public class CharArray : FastList<char> {
    /// <summary>
    /// Lookup table indexed by a digit's value, 0 to 9, to get that digit's character.
    /// </summary>
    private string digits = "0123456789";

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public CharArray(int capacity = 50) : base(capacity) { }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public CharArray(string fromString, int capacity = -1) : base(capacity == -1 ? fromString.Length * 2 : capacity) {
        Append(fromString);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void ApplyToTextMeshPro(TMP_Text target) {
        // This resolves to the TMProCharArrayExtension.SetText overload below, because the
        // argument is a CharArray.
        target.SetText(this);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Append(string text) {
        for (int i = 0; i < text.Length; i++) Add(text[i]);
    }

    /// <summary>
    /// Digits are added least significant first, padded with '0', then only the digit span is
    /// reversed in place. For example, 42 with minLengthPadLeft 4 adds '2','4','0','0', and the
    /// reversal gives "0042". A minus sign is added before intialCount is taken, so it stays in
    /// front and is not part of the reversal.
    /// </summary>
    public void Append(int value, int minLengthPadLeft = 0) {
        if (value < 0) {
            Add('-');
            value = -value;
        }

        // Marks where the digits begin, after any minus sign, so the reversal leaves earlier text
        // alone.
        int intialCount = count;
        int digitCount = 1;

        Add(digits[value % 10]); //Add last digit, then divide and Add the rest moving to the right

        while (value > 9) {
            digitCount++;
            value /= 10; //Remove last digit
            Add(digits[value % 10]);
        }

        //pad
        for (int i = digitCount; i < minLengthPadLeft; i++) {
            Add('0');
            digitCount++;
        }

        //reverse
        int lastIndex = count - 1;
        // Swaps pairs from both ends toward the middle; for an odd digitCount the middle digit
        // stays where it is.
        for (int i = 0; i < digitCount / 2; i++) {
            int leftSelector = intialCount + i;
            int rightSelector = lastIndex - i;
            char c = this[leftSelector];
            this[leftSelector] = this[rightSelector];
            this[rightSelector] = c;
        }
    }

    /// <summary>
    /// Uses the same digit, pad and reverse steps as the int overload, with long arithmetic and a
    /// cast of each digit value to int to index the table.
    /// </summary>
    public void Append(long value, int minLengthPadLeft = 0) {
        if (value < 0) {
            Add('-');
            value = -value;
        }

        int intialCount = count;
        int digitCount = 1;

        Add(digits[(int) (value % 10)]); //Add last digit, then divide and Add the rest moving to the right

        while (value > 9) {
            digitCount++;
            value /= 10; //Remove last digit
            Add(digits[(int) (value % 10)]);
        }

        //pad
        for (int i = digitCount; i < minLengthPadLeft; i++) {
            Add('0');
            digitCount++;
        }

        //reverse
        int lastIndex = count - 1;
        for (int i = 0; i < digitCount / 2; i++) {
            int leftSelector = intialCount + i;
            int rightSelector = lastIndex - i;
            char c = this[leftSelector];
            this[leftSelector] = this[rightSelector];
            this[rightSelector] = c;
        }
    }

    /// <summary>
    /// Writes the whole part, a '.', and then the fraction scaled by 10 to the power
    /// digitsAfterDecimal, truncated rather than rounded and left-padded to that width. For
    /// example, 1.03125 with 2 gives "1", ".", then 0.03125*100 = 3.125, truncated to 3 and padded
    /// to "03", so the result is "1.03".
    /// </summary>
    public void Append(float value, int digitsAfterDecimal = 1) {
        if (value < 0) {
            Add('-');
            value = -value;
        }
        // The cast truncates toward zero; value is already non-negative here.
        int integer = (int) value;
        Append(integer);
        if (digitsAfterDecimal > 0) {
            // Calls the char overload, so only the '.' character is added.
            Append('.');
            long decimalNumerator = 1;
            for (int i = 0; i < digitsAfterDecimal; i++) decimalNumerator *= 10;
            long decimalNumber = (long) ((value - (int) value) * decimalNumerator);
            Append(decimalNumber, digitsAfterDecimal);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Append(char c) {
        Add(c);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override string ToString() {
        // Copies only the first count characters, so leftover characters past count after a Clear
        // are not included.
        return new string(array, 0, count);
    }
}

public static class TMProCharArrayExtension {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void SetText(this TMP_Text textMeshPro, CharArray charArray) {
        // Passes the live backing array and the used length, so TextMeshPro reads the characters
        // without a string being built.
        textMeshPro.SetCharArray(charArray.GetArray(), 0, charArray.count);
    }
}

/// <summary>
/// A list over a plain array that callers may read and write directly: the indexer does no bounds
/// check against count, and Clear only resets count.
/// </summary>
[System.Serializable]
public class FastList<T> {
    /// <summary>
    /// The array can be longer than count; slots at count and beyond hold old or default values.
    /// </summary>
    public T[] array;
    public int count;

    public FastList(int capacity) {
        // A capacity of zero or less becomes 1, so the doubling in Add always grows the array.
        array = new T[capacity > 0 ? capacity : 1];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Add(T item) {
        // Doubles the array when full, so adding stays cheap on average.
        if (count == array.Length) {
            System.Array.Resize(ref array, array.Length * 2);
        }
        array[count++] = item;
    }

    /// <summary>
    /// Writes through the indexer do not change count.
    /// </summary>
    public T this[int index] {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get { return array[index]; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set { array[index] = value; }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Clear() {
        count = 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public T[] GetArray() {
        // Returns the backing array itself. Add replaces it with a new array through Array.Resize
        // when it grows, so a reference kept from an earlier call then no longer sees new items.
        return array;
    }
}
