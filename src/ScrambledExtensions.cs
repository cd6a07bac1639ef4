/*
 * Byte and list helpers: filling a byte list with 0, 1, 2…, shuffling a list in place, copying an
 * array into a list, writing an int as four little-endian bytes, and packing the low four bits of
 * each byte two to a byte and unpacking them again.
 */
using System;
using System.Collections.Generic;

public static class ScrambledExtensions
{
    #region Int Methods
    public static void LinearFill(this List<byte> list, int count)
    {
        // Setting Capacity below the list's current Count throws, so the list must hold no more
        // than count items; values wrap past 255, so count 300 gives 0–255 then 0–43.
        list.Capacity = count;
        for (int j = 0; j < count; j++)
        {
            list.Add((byte)j);
        }
    }

    /// <summary>
    /// Fisher–Yates: walks n down from the last index, swapping each slot with a random one at or
    /// below it.
    /// </summary>
    public static void Shuffle<T>(this List<T> list, Random random = null)
    {
        if (random == null) random = new Random();
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = random.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static List<byte> ToList(this byte[] arr)
    {
        int length = arr.Length;
        List<byte> result = new List<byte>();
        result.Capacity = length;

        for (int i = 0; i < length; i++)
        {
            result.Add(arr[i]);
        }

        return result;
    }

    /// <summary>
    /// bytes must hold at least four elements; index 0 gets the lowest byte.
    /// </summary>
    public static void GetBytes(this int value, ref byte[] bytes)
    {
        bytes[0] = (byte)(value & 255);
        bytes[1] = (byte)(value >> 8 & 255);
        bytes[2] = (byte)(value >> 16 & 255);
        bytes[3] = (byte)(value >> 24 & 255);
    }

    /// <summary>
    /// Only the low nibble of each byte survives, and the even-index byte goes to the high half:
    /// {0x1A, 0x2B, 0x3C} gives packedLength 2 and {0xAB, 0xC0}.
    /// </summary>
    public static byte[] Pack(this byte[] bytes)
    {
        if (bytes == null)
            return null;

        int length = bytes.Length;
        int packedLength = (length + 1) / 2;
        byte[] result = new byte[packedLength];

        for (int i = 0; i < packedLength; i++)
        {
            int highIndex = 2 * i;
            int lowIndex = 2 * i + 1;
            byte highNibble = 0;
            byte lowNibble = 0;
            if (highIndex < length)
            {
                highNibble = (byte)((bytes[highIndex] & 15) << 4);
            }
            if (lowIndex < length)
            {
                lowNibble = (byte)(bytes[lowIndex] & 15);
            }
            result[i] = (byte)(highNibble + lowNibble);
        }

        return result;
    }

    /// <summary>
    /// Always yields twice the packed length, so an odd-length original comes back with a trailing
    /// 0: {0xAB, 0xC0} unpacks to {0x0A, 0x0B, 0x0C, 0x00}.
    /// </summary>
    public static byte[] Unpack(this byte[] packed)
    {
        int length = packed.Length;
        int unpackedLength = length * 2;
        byte[] result = new byte[unpackedLength];

        for (int i = 0; i < length; i++)
        {
            int highIndex = 2 * i;
            int lowIndex = 2 * i + 1;
            byte highNibble = (byte)((packed[i] & 240) >> 4);
            byte lowNibble = (byte)(packed[i] & 15);
            result[highIndex] = highNibble;
            result[lowIndex] = lowNibble;
        }

        return result;
    }
    #endregion
}
