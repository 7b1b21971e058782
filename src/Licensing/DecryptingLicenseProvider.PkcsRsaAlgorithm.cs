/*
 * Implements RSA on a private big-integer type, using the PKCS #1 version 1.5 block layouts for
 * encryption and signatures. ImportParameters must run first, because it turns the key bytes into
 * the BigNumber fields that the raw public and private transforms read. Each padding, verification
 * and RSA override path ends in one of those two transforms. Encryption builds a type 2 block with
 * nonzero random filler and applies the public key, while signing builds a type 1 block of 0xFF
 * filler plus a digest prefix and applies the private key. Verification reverses a signature with
 * the public key and parses the block, and BigNumber keeps numbers as 32-bit words and hands most
 * arithmetic to Arithmetic.
 */
namespace Licensing
{
    using System;
    using System.ComponentModel;
    using System.Security.Cryptography;
    using System.Xml;

    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        // Nested Types
        internal partial class PkcsRsaAlgorithm : RSA
        {
            // Methods
            static PkcsRsaAlgorithm()
            {
                // Eighteen-byte prefix placed in front of 16-byte digests of the Md kinds;
                // PadForSignature overwrites its byte 13 with the kind value, and VerifyPadded
                // checks that byte and then clears it before comparing.
                ePcTritH7 = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 0, 5, 0, 4, 16 };
                // Fifteen-byte prefix placed in front of 20-byte SHA-1 digests in signature
                // blocks.
                Sha1DigestInfoHeader = new byte[] { 48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20 };
            }

            /// <summary>
            /// Modulus and Exponent are required, since the byte-array BigNumber constructor reads
            /// data.Length and throws on null; each private part is optional and stays null when
            /// absent, which gives a public-only key that RawPrivateTransform refuses.
            /// </summary>
            public override void ImportParameters(RSAParameters parameters)
            {
                this.modulus = new BigNumber(parameters.Modulus);
                this.exponent = new BigNumber(parameters.Exponent);
                this.primeP = !object.ReferenceEquals(parameters.P, null) ? new BigNumber(parameters.P) : null;
                this.primeQ = !object.ReferenceEquals(parameters.Q, null) ? new BigNumber(parameters.Q) : null;
                this.exponentDP = !object.ReferenceEquals(parameters.DP, null) ? new BigNumber(parameters.DP) : null;
                this.exponentDQ = !object.ReferenceEquals(parameters.DQ, null) ? new BigNumber(parameters.DQ) : null;
                this.coefficientQInv = !object.ReferenceEquals(parameters.InverseQ, null) ? new BigNumber(parameters.InverseQ) : null;
                this.privateD = !object.ReferenceEquals(parameters.D, null) ? new BigNumber(parameters.D) : null;
            }

