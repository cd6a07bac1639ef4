using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// An int kept scrambled in memory: its eight nibbles are stored masked and in a shuffled order, and
/// every change re-scrambles them. Serialize gives a base64 string (order, nibbles, mask and a check
/// nibble, packed two nibbles a byte) that TryDeserialize reads back; Json goes through
/// ScrambledIntConverter.
/// </summary>
[JsonConverter(typeof(ScrambledIntConverter))]
public class ScrambledInt
{
    private const int NIBBLES = 8;
    private static readonly Random random = new Random();

    private List<byte> order = new List<byte>();
    private byte[] nibbles = new byte[NIBBLES];
    private byte mask;

    public ScrambledInt(int _value)
    {
        this.Assign(_value);
    }

    public void Assign(int _value)
    {
        byte[] bytes = new byte[4];
        _value.GetBytes(ref bytes);
        byte[] plain = bytes.Unpack();

        this.order = new List<byte>();
        this.order.LinearFill(NIBBLES);
        lock (random)
        {
            this.order.Shuffle(random);
            this.mask = (byte)random.Next(16);
        }
        for (int i = 0; i < NIBBLES; i++)
        {
            this.nibbles[i] = (byte)((plain[this.order[i]] ^ this.mask) & 15);
        }
    }

    /// <summary>
    /// The plain value; it lives only in the caller's variable.
    /// </summary>
    public int GetUnsafeValue()
    {
        byte[] plain = new byte[NIBBLES];
        for (int i = 0; i < NIBBLES; i++)
        {
            plain[this.order[i]] = (byte)((this.nibbles[i] ^ this.mask) & 15);
        }
        byte[] bytes = plain.Pack();
        return bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | (bytes[3] << 24);
    }

    public void Add(int _value)
    {
        this.Assign(this.GetUnsafeValue() + _value);
    }

    public void Subtract(int _value)
    {
        this.Assign(this.GetUnsafeValue() - _value);
    }

    public void DivideBy(int _value)
    {
        this.Assign(this.GetUnsafeValue() / _value);
    }

    public string Serialize()
    {
        byte[] payload = new byte[NIBBLES * 2 + 2];
        for (int i = 0; i < NIBBLES; i++)
        {
            payload[i] = this.order[i];
            payload[NIBBLES + i] = this.nibbles[i];
        }
        payload[NIBBLES * 2] = this.mask;
        payload[NIBBLES * 2 + 1] = Checksum(payload);
        return Convert.ToBase64String(payload.Pack());
    }

    /// <summary>
    /// Reads a string made by Serialize; false (value unchanged) when it is not one.
    /// </summary>
    public bool TryDeserialize(string _data)
    {
        if (string.IsNullOrEmpty(_data))
        {
            return false;
        }

        byte[] packed;
        try
        {
            packed = Convert.FromBase64String(_data);
        }
        catch (FormatException)
        {
            return false;
        }

        if (packed.Length != NIBBLES + 1)
        {
            return false;
        }

        byte[] payload = packed.Unpack();
        if (Checksum(payload) != payload[NIBBLES * 2 + 1])
        {
            return false;
        }

        List<byte> newOrder = new List<byte>();
        bool[] seen = new bool[NIBBLES];
        for (int i = 0; i < NIBBLES; i++)
        {
            byte index = payload[i];
            if (index >= NIBBLES || seen[index])
            {
                return false;
            }
            seen[index] = true;
            newOrder.Add(index);
        }

        this.order = newOrder;
        for (int i = 0; i < NIBBLES; i++)
        {
            this.nibbles[i] = payload[NIBBLES + i];
        }
        this.mask = payload[NIBBLES * 2];
        return true;
    }

    private static byte Checksum(byte[] _payload)
    {
        int sum = 0;
        for (int i = 0; i < NIBBLES * 2 + 1; i++)
        {
            sum = (sum * 3 + _payload[i] + 1) & 15;
        }
        return (byte)sum;
    }

    public static bool operator >=(ScrambledInt _a, int _b)
    {
        return _a.GetUnsafeValue() >= _b;
    }

    public static bool operator <=(ScrambledInt _a, int _b)
    {
        return _a.GetUnsafeValue() <= _b;
    }

    public override string ToString()
    {
        return this.GetUnsafeValue().ToString();
    }
}
