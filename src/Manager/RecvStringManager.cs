/*
 * Tracks one fixed-length receive: set Length, call Reset to allocate a zeroed buffer of that
 * size, then advance Offset as bytes arrive until IsCompleted, and decode the bytes as ASCII with
 * GetString.
 */
using System;
using System.Text;
using System.Text.Json;
using static MotorSimulator.Defines.Def.String;

namespace MotorSimulator.Manager;

internal class RecvStringManager
{
    public string HeaderString = string.Empty;
    public WaitMode WaitMode;
    public int Length;
    public byte[] Buffer;
    public int Offset;
    public int KeyIndex;

    public int RemainSize => Length - Offset;
    public bool IsCompleted
    {
        get
        {
            if (Length == Offset) return true;
            return false;
        }
    }

    public void Reset()
    {
        Offset = 0;

        Buffer = null;
        Buffer = new byte[Length];
    }

    public string GetString()
    {
        return Encoding.ASCII.GetString(Buffer);
    }
}