            /// <summary>
            /// With includePrivateParameters true, all six private parts must have been imported,
            /// because calling egQngjdIP on a null field throws NullReferenceException.
            /// </summary>
            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                RSAParameters parameters = new RSAParameters();
                parameters.Modulus = this.modulus.egQngjdIP();
                parameters.Exponent = this.exponent.egQngjdIP();
                if (includePrivateParameters)
                {
                    parameters.P = this.primeP.egQngjdIP();
                    parameters.Q = this.primeQ.egQngjdIP();
                    parameters.DP = this.exponentDP.egQngjdIP();
                    parameters.DQ = this.exponentDQ.egQngjdIP();
                    parameters.InverseQ = this.coefficientQInv.egQngjdIP();
                    parameters.D = this.privateD.egQngjdIP();
                }
                return parameters;
            }

            public byte[] RawPublicTransform(byte[] input)
            {
                // The input must be exactly one key length, e.g. 128 bytes for a 1024-bit key, so
                // that the result can be widened back to the same size.
                if (input.Length != this.KeyByteLength)
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34106));
                }
                if (object.ReferenceEquals(this.modulus, null))
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34178));
                }
                BigNumber value = new BigNumber(input);
                // Inputs equal to or above the modulus are rejected rather than reduced.
                if (value >= this.modulus)
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34204));
                }
                value = value.eOJf30aCE(
                    this.exponent,
                    this.modulus
                );
                // PadToLength left-fills with zeros whenever the byte form is shorter than the key
                // length, which keeps the leading 00 of a padded block at index 0, where
                // DecryptPkcs1 and VerifyPadded look for it.
                byte[] src = value.egQngjdIP();
                return this.PadToLength(src, this.KeyByteLength);
            }

            public byte[] RawPrivateTransform(byte[] input)
            {
                if (input.Length != this.KeyByteLength)
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34250));
                }
                // Only D and the modulus take part in this transform, so a key imported with D but
                // without the CRT parts still works here.
                if (object.ReferenceEquals(this.privateD, null))
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34322));
                }
                BigNumber value = new BigNumber(input);
                if (value >= this.modulus)
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34364));
                }
                value = value.eOJf30aCE(
                    this.privateD,
                    this.modulus
                );
                byte[] src = value.egQngjdIP();
                return this.PadToLength(src, this.KeyByteLength);
            }

            /// <summary>
            /// P times Q must equal the modulus, and exponent.ebuE3ePxt of (P-1)(Q-1) must give 1;
            /// both P and Q have to be present.
            /// </summary>
            public bool IsValidKeyPair()
            {
                BigNumber product = this.primeP * this.primeQ;
                if (product != this.modulus)
                {
                    return false;
                }
                BigNumber pMinusOne = this.primeP - 1;
                BigNumber qMinusOne = this.primeQ - 1;
                // For P = 5 and Q = 11 this is 4 * 10 = 40, and the modulus must be 55.
                BigNumber phi = pMinusOne * qMinusOne;
                BigNumber result = this.exponent.ebuE3ePxt(phi);
                if (result != 1u)
                {
                    return false;
                }
                return true;
            }

            public byte[] EncryptPkcs1(byte[] data, bool useOaep)
            {
                // OAEP is refused outright; only the version 1.5 layout is built.
                if (useOaep)
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34410));
                }
                int cbData = data.Length;
                // The block is 00 02, filler, 00, data, so three bytes are fixed and the filler
                // takes the rest; at least eight filler bytes are required, which caps data at
                // KeyByteLength - 11, e.g. 117 bytes for a 128-byte key.
                int paddingLength = ((this.KeyByteLength - 3) - cbData);
                if (paddingLength < 8)
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34480));
                }
                byte[] block = new byte[this.KeyByteLength];
                block[0] = 0;
                block[1] = 2;
                byte[] padding = new byte[paddingLength];
                // Filler comes from the system cryptographic random generator and is then cleared
                // of zero bytes, because DecryptPkcs1 treats the first zero after index 1 as the
                // end of the filler.
                RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
                provider.GetBytes(padding);
                for (int i = 0; i < paddingLength; i++)
                {
                    // A zero filler byte is replaced by its index taken as a byte, e.g. a zero at
                    // index 5 becomes 5; indices whose low byte is 0, such as 0 and 256, would
                    // still give zero, so the next test sets each such position to 1 whatever it
                    // held.
                    if (padding[i] == 0)
                    {
                        padding[i] = (byte)i;
                    }
                    if ((byte)i == 0)
                    {
                        padding[i] = 1;
                    }
                }
                Array.Copy(padding, 0, block, 2, paddingLength);
                block[paddingLength + 2] = 0;
                Array.Copy(data, 0, block, paddingLength + 3, cbData);
                return this.RawPublicTransform(block);
            }

            public byte[] DecryptPkcs1(byte[] data, bool useOaep)
            {
                if (useOaep)
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34512));
                }
                // The private transform result is at least one key length long, so indices 0 and 1
                // can be read directly.
                byte[] block = this.RawPrivateTransform(data);
                if ((block[0] != 0) || (block[1] != 2))
                {
                    throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34582));
                }
                int length = block.Length;
                // The scan starts after the 00 02 header and returns everything after the first
                // zero byte; a zero in the final position is never reached, so an empty payload
                // ends in the exception below. Example: 00 02 A B 00 C D returns C D.
                for (int i = 2; i < (length - 1); i++)
                {
                    if (block[i] == 0)
                    {
                        i++;
                        int cbData = length - i;
                        byte[] destinationArray = new byte[cbData];
                        Array.Copy(block, i, destinationArray, 0, cbData);
                        return destinationArray;
                    }
                }
                throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34632));
            }

            public DigestKind GetHashType(string oid)
            {
                // The OID is compared, ignoring case, with the OIDs CryptoConfig maps from two
                // configured names; the first match gives Md5, the second Sha1, and anything else
                // throws.
                if (string.Compare(
                        oid,
                        CryptoConfig.MapNameToOID(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34666)),
                        true
                    ) == 0)
                {
                    return DigestKind.Md5;
                }
                if (string.Compare(
                        oid,
                        CryptoConfig.MapNameToOID(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34676)),
                        true
                    ) == 0)
                {
                    return DigestKind.Sha1;
                }
                throw new ArgumentException(ProcessMemory.ProcessMemoryAccess.LoadConfigString(34688));
            }

            public byte[] PadForSigning(byte[] hash, string oid)
            {
                // Wrapper for callers that name the digest by OID rather than by DigestKind.
                DigestKind kind = this.GetHashType(oid);
                return this.PadForSignature(hash, kind);
            }

            public byte[] PadForSignature(byte[] hash, DigestKind kind)
            {
                int cbData = hash.Length;
                int paddingLength = 0;
                switch (kind)
                {
                    case DigestKind.None:
                        // None writes the hash itself after the separator, so it gets all the
                        // remaining room: a 128-byte key and a 36-byte input give 128 - 3 - 36 =
                        // 89 filler bytes.
                        paddingLength = ((this.KeyByteLength - 3) - cbData);
                        break;
                    case DigestKind.Md2:
                    case DigestKind.Md4:
                    case DigestKind.Md5:
                        // Md kinds need a 16-byte hash; 0x22 is 34 bytes, the 18-byte prefix plus
                        // the hash.
                        if (cbData != 0x10)
                        {
                            throw new ArgumentException(
                                ProcessMemory.ProcessMemoryAccess.LoadConfigString(34744)
                            );
                        }
                        paddingLength = ((this.KeyByteLength - 3) - 0x22);
                        break;
                    case DigestKind.Sha1:
                        // SHA-1 needs 20 bytes; 0x23 is 35, the 15-byte prefix plus the hash, so a
                        // 128-byte key gets 128 - 3 - 35 = 90 filler bytes.
                        if (cbData != 20)
                        {
                            throw new ArgumentException(
                                ProcessMemory.ProcessMemoryAccess.LoadConfigString(34812)
                            );
                        }
                        paddingLength = ((this.KeyByteLength - 3) - 0x23);
                        break;
                }
                // A kind outside the listed cases leaves paddingLength at 0 and is rejected here,
                // along with blocks whose filler would be under eight bytes.
                if (paddingLength < 8)
                {
                    throw new ArgumentException(
                        ProcessMemory.ProcessMemoryAccess.LoadConfigString(34882)
                    );
                }
                byte[] block = new byte[this.KeyByteLength];
                block[0] = 0;
                // Block type 1 uses constant 0xFF filler instead of random bytes, so the verifier
                // can check it byte by byte.
                block[1] = 1;
                for (int i = 0; i < paddingLength; i++)
                {
                    block[i + 2] = 0xff;
                }
                block[paddingLength + 2] = 0;
                switch (kind)
                {
                    case DigestKind.None:
                        Array.Copy(hash, 0, block, paddingLength + 3, cbData);
                        break;

                    case DigestKind.Md2:
                    case DigestKind.Md4:
                    case DigestKind.Md5:
                        Array.Copy(ePcTritH7, 0, block, paddingLength + 3, 0x12);
                        // Byte 13 of the copied prefix is replaced by the numeric value of kind,
                        // so Md2, Md4 and Md5 share one table and differ only there.
                        block[(paddingLength + 3) + 13] = (byte)kind;
                        Array.Copy(
                            hash,
                            0,
                            block,
                            (paddingLength + 3) + 0x12,
                            cbData
                        );
                        break;

                    case DigestKind.Sha1:
                        Array.Copy(Sha1DigestInfoHeader, 0, block, paddingLength + 3, 15);
                        Array.Copy(
                            hash,
                            0,
                            block,
                            (paddingLength + 3) + 15,
                            cbData
                        );
                        break;
                }
                // Signing applies the private exponent; VerifyPadded reverses it with the public
                // one.
                return this.RawPrivateTransform(block);
            }

            public bool VerifyHashByName(byte[] hash, string oid, byte[] signature)
            {
                DigestKind kind = this.GetHashType(oid);
                return this.VerifyPadded(hash, signature, kind);
            }

            public bool VerifyPadded(byte[] hash, byte[] signature, DigestKind kind)
            {
                int length = signature.Length;
                // A signature of the wrong length gives false rather than the exception
                // RawPublicTransform would throw.
                if (length != this.KeyByteLength)
                {
                    return false;
                }
                // RawPublicTransform can still throw, for instance when the signature value is not
                // below the modulus.
                byte[] block = this.RawPublicTransform(signature);
                if ((block[0] != 0) || (block[1] != 1))
                {
                    return false;
                }
                int blockLength = block.Length;
                // Each byte after 00 01 must be 0xFF up to the first zero; any other byte ends the
                // loop and the method returns false.
                for (int i = 2; i < (blockLength - 1); i++)
                {
                    byte current = block[i];
                    if (current == 0)
                    {
                        i++;
                        int remaining = blockLength - i;
                        // The count of bytes after the separator picks the layout: 34 is the Md
                        // prefix plus a 16-byte hash, 35 with Sha1 is the SHA-1 prefix plus a
                        // 20-byte hash, and anything else is accepted only as a raw None hash of
                        // equal length.
                        if (remaining == 0x22)
                        {
                            if (block[i + 13] != (byte)kind)
                            {
                                return false;
                            }
                            // The kind byte is checked against kind and then zeroed, which changes
                            // the decrypted block in place, before the whole 18-byte prefix is
                            // compared.
                            block[i + 13] = 0;
                            if (!this.MatchBytes(block, i, ePcTritH7, 0, 0x12))
                            {
                                return false;
                            }
                            return this.MatchBytes(block, i + 0x12, hash, 0, 0x10);
                        }
                        if ((remaining == 0x23) && (kind == DigestKind.Sha1))
                        {
                            if (!this.MatchBytes(block, i, Sha1DigestInfoHeader, 0, 15))
                            {
                                return false;
                            }
                            return this.MatchBytes(
                                block,
                                i + 15,
                                hash,
                                0,
                                20
                            );
                        }
                        // Example: a 128-byte block with its separator at index 92 leaves 35 bytes
                        // and takes the SHA-1 branch only when kind is Sha1; any other kind
                        // reaches this return and fails unless it is None with a 35-byte hash.
                        return ((remaining == hash.Length) && kind == DigestKind.None) && this.MatchBytes(block, i, hash, 0, remaining);

                    }
                    if (current != 0xff)
                    {
                        break;
                    }
                }
                return false;
            }

            public byte[] SignWithHash(byte[] data, HashAlgorithm hashAlgorithm)
            {
                // The digest kind comes from the hash object's exact type, and the hash covers all
                // of data before padding and the private transform.
                DigestKind kind = this.GetDigestKind(hashAlgorithm);
                byte[] hash = hashAlgorithm.ComputeHash(data);
                return this.PadForSignature(hash, kind);
            }

            public bool VerifyWithHash(byte[] data, HashAlgorithm hashAlgorithm, byte[] signature)
            {
                // Hashing matches SignWithHash, so a signature made there verifies here with the
                // matching public key.
                DigestKind kind = this.GetDigestKind(hashAlgorithm);
                byte[] hash = hashAlgorithm.ComputeHash(data);
                return this.VerifyPadded(hash, signature, kind);
            }

            /// <summary>
            /// The RSA base class's raw operations map straight onto the unpadded transforms;
            /// inputs must already be one full key length.
            /// </summary>
            public override byte[] EncryptValue(byte[] rgb)
            {
                return this.RawPublicTransform(rgb);
            }

            public override byte[] DecryptValue(byte[] rgb)
            {
                return this.RawPrivateTransform(rgb);
            }

            protected override void Dispose(bool disposing)
            {
                // Nulls every key number; afterwards the object holds no key until
                // ImportParameters runs again.
                this.privateD = null;
                this.modulus = this.exponent = this.primeP = this.primeQ = this.exponentDP = this.exponentDQ = this.coefficientQInv = null;
            }

            /// <summary>
            /// Compares count bytes starting at each offset and returns at the first difference;
            /// callers must keep both ranges inside their arrays, or indexing throws
            /// IndexOutOfRangeException.
            /// </summary>
            private bool MatchBytes(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
            {
                for (int i = 0; i < count; i++)
                {
                    if (first[i + firstOffset] != second[i + secondOffset])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns data itself, not a copy, when it is already long enough; otherwise zeros go
            /// in front, e.g. 3 bytes for size 5 become 00 00 b0 b1 b2.
            /// </summary>
            private byte[] PadToLength(byte[] data, int size)
            {
                int length = data.Length;
                if (length >= size)
                {
                    return data;
                }
                byte[] destinationArray = new byte[size];
                int padding = size - length;
                for (int i = 0; i < padding; i++)
                {
                    destinationArray[i] = 0;
                }
                Array.Copy(
                    data,
                    0,
                    destinationArray,
                    padding,
                    length
                );
                return destinationArray;
            }

            private string ToBase64(BigNumber value)
            {
                byte[] inArray = value.egQngjdIP();
                return Convert.ToBase64String(inArray);
            }

            /// <summary>
            /// Returns false and leaves target untouched when name differs from expectedName
            /// ignoring case; on a match the element text is read as Base64, and
            /// Convert.FromBase64String throws FormatException if that text is not valid.
            /// </summary>
            private bool ReadXmlNumber(XmlReader reader, string name, string expectedName, ref BigNumber target)
            {
                if (string.Compare(name, expectedName, true) != 0)
                {
                    return false;
                }
                byte[] inArray = Convert.FromBase64String(reader.ReadString());
                BigNumber value = new BigNumber(inArray);
                target = value;
                return true;
            }

            private DigestKind GetDigestKind(HashAlgorithm hashAlgorithm)
            {
                // The exact runtime type must be one of two types resolved from type handles, with
                // the first mapping to Md5 and the second to Sha1; because Type objects are
                // compared by reference, a class derived from either one is not recognized and
                // throws.
                Type type = hashAlgorithm.GetType();
                if (object.ReferenceEquals(
                        type,
                        Type.GetTypeFromHandle(TypeHandles.TypeHandles.e53w34m968awCm9P85taUZe(16777583))
                    ))
                {
                    return DigestKind.Md5;
                }
                if (object.ReferenceEquals(
                        type,
                        Type.GetTypeFromHandle(TypeHandles.TypeHandles.e53w34m968awCm9P85taUZe(16777626))
                    ))
                {
                    return DigestKind.Sha1;
                }
                throw new ArgumentException(
                    ProcessMemory.ProcessMemoryAccess.LoadConfigString(35036)
                );
            }

            // Properties
            public override string KeyExchangeAlgorithm
            {
                get
                {
                    return ProcessMemory.ProcessMemoryAccess.LoadConfigString(34914);
                }
            }

            public override int KeySize
            {
                get
                {
                    // The size in bits follows from the imported key, e.g. 128 bytes gives 1024;
                    // the setter throws because the size cannot be set apart from the key.
                    return this.KeyByteLength * 8;
                }
                set
                {
                    throw new ArgumentException();
                }
            }

            public override string SignatureAlgorithm
            {
                get
                {
                    return ProcessMemory.ProcessMemoryAccess.LoadConfigString(34948);
                }
            }
        }

        private partial class BigNumber
        {
            // Fields
            private uint length = 1;
            /// <summary>
            /// words[0] holds the least significant 32 bits; length counts the words in use and
            /// starts at 1, and the array may be longer than length, as the (BigNumber, uint)
            /// constructor allows.
            /// </summary>
            private uint[] words;

            // Methods
            public BigNumber(Ordering sign, uint size)
            {
                // All size words start at zero and length is set to size.
                this.words = new uint[size];
                this.length = size;
            }

            public BigNumber(BigNumber other)
            {
                // Clones the word array so that the copy and the source never share storage.
                this.words = (uint[])other.words.Clone();
                this.length = other.length;
            }

            public BigNumber(BigNumber other, uint size)
            {
                // size must be at least other.length or the copy throws; words beyond other.length
                // stay zero, which leaves room for a result to grow.
                this.words = new uint[size];
                for (uint i = 0; i < other.length; i++)
                {
                    this.words[i] = other.words[i];
                }
                this.length = other.length;
            }

            public BigNumber(byte[] data)
            {
                // Bytes are big-endian: the last four bytes form words[0] and any leftover leading
                // bytes form the top word. Example: {1,2,3,4,5} gives length 2, words[0] =
                // 0x02030405 and words[1] = 0x01.
                this.length = (uint)(data.Length >> 2);
                int leftOver = data.Length & 3;
                if (leftOver != 0)
                {
                    this.length++;
                }
                this.words = new uint[this.length];
                int i = data.Length - 1;
                int wordIndex = 0;
                while (i >= 3)
                {
                    this.words[wordIndex] = (((((uint)data[i - 3]) << 24) | (((uint)data[i - 2])
                        << 16)) | (((uint)data[i - 1]) << 8)) | ((uint)data[i]);
                    i -= 4;
                    wordIndex++;
                }
                switch (leftOver)
                {
                    case 1:
                        this.words[this.length - 1] = (uint)data[0];
                        break;

                    case 2:
                        this.words[this.length - 1] = ((uint)data[0] << 8) | (uint)data[1];
                        break;

                    case 3:
                        this.words[this.length - 1] = ((((uint)data[0]) << 16) | (((uint)data[1])
                            << 8)) | ((uint)data[2]);
                        break;
                }
                // emvYEH6cW runs after the words are filled, as it also does in the ulong
                // constructor and in multiplication.
                this.emvYEH6cW();
            }

            public BigNumber(uint value)
            {
                // length keeps its default of 1.
                this.words = new uint[] { value };
            }

            public BigNumber(ulong value)
            {
                // The low 32 bits go to words[0] and the high bits to words[1], e.g. 0x100000002
                // gives {2, 1}.
                this.words = new uint[]
                {
                    (uint)value, (uint)(value >> 0x20)
                };
                this.length = 2;
                this.emvYEH6cW();
            }

            public static implicit operator BigNumber(uint value)
            {
                return new BigNumber(value);
            }

            public static implicit operator BigNumber(int value)
            {
                // Negative int values cannot be converted and throw ArgumentOutOfRangeException.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        ProcessMemory.ProcessMemoryAccess.LoadConfigString(35082)
                    );
                }
                return new BigNumber((uint)value);
            }

            public static implicit operator BigNumber(ulong value)
            {
                return new BigNumber(value);
            }

            public static BigNumber operator +(BigNumber left, BigNumber right)
            {
                // Adding zero returns a copy of the other operand rather than the same object.
                if (left == 0u)
                {
                    return new BigNumber(right);
                }
                if (right == 0u)
                {
                    return new BigNumber(left);
                }
                return Arithmetic.eL7G1FylT(left, right);
            }

            public static BigNumber operator -(BigNumber left, BigNumber right)
            {
                // Subtraction never goes below zero: a left operand smaller than right, or a zero
                // left with a nonzero right, throws ArithmeticException, and equal operands give 0
                // through the int conversion.
                if (right == 0u)
                {
                    return new BigNumber(left);
                }
                if (left == 0u)
                {
                    throw new ArithmeticException();
                }
                // eFGeoFEyk compares the two numbers, and the Ordering it returns picks the
                // branch.
                switch (Arithmetic.eFGeoFEyk(
                                                        left,
                                                        right
                                                    ))
                {
                    case Ordering.Equal:
                        return 0;

                    case Ordering.Greater:
                        return Arithmetic.e8lRwkRck(
                            left,
                            right
                        );

                    case Ordering.Less:
                        throw new ArithmeticException();
                }
                throw new Exception();
            }

            public static int operator %(BigNumber dividend, int divisor)
            {
                // A negative divisor uses its absolute value and negates the remainder, e.g. a
                // value leaving 3 when divided by 7 gives -3 for divisor -7.
                if (divisor > 0)
                {
                    return (int)Arithmetic.ebuE3ePxt(dividend, (uint)divisor);
                }
                return -(int)Arithmetic.ebuE3ePxt(dividend, (uint)(-divisor));
            }

            public static uint operator %(BigNumber dividend, uint divisor)
            {
                return Arithmetic.ebuE3ePxt(
                    dividend,
                    divisor
                );
            }

            public static BigNumber operator %(BigNumber dividend, BigNumber divisor)
            {
                // e3j1C8Nny returns a pair; operator / takes element 0 as the quotient and this
                // operator takes element 1 as the remainder, so each operator runs the full
                // division.
                return Arithmetic.e3j1C8Nny(
                    dividend,
                    divisor
                )[1];
            }

            public static BigNumber operator /(BigNumber dividend, int divisor)
            {
                // Only positive int divisors are allowed; zero and negatives throw
                // ArithmeticException.
                if (divisor > 0)
                {
                    return Arithmetic.eOJf30aCE(
                        dividend,
                        (uint)divisor
                    );
                }
                throw new ArithmeticException();
            }

            public static BigNumber operator /(BigNumber dividend, BigNumber divisor)
            {
                return Arithmetic.e3j1C8Nny(
                    dividend,
                    divisor
                )[0];
            }

            public static BigNumber operator *(BigNumber left, BigNumber right)
            {
                if ((left == 0u) || (right == 0u))
                {
                    return 0;
                }
                // Each operand's array must hold at least length words before enKNPQgeR reads
                // them.
                if (left.words.Length < left.length)
                {
                    throw new IndexOutOfRangeException(
                        ProcessMemory.ProcessMemoryAccess.LoadConfigString(35096)
                    );
                }
                if (right.words.Length < right.length)
                {
                    throw new IndexOutOfRangeException(
                        ProcessMemory.ProcessMemoryAccess.LoadConfigString(35132)
                    );
                }
                // The product of an m-word number and an n-word number fits in m + n words, e.g. 3
                // and 2 words need at most 5; emvYEH6cW then runs on the result.
                BigNumber product = new BigNumber(
                    Ordering.Greater,
                    left.length + right.length
                );
                Arithmetic.enKNPQgeR(
                    left.words,
                    0,
                    left.length,
                    right.words,
                    0,
                    right.length,
                    product.words,
                    0
                );
                product.emvYEH6cW();
                return product;
            }

            public static BigNumber operator *(BigNumber left, int factor)
            {
                // Negative factors throw, 0 and 1 are answered directly, and all other factors go
                // to epgWdKtta.
                if (factor < 0)
                {
                    throw new ArithmeticException();
                }
                if (factor == 0)
                {
                    return 0;
                }
                if (factor == 1)
                {
                    return new BigNumber(left);
                }
                return Arithmetic.epgWdKtta(left, (uint)factor);
            }

            public static BigNumber operator <<(BigNumber value, int shift)
            {
                return Arithmetic.e76wMmFZg(value, shift);
            }

            public static BigNumber operator >>(BigNumber value, int shift)
            {
                return Arithmetic.ef5IXcRV2(value, shift);
            }

            public int BitLength()
            {
                this.emvYEH6cW();
                uint value = this.words[this.length - 1u];
                uint mask = GenericReadAccess;
                uint bits = 0x20;
                // The mask starts at GenericReadAccess and moves right one bit per step until it
                // meets a set bit of the top word or the count reaches 0; each lower word then
                // adds 32. Example: length 3 with 5 bits counted in the top word gives 5 + 64 =
                // 69.
                while (((bits > 0) && ((value & mask) == 0)))
                {
                    bits--;
                    mask = mask >> 1;
                }
                bits += ((this.length - 1u) << 0x5);
                return (int)bits;
            }
        }
    }
}
