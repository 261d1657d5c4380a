// Stand-in for the MiscUtil library, which no package registry here serves: only the members
// that BspTools calls, reading and writing through the stream in the converter's byte order.
using System.IO;

namespace MiscUtil.Conversion
{
	public class EndianBitConverter
	{
		public static EndianBitConverter Little { get; } = new EndianBitConverter();

		internal int ToInt32(byte[] value)
		{
			return value[0] | value[1] << 8 | value[2] << 16 | value[3] << 24;
		}

		internal byte[] GetBytes(int value)
		{
			return new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
		}
	}
}

namespace MiscUtil.IO
{
	using MiscUtil.Conversion;

	public class EndianBinaryReader
	{
		private readonly EndianBitConverter bitConverter;

		/// <summary>
		/// Unlike MiscUtil, which throws for a null converter or stream or an unreadable stream,
		/// this stub keeps both arguments unchecked.
		/// </summary>
		public EndianBinaryReader(EndianBitConverter bitConverter, Stream stream)
		{
			this.bitConverter = bitConverter;
			BaseStream = stream;
		}

		public Stream BaseStream { get; }

		public byte ReadByte()
		{
			int value = BaseStream.ReadByte();
			if (value < 0)
			{
				throw new EndOfStreamException();
			}
			return (byte)value;
		}

		public int ReadInt32()
		{
			byte[] bytes = ReadBytes(4);
			if (bytes.Length < 4)
			{
				throw new EndOfStreamException();
			}
			return bitConverter.ToInt32(bytes);
		}

		public byte[] ReadBytes(int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			int n;
			while (read < count && (n = BaseStream.Read(buffer, read, count - read)) > 0)
			{
				read += n;
			}
			System.Array.Resize(ref buffer, read);
			return buffer;
		}

		public long Seek(int offset, SeekOrigin origin)
		{
			return BaseStream.Seek(offset, origin);
		}

		public void Close()
		{
			BaseStream.Close();
		}
	}

	public class EndianBinaryWriter
	{
		private readonly EndianBitConverter bitConverter;

		private readonly Stream stream;

		/// <summary>
		/// As with the reader, this stub skips MiscUtil's null and writable-stream checks.
		/// </summary>
		public EndianBinaryWriter(EndianBitConverter bitConverter, Stream stream)
		{
			this.bitConverter = bitConverter;
			this.stream = stream;
		}

		public void Write(byte[] value)
		{
			stream.Write(value, 0, value.Length);
		}

		public void Write(int value)
		{
			Write(bitConverter.GetBytes(value));
		}

		public long Seek(int offset, SeekOrigin origin)
		{
			return stream.Seek(offset, origin);
		}

		public void Close()
		{
			stream.Close();
		}
	}
}
