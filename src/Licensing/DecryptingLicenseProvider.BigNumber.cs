/*
 * BigNumber's exact unsigned arithmetic: bytes, comparison, modular power, gcd and the word helpers.
 */
using System;
using System.ComponentModel;

namespace Licensing
{
    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        private partial class BigNumber
        {
            /// <summary>
            /// Returns the value as big-endian bytes. It trims first so that high zero words add no
            /// leading zero bytes, then takes byte i from word i/4 at shift 8*(i%4) and writes it
            /// counting back from the end of the array. Example: a single word 0x0102 has BitLength
            /// 9, which gives 2 bytes, {0x01, 0x02}.
            /// </summary>
            public byte[] egQngjdIP()
            {
                this.emvYEH6cW();
                int bytes = (this.BitLength() + 7) / 8;
                // A value whose BitLength is 0 still yields one byte rather than an empty array.
                if (bytes == 0) bytes = 1;
                byte[] result = new byte[bytes];
                for (int i = 0; i < bytes; i++) result[bytes - 1 - i] = (byte)(this.words[i >> 2] >> ((i & 3) * 8));
                return result;
            }

            /// <summary>
            /// Modular power by right-to-left square-and-multiply: exp's bits are scanned from the
            /// lowest, each set bit multiplies result by the current power, and power is squared on
            /// every step. Example 3^5 mod 7, bits 101: bit 0 gives result 3 and power 2; bit 1
            /// gives power 4; bit 2 gives result 12 % 7 = 5.
            /// </summary>
            public BigNumber eOJf30aCE(BigNumber exp, BigNumber mod)
            {
                BigNumber result = 1u, power = this % mod;
                int bits = exp.BitLength();
                for (int i = 0; i < bits; i++)
                {
                    if (((exp.words[i >> 5] >> (i & 31)) & 1) != 0) result = result * power % mod;
                    power = power * power % mod;
                }
                // With a zero exponent the loop never runs and 1 % mod is returned, so a modulus
                // of 1 gives 0 rather than 1.
                return result % mod;
            }

            /// <summary>
            /// Euclid's greatest common divisor. Example (12, 8): remainder 4, then (8, 4),
            /// remainder 0, result 4. A zero argument returns this itself, not a new object.
            /// </summary>
            public BigNumber ebuE3ePxt(BigNumber other)
            {
                BigNumber a = this, b = other;
                while (b != 0u)
                {
                    BigNumber r = a % b;
                    a = b;
                    b = r;
                }
                return a;
            }

            /// <summary>
            /// Drops high zero words but keeps length at least 1, so zero is one word holding 0;
            /// comparison and hashing rely on this form.
            /// </summary>
            public void emvYEH6cW()
            {
                while (this.length > 1 && this.words[this.length - 1] == 0) this.length--;
            }

            /// <summary>
            /// Same reference, including both null, is equal; exactly one null is unequal;
            /// otherwise values are compared.
            /// </summary>
            public static bool operator ==(BigNumber left, BigNumber right)
            {
                if (object.ReferenceEquals(left, right)) return true;
                if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null)) return false;
                return Arithmetic.eFGeoFEyk(left, right) == Ordering.Equal;
            }

            public static bool operator !=(BigNumber left, BigNumber right) { return !(left == right); }
            public static bool operator >=(BigNumber left, BigNumber right) { return Arithmetic.eFGeoFEyk(left, right) != Ordering.Less; }
            public static bool operator <=(BigNumber left, BigNumber right) { return Arithmetic.eFGeoFEyk(left, right) != Ordering.Greater; }
            public override bool Equals(object obj) { return this == (obj as BigNumber); }
            /// <summary>
            /// Trimming first makes equal values hash alike even if one carried extra zero words.
            /// </summary>
            public override int GetHashCode() { this.emvYEH6cW(); return (int)(this.words[0] ^ this.length); }

            internal static class Arithmetic
            {
                /// <summary>
                /// Addition sized one word past the longer operand for the final carry; a ulong
                /// holds two words plus carry without loss. Example: 0xFFFFFFFF + 1 gives word 0 =
                /// 0 and word 1 = 1.
                /// </summary>
                public static BigNumber eL7G1FylT(BigNumber left, BigNumber right)
                {
                    uint size = Math.Max(left.length, right.length) + 1;
                    BigNumber sum = new BigNumber(Ordering.Greater, size);
                    ulong carry = 0;
                    for (uint i = 0; i < size; i++)
                    {
                        carry += (ulong)(i < left.length ? left.words[i] : 0u) + (i < right.length ? right.words[i] : 0u);
                        sum.words[i] = (uint)carry;
                        carry >>= 32;
                    }
                    sum.emvYEH6cW();
                    return sum;
                }

                /// <summary>
                /// After trimming, a longer value is always larger; equal lengths are compared from
                /// the highest word down.
                /// </summary>
                public static Ordering eFGeoFEyk(BigNumber left, BigNumber right)
                {
                    left.emvYEH6cW();
                    right.emvYEH6cW();
                    if (left.length != right.length) return left.length > right.length ? Ordering.Greater : Ordering.Less;
                    for (int i = (int)left.length - 1; i >= 0; i--)
                    {
                        if (left.words[i] != right.words[i]) return left.words[i] > right.words[i] ? Ordering.Greater : Ordering.Less;
                    }
                    return Ordering.Equal;
                }

                /// <summary>
                /// Subtraction sized to left, so the result is correct only when left &gt;= right.
                /// A negative step adds 2^32 and borrows one: 0x1_00000000 - 1 gives word 0 =
                /// 0xFFFFFFFF and word 1 = 0.
                /// </summary>
                public static BigNumber e8lRwkRck(BigNumber left, BigNumber right)
                {
                    BigNumber difference = new BigNumber(Ordering.Greater, left.length);
                    long borrow = 0;
                    for (uint i = 0; i < left.length; i++)
                    {
                        long value = (long)left.words[i] - (i < right.length ? right.words[i] : 0u) - borrow;
                        borrow = value < 0 ? 1 : 0;
                        difference.words[i] = (uint)(value + (borrow << 32));
                    }
                    difference.emvYEH6cW();
                    return difference;
                }

                /// <summary>
                /// Remainder by a single word, Horner style from the top; since the running
                /// remainder stays below divisor, the shifted value fits in a ulong.
                /// </summary>
                public static uint ebuE3ePxt(BigNumber value, uint divisor)
                {
                    ulong remainder = 0;
                    for (int i = (int)value.length - 1; i >= 0; i--) remainder = ((remainder << 32) | value.words[i]) % divisor;
                    return (uint)remainder;
                }

                /// <summary>
                /// Binary long division returning {quotient, remainder}. A zero divisor throws
                /// before any work. Example 13 / 5, bits 1101: remainders 1, 3, 6 → 1 with quotient
                /// bit 1 set, then 3; the result is quotient 2 and remainder 3.
                /// </summary>
                public static BigNumber[] e3j1C8Nny(BigNumber dividend, BigNumber divisor)
                {
                    if (divisor == 0u) throw new DivideByZeroException();
                    BigNumber quotient = new BigNumber(Ordering.Greater, dividend.length);
                    BigNumber remainder = 0u;
                    for (int i = dividend.BitLength() - 1; i >= 0; i--)
                    {
                        remainder = e76wMmFZg(remainder, 1);
                        // After the shift the low bit is zero, so OR brings in the next dividend
                        // bit.
                        remainder.words[0] |= (dividend.words[i >> 5] >> (i & 31)) & 1;
                        if (remainder >= divisor)
                        {
                            remainder = e8lRwkRck(remainder, divisor);
                            quotient.words[i >> 5] |= 1u << (i & 31);
                        }
                    }
                    quotient.emvYEH6cW();
                    return new BigNumber[] { quotient, remainder };
                }

                /// <summary>
                /// Quotient by a single word. Each word of the quotient fits in a uint because the
                /// carried remainder is below divisor.
                /// </summary>
                public static BigNumber eOJf30aCE(BigNumber value, uint divisor)
                {
                    BigNumber quotient = new BigNumber(Ordering.Greater, value.length);
                    ulong remainder = 0;
                    for (int i = (int)value.length - 1; i >= 0; i--)
                    {
                        remainder = (remainder << 32) | value.words[i];
                        quotient.words[i] = (uint)(remainder / divisor);
                        remainder %= divisor;
                    }
                    quotient.emvYEH6cW();
                    return quotient;
                }

                /// <summary>
                /// Schoolbook multiply-accumulate. It adds a*b into r, which needs aLen + bLen
                /// words from rOff and must start zeroed to give a plain product. (2^32-1)^2 plus
                /// two words is at most 2^64-1, so carry never overflows. The top word of each row
                /// is assigned because no earlier row reached it.
                /// </summary>
                public static void enKNPQgeR(uint[] a, uint aOff, uint aLen, uint[] b, uint bOff, uint bLen, uint[] r, uint rOff)
                {
                    for (uint i = 0; i < aLen; i++)
                    {
                        ulong carry = 0;
                        for (uint j = 0; j < bLen; j++)
                        {
                            carry += (ulong)a[aOff + i] * b[bOff + j] + r[rOff + i + j];
                            r[rOff + i + j] = (uint)carry;
                            carry >>= 32;
                        }
                        r[rOff + i + bLen] = (uint)carry;
                    }
                }

                /// <summary>
                /// The extra word holds what overflows the top word.
                /// </summary>
                public static BigNumber epgWdKtta(BigNumber value, uint factor)
                {
                    BigNumber product = new BigNumber(Ordering.Greater, value.length + 1);
                    enKNPQgeR(value.words, 0, value.length, new uint[] { factor }, 0, 1, product.words, 0);
                    product.emvYEH6cW();
                    return product;
                }

                /// <summary>
                /// Left shift. Each source word splits into a low part at i + wordShift and a high
                /// part one word above, and the two parts are ORed. Example: a shift of 33 gives
                /// wordShift 1 and bitShift 1.
                /// </summary>
                public static BigNumber e76wMmFZg(BigNumber value, int shift)
                {
                    int wordShift = shift >> 5, bitShift = shift & 31;
                    BigNumber result = new BigNumber(Ordering.Greater, value.length + (uint)wordShift + 1);
                    for (int i = 0; i < value.length; i++)
                    {
                        ulong part = (ulong)value.words[i] << bitShift;
                        result.words[i + wordShift] |= (uint)part;
                        result.words[i + wordShift + 1] |= (uint)(part >> 32);
                    }
                    result.emvYEH6cW();
                    return result;
                }

                /// <summary>
                /// Right shift; a shift covering every word gives zero. Each result word takes two
                /// adjacent source words as 64 bits and shifts them down. Example: a shift of 36 on
                /// two words gives one word, words[1] &gt;&gt; 4.
                /// </summary>
                public static BigNumber ef5IXcRV2(BigNumber value, int shift)
                {
                    int wordShift = shift >> 5, bitShift = shift & 31;
                    if (wordShift >= value.length) return 0u;
                    BigNumber result = new BigNumber(Ordering.Greater, value.length - (uint)wordShift);
                    for (int i = wordShift; i < value.length; i++)
                    {
                        ulong part = ((ulong)(i + 1 < value.length ? value.words[i + 1] : 0u) << 32) | value.words[i];
                        result.words[i - wordShift] = (uint)(part >> bitShift);
                    }
                    result.emvYEH6cW();
                    return result;
                }
            }
        }
    }
}
