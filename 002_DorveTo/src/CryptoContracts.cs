/*
 * Declares contracts for cipher-like transforms, salted hashing driven by a caller-supplied
 * RandomNumberGenerator, session channels, byte sinks and cloneable byte readers. It also declares
 * a token source and a timestamped buffer record. Only signatures appear here, so ordering and
 * buffer-size rules belong to the implementations.
 */
using System;
using System.Security.Cryptography;

internal interface ICryptoTransformer
{
    string GetAlgorithmName();
    void Initialize(bool forEncryption, ICipherParameters parameters);
    int GetBlockSize();
    /// <summary>
    /// GetOutputSize and GetUpdateOutputSize both turn an input length into a byte count, so a
    /// caller can size an output array before using the Into and Block methods.
    /// </summary>
    int GetOutputSize(int inputLength);
    int GetUpdateOutputSize(int inputLength);
    byte[] TransformBytes(byte[] input);
    byte[] TransformSegment(byte[] input, int offset, int length);
    int TransformInto(byte[] input, byte[] output, int outputOffset);
    int TransformBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
    byte[] GetInitVector();
    byte[] ComputeFinalBytes(byte[] input);
    byte[] ComputeFinalSegment(byte[] input, int offset, int length);
    int ReadChunkLength(byte[] output, int outputOffset);
    int ComputeInto(byte[] input, byte[] output, int outputOffset);
    int ComputeBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
    void Reset();
}

internal interface IHashProvider
{
    int GetHashSize();
    int GetSaltSize();
    /// <summary>
    /// The RandomNumberGenerator is passed in by the caller rather than held by the provider;
    /// output is written from outputOffset, and the call returns an int.
    /// </summary>
    int ComputeHash(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random);
}

internal interface ISessionChannel
{
    string GetSessionName();
    void Configure(bool forEncryption, ICipherParameters parameters);
    int GetChannelCount();
    bool IsOpen();
    int Exchange(byte[] input, int inputOffset, byte[] output, int outputOffset);
    void Close();
}

internal interface IBufferSink
{
    void Flush();
    string GetName();
    int WriteBytes(byte[] buffer, int offset);
    int WriteAll(byte[] buffer);
}

internal interface IBitReader : IDisposable
{
    int GetPosition();
    void ReadByteAt(int index, out byte value);
    void PeekByteAt(int index, ref byte value);
    void SeekToStart();
    IBitReader Clone();
}

internal abstract class TokenSource
{
    public abstract byte NextToken();
}

/// <summary>
/// ReadBuffer is a mutable record; no code in it ties Offset and Length to the size of Data.
/// </summary>
internal sealed class ReadBuffer
{
    public byte[] Data;
    public int Offset;
    public int Length;
    public DateTime Timestamp;
}
