/*
 * Wraps one stream in a UTF-8 BinaryReader and/or BinaryWriter, so values must be read back in the
 * same order and types they were written. Both wrappers are opened with leaveOpen, so the stream's
 * owner still disposes it.
 */
using System;
using System.IO;
using System.Text;

namespace Autumn
{
    /// <summary>
    /// 按字段顺序读写的二进制文件；字符串以 UTF-8 带长度前缀保存
    /// </summary>
    public class EFile
    {
        BinaryReader reader;
        BinaryWriter writer;
        public EFile(Stream s)
        {
            // Only the sides the stream supports are created; the other field stays null.
            if (s.CanRead)
                reader = new BinaryReader(s, Encoding.UTF8, true);
            if (s.CanWrite)
                writer = new BinaryWriter(s, Encoding.UTF8, true);
        }
        public void WriteByte(byte v) { writer.Write(v); }
        public byte ReadByte() { return reader.ReadByte(); }
        public void WriteDouble(double v) { writer.Write(v); }
        public double ReadDouble() { return reader.ReadDouble(); }
        public void WriteInt32(int v) { writer.Write(v); }
        public int ReadInt32() { return reader.ReadInt32(); }
        public void WriteBool(bool v) { writer.Write(v); }
        public bool ReadBool() { return reader.ReadBoolean(); }
        /// <summary>
        /// Null is written as an empty string, so ReadString gives "" back for it, not null.
        /// </summary>
        public void WriteString(string v) { writer.Write(v ?? ""); }
        public string ReadString() { return reader.ReadString(); }
    }
}
