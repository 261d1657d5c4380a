/*
 * Rewrites the header of a little-endian BSP file into a copy beside the input file. Main first
 * parses the header into a bspHeader and its 64 bspHeaderLump entries, then rewinds and copies the
 * whole file byte for byte. It then overwrites the lump table and the version field in the copy.
 * bspHeader.Enumerate can format a parsed header as text, and gamelump and dgamelump_t are plain
 * data holders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.CodeDom.Compiler;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace BspTools
{
	internal class Program
	{
		private static void Main(string[] args)
		{
			// Every integer is read and written little-endian, so the copy keeps the byte order of
			// the input.
			EndianBitConverter endianBitConverter = EndianBitConverter.Little;
			EndianBinaryReader endianBinaryReader = new EndianBinaryReader(endianBitConverter, new FileStream(args[0], FileMode.Open, FileAccess.Read));
			bspHeader bspHeader = new bspHeader();
			bspHeader.ident = "";
			for (int i = 0; i < 4; i++)
			{
				bspHeader.ident += Convert.ToChar(endianBinaryReader.ReadByte());
			}
			bspHeader.version = endianBinaryReader.ReadInt32();
			bspHeader.lumps = new List<bspHeaderLump>();
			// Each lump entry takes 16 bytes: version, offset, length and four single-byte
			// characters.
			for (int j = 0; j < 64; j++)
			{
				bspHeaderLump bspHeaderLump = new bspHeaderLump();
				bspHeaderLump.version = endianBinaryReader.ReadInt32();
				bspHeaderLump.fileofs = endianBinaryReader.ReadInt32();
				bspHeaderLump.filelen = endianBinaryReader.ReadInt32();
				bspHeaderLump.index = j;
				bspHeaderLump.fourCC = "";
				for (int k = 0; k < 4; k++)
				{
					bspHeaderLump.fourCC += Convert.ToChar(endianBinaryReader.ReadByte());
				}
				bspHeader.lumps.Add(bspHeaderLump);
			}
			bspHeader.mapVersion = endianBinaryReader.ReadInt32();
			// Parsing leaves the reader 1036 bytes in (4 + 4 + 64×16 + 4), so it must rewind or
			// the copy would miss the header.
			endianBinaryReader.Seek(0, SeekOrigin.Begin);
			// Drops the last four characters of the input path, such as ".bsp" in "map.bsp", and
			// appends a fixed suffix. A path shorter than four characters makes Substring throw.
			string outputPath = args[0].Substring(0, args[0].Length - 4) + Module.DecodeString("", 1704206963);
			EndianBinaryWriter endianBinaryWriter = new EndianBinaryWriter(endianBitConverter, new FileStream(outputPath, FileMode.Create));
			endianBinaryWriter.Write(endianBinaryReader.ReadBytes((int)endianBinaryReader.BaseStream.Length));
			// Offset 8 is the first lump entry, just past the ident and version. Each rewritten
			// entry is still 16 bytes, so no later data shifts.
			endianBinaryWriter.Seek(8, SeekOrigin.Begin);
			for (int j = 0; j < 64; j++)
			{
				endianBinaryWriter.Write(bspHeader.lumps[j].fileofs);
				endianBinaryWriter.Write(bspHeader.lumps[j].filelen);
				endianBinaryWriter.Write(bspHeader.lumps[j].version);
				// The fourCC bytes are replaced by a zero int, and version moves from the first
				// slot to the third.
				endianBinaryWriter.Write(0);
			}
			// The version at offset 4 is overwritten last, after the lump table, and the rest of
			// the header is left as copied.
			endianBinaryWriter.Seek(4, SeekOrigin.Begin);
			endianBinaryWriter.Write(20);
			endianBinaryWriter.Close();
			endianBinaryReader.Close();
		}
	}

	internal class bspHeader
	{
		public string ident;

		public int version;

		public List<bspHeaderLump> lumps;

		public int mapVersion;

		/// <summary>
		/// Builds a labelled, line-per-field dump of the header, with each lump as a block after a
		/// blank line.
		/// </summary>
		public string Enumerate()
		{
			string text = "";
			text = text + Module.DecodeString("", 1510804987) + ident + Environment.NewLine;
			text = text + Module.DecodeString("", 1193612436) + version + Environment.NewLine;
			foreach (bspHeaderLump bspHeaderLump in lumps)
			{
				text = text + Environment.NewLine + Module.DecodeString("", 884975329) + bspHeaderLump.index + Environment.NewLine;
				text = text + Module.DecodeString("", 2143338006) + bspHeaderLump.fileofs + Environment.NewLine;
				text = text + Module.DecodeString("", 1368415571) + bspHeaderLump.filelen + Environment.NewLine;
				text = text + Module.DecodeString("", 1768354515) + bspHeaderLump.version + Environment.NewLine;
				// Prints the four character codes as decimals with no separator; for example,
				// codes 76, 90, 77 and 65 give "76907765".
				text = text + Module.DecodeString("", 617572327)
					+ Convert.ToInt32(bspHeaderLump.fourCC[0]).ToString()
					+ Convert.ToInt32(bspHeaderLump.fourCC[1])
					+ Convert.ToInt32(bspHeaderLump.fourCC[2])
					+ Convert.ToInt32(bspHeaderLump.fourCC[3])
					+ Environment.NewLine;
			}
			text = text + Environment.NewLine + Module.DecodeString("", 1874365063) + mapVersion + Environment.NewLine;
			return text;
		}
	}

	internal class bspHeaderLump
	{
		public int fileofs;

		public int filelen;

		public int version;

		public string fourCC;

		public int index;
	}

	internal class gamelump
	{
		public int count;

		public List<dgamelump_t> lumpList = new List<dgamelump_t>();
	}

	internal class dgamelump_t
	{
		public int Id;

		public ushort flags;

		public ushort version;

		public int fileofs;

		public int filelen;
	}
}
