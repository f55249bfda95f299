/*
 * Wraps a hardware dongle reached through the Superpro class. It finds a key by developer id,
 * reads its activation, version and expiry cells, and runs challenge-response checks against a
 * fixed table. One process-wide instance is built lazily by GetSentinel and torn down by
 * ReleaseSentinel. Find must succeed before Query, because Find loads the query length that gates
 * the rest. CheckResponse must follow a Query, because it compares the dongle's reply with the
 * expected response at the index that Query chose. RetrieveSerialNumber works on its own and does
 * not depend on that sequence.
 */
using System;
using System.Security.Cryptography;

namespace Dranoro.Supervisor.Core.Licensing.Sentinel.SuperPro
{
	internal sealed class Sentinel : IDisposable
	{
		/// <summary>
		/// The three Version fields start as an empty Version and are replaced with major/minor
		/// pairs only when Find reads the dongle cells.
		/// </summary>
		private Version _analysorVn = new Version();
		private Version _visorVn = new Version();
		private Version _maximisorVn = new Version();
		/// <summary>
		/// Stays at DateTime.MinValue until Find converts the dongle's expiry cell.
		/// </summary>
		private DateTime _dongleExpiry = DateTime.MinValue;
		/// <summary>
		/// Pairs a query sent to the dongle with the response it must return, so a reply can be
		/// checked without computing it.
		/// </summary>
		private class QueryAndResponse
		{
			internal byte[] Query;
			internal byte[] Response;

			internal QueryAndResponse(byte[] query, byte[] response)
			{
				Query = query;
				Response = response;
			}
		}
		/// <summary>
		/// Holds 100 pairs, each with a four-byte query and a four-byte response. CheckResponse
		/// compares the first _wQueryLength bytes of a response, so the halved length read from the
		/// dongle must not exceed four.
		/// </summary>
		private QueryAndResponse[] _queryAndResponse = new QueryAndResponse[]
      {
         new QueryAndResponse (new byte[] {0xBD, 0x59, 0x63, 0xD5}           , new byte[] {0xEF, 0x41, 0x47, 0x62}),
		 new QueryAndResponse (new byte[] {0x30, 0xE0, 0xEA, 0x1F}           , new byte[] {0x38, 0x12, 0xEC, 0x30}),
		 new QueryAndResponse (new byte[] {0xC3, 0x8B, 0x6F, 0x06}           , new byte[] {0x83, 0x1F, 0x71, 0x91}),
		 new QueryAndResponse (new byte[] {0x95, 0xC0, 0xDC, 0x49}           , new byte[] {0xD4, 0x6E, 0xFE, 0x78}),
		 new QueryAndResponse (new byte[] {0x69, 0x12, 0xCC, 0xE0}           , new byte[] {0x07, 0x4C, 0x22, 0x7B}),
		 new QueryAndResponse (new byte[] {0x52, 0x28, 0x5C, 0x8F}           , new byte[] {0xA9, 0x01, 0xF7, 0x2C}),
		 new QueryAndResponse (new byte[] {0x23, 0x43, 0x57, 0x07}           , new byte[] {0xF1, 0xCF, 0x51, 0x13}),
		 new QueryAndResponse (new byte[] {0x09, 0x1D, 0x39, 0xD6}           , new byte[] {0x40, 0x8E, 0x6B, 0x47}),
		 new QueryAndResponse (new byte[] {0xA9, 0x94, 0x94, 0x08}           , new byte[] {0x26, 0x1D, 0x6E, 0x98}),
		 new QueryAndResponse (new byte[] {0x55, 0x78, 0x2F, 0xED}           , new byte[] {0x15, 0x6E, 0x78, 0x60}),
		 new QueryAndResponse (new byte[] {0x39, 0xF2, 0x05, 0xAC}           , new byte[] {0x05, 0x42, 0xA3, 0xE1}),
		 new QueryAndResponse (new byte[] {0x82, 0xBB, 0x92, 0xD2}           , new byte[] {0x86, 0xD7, 0x5D, 0xC2}),
		 new QueryAndResponse (new byte[] {0xE9, 0x16, 0x5C, 0x2E}           , new byte[] {0x0E, 0xC0, 0x6F, 0x16}),
		 new QueryAndResponse (new byte[] {0x59, 0xC9, 0x02, 0x4B}           , new byte[] {0xE4, 0xA9, 0xD3, 0xF0}),
		 new QueryAndResponse (new byte[] {0x4F, 0xA2, 0xB2, 0x51}           , new byte[] {0x65, 0x7F, 0xB4, 0x10}),
		 new QueryAndResponse (new byte[] {0xFB, 0x5A, 0xEA, 0xCE}           , new byte[] {0x17, 0xAC, 0x5B, 0x38}),
		 new QueryAndResponse (new byte[] {0xAE, 0xBF, 0xD0, 0x28}           , new byte[] {0x7A, 0x2F, 0xFE, 0x3C}),
		 new QueryAndResponse (new byte[] {0xBC, 0x4F, 0x81, 0x3F}           , new byte[] {0xE2, 0x2E, 0x57, 0x7A}),
		 new QueryAndResponse (new byte[] {0x57, 0x1D, 0xBB, 0xB0}           , new byte[] {0x53, 0x4F, 0xFD, 0xA9}),
		 new QueryAndResponse (new byte[] {0xDC, 0xD2, 0xA9, 0x7A}           , new byte[] {0x6D, 0x57, 0xE3, 0x7D}),
		 new QueryAndResponse (new byte[] {0x62, 0xAF, 0xB4, 0x8B}           , new byte[] {0xEE, 0x36, 0x6C, 0x25}),
		 new QueryAndResponse (new byte[] {0x60, 0xF0, 0xDB, 0xF2}           , new byte[] {0x54, 0xC4, 0xDA, 0x19}),
		 new QueryAndResponse (new byte[] {0x87, 0x7C, 0xC7, 0xDE}           , new byte[] {0x81, 0x73, 0xB4, 0xFC}),
		 new QueryAndResponse (new byte[] {0x74, 0x3C, 0xE3, 0x90}           , new byte[] {0x87, 0x4B, 0x40, 0xE9}),
		 new QueryAndResponse (new byte[] {0x26, 0x59, 0x29, 0x85}           , new byte[] {0x26, 0x17, 0x08, 0x6B}),
		 new QueryAndResponse (new byte[] {0xC3, 0x76, 0x5C, 0xE6}           , new byte[] {0xCA, 0xC7, 0xDB, 0x11}),
		 new QueryAndResponse (new byte[] {0x8E, 0xF6, 0xD0, 0x3E}           , new byte[] {0x56, 0xC8, 0xFE, 0x19}),
		 new QueryAndResponse (new byte[] {0x55, 0xB4, 0xA2, 0x3C}           , new byte[] {0xF2, 0x4D, 0xFD, 0x50}),
		 new QueryAndResponse (new byte[] {0x66, 0xDA, 0xF0, 0xAC}           , new byte[] {0x6F, 0xE5, 0x36, 0x7D}),
		 new QueryAndResponse (new byte[] {0xC6, 0xC7, 0x2F, 0x44}           , new byte[] {0x07, 0xDE, 0x9C, 0x4B}),
		 new QueryAndResponse (new byte[] {0xA4, 0xA6, 0x7E, 0xE3}           , new byte[] {0x50, 0x8A, 0x6F, 0xD0}),
		 new QueryAndResponse (new byte[] {0xCE, 0x52, 0xFB, 0x38}           , new byte[] {0x86, 0xB0, 0x2C, 0xEA}),
		 new QueryAndResponse (new byte[] {0x2B, 0x84, 0x64, 0xA5}           , new byte[] {0xC7, 0xEC, 0x2B, 0x22}),
		 new QueryAndResponse (new byte[] {0x2A, 0x4D, 0xAE, 0x38}           , new byte[] {0x10, 0x4F, 0x73, 0xD1}),
		 new QueryAndResponse (new byte[] {0xAC, 0x21, 0x86, 0x43}           , new byte[] {0x8A, 0x4E, 0x3B, 0x4B}),
		 new QueryAndResponse (new byte[] {0xAF, 0xCA, 0xB9, 0xE3}           , new byte[] {0x84, 0x57, 0xE1, 0x5C}),
		 new QueryAndResponse (new byte[] {0x6B, 0x07, 0x2C, 0xCC}           , new byte[] {0x29, 0x99, 0x69, 0xD1}),
		 new QueryAndResponse (new byte[] {0x2E, 0x9D, 0x81, 0x96}           , new byte[] {0x58, 0x6D, 0x1B, 0xB9}),
		 new QueryAndResponse (new byte[] {0xC2, 0xD0, 0x35, 0xE7}           , new byte[] {0x07, 0xE3, 0xD2, 0x34}),
		 new QueryAndResponse (new byte[] {0x29, 0x69, 0x13, 0xDF}           , new byte[] {0x06, 0x1E, 0x79, 0xC4}),
		 new QueryAndResponse (new byte[] {0x2F, 0xB0, 0xA0, 0xC6}           , new byte[] {0xC2, 0x42, 0xE3, 0xF8}),
		 new QueryAndResponse (new byte[] {0x91, 0x23, 0x02, 0x8A}           , new byte[] {0x86, 0x00, 0x77, 0xA6}),
		 new QueryAndResponse (new byte[] {0xCA, 0x4B, 0x3D, 0x47}           , new byte[] {0xBA, 0xD6, 0xCA, 0x7A}),
		 new QueryAndResponse (new byte[] {0x0A, 0xE1, 0xD0, 0x8C}           , new byte[] {0xC7, 0xE9, 0x76, 0x11}),
		 new QueryAndResponse (new byte[] {0xE2, 0xA0, 0x84, 0x2A}           , new byte[] {0x60, 0xC5, 0xFF, 0x25}),
		 new QueryAndResponse (new byte[] {0x35, 0xC4, 0x5B, 0x3E}           , new byte[] {0xAA, 0x4E, 0xF3, 0xD4}),
		 new QueryAndResponse (new byte[] {0xFA, 0xAA, 0x4A, 0x76}           , new byte[] {0x03, 0x84, 0x1F, 0x68}),
		 new QueryAndResponse (new byte[] {0xA1, 0x4B, 0x0C, 0xA1}           , new byte[] {0xA0, 0x91, 0x7D, 0xC0}),
		 new QueryAndResponse (new byte[] {0xA7, 0x4A, 0xF8, 0x24}           , new byte[] {0x25, 0x5C, 0x7F, 0x48}),
		 new QueryAndResponse (new byte[] {0x98, 0x4A, 0xDB, 0x32}           , new byte[] {0xAA, 0xDF, 0xF9, 0xEA}),
		 new QueryAndResponse (new byte[] {0x02, 0x25, 0x52, 0xD5}           , new byte[] {0xA6, 0x45, 0xDE, 0x8A}),
		 new QueryAndResponse (new byte[] {0x82, 0xC3, 0xC9, 0x4D}           , new byte[] {0x8E, 0xDB, 0x8B, 0x91}),
		 new QueryAndResponse (new byte[] {0xE7, 0xCB, 0xC0, 0x4B}           , new byte[] {0x05, 0x8C, 0x36, 0x34}),
		 new QueryAndResponse (new byte[] {0x9B, 0x9B, 0xAE, 0x8F}           , new byte[] {0x11, 0x83, 0xB6, 0x95}),
		 new QueryAndResponse (new byte[] {0x19, 0xD4, 0x00, 0x7A}           , new byte[] {0x43, 0x87, 0x54, 0x60}),
		 new QueryAndResponse (new byte[] {0xFB, 0x61, 0x23, 0x49}           , new byte[] {0x15, 0xB6, 0x03, 0x3F}),
		 new QueryAndResponse (new byte[] {0x40, 0x3E, 0x93, 0x60}           , new byte[] {0xC8, 0x67, 0x9E, 0x75}),
		 new QueryAndResponse (new byte[] {0xDF, 0x2A, 0x90, 0x71}           , new byte[] {0x82, 0x45, 0xF7, 0x65}),
		 new QueryAndResponse (new byte[] {0xD6, 0x46, 0xCF, 0x7D}           , new byte[] {0x42, 0x9E, 0x3D, 0x46}),
		 new QueryAndResponse (new byte[] {0xE2, 0x1C, 0xDC, 0x64}           , new byte[] {0x34, 0x42, 0x3D, 0x2D}),
		 new QueryAndResponse (new byte[] {0x04, 0xE7, 0x08, 0x5A}           , new byte[] {0x3D, 0x03, 0x63, 0x43}),
		 new QueryAndResponse (new byte[] {0x44, 0xAF, 0x10, 0x65}           , new byte[] {0x06, 0x97, 0xF7, 0x01}),
		 new QueryAndResponse (new byte[] {0xDE, 0xC0, 0xD7, 0xDC}           , new byte[] {0x20, 0x41, 0x34, 0xB8}),
		 new QueryAndResponse (new byte[] {0xC3, 0x94, 0x9B, 0x10}           , new byte[] {0x8A, 0x43, 0xDF, 0x48}),
		 new QueryAndResponse (new byte[] {0x44, 0x69, 0xCF, 0x81}           , new byte[] {0x84, 0x4E, 0xCA, 0x41}),
		 new QueryAndResponse (new byte[] {0x47, 0x00, 0xE2, 0xC2}           , new byte[] {0xAE, 0x2E, 0xDA, 0xED}),
		 new QueryAndResponse (new byte[] {0xF4, 0x70, 0x85, 0x81}           , new byte[] {0x03, 0x4A, 0x82, 0x43}),
		 new QueryAndResponse (new byte[] {0x3D, 0x33, 0xF3, 0x0C}           , new byte[] {0x16, 0x6A, 0x2D, 0xFC}),
		 new QueryAndResponse (new byte[] {0x7C, 0x82, 0x60, 0xB7}           , new byte[] {0x95, 0x44, 0xBB, 0x59}),
		 new QueryAndResponse (new byte[] {0x4B, 0xD6, 0xEA, 0x0C}           , new byte[] {0x05, 0xC5, 0xBF, 0xE5}),
		 new QueryAndResponse (new byte[] {0x17, 0x9A, 0xEC, 0x6A}           , new byte[] {0x86, 0x4C, 0x8D, 0x13}),
		 new QueryAndResponse (new byte[] {0x3D, 0x75, 0x94, 0xD1}           , new byte[] {0x46, 0xC6, 0x7E, 0x19}),
		 new QueryAndResponse (new byte[] {0xBC, 0x04, 0x28, 0xDE}           , new byte[] {0x80, 0x2C, 0xB5, 0x24}),
		 new QueryAndResponse (new byte[] {0x4E, 0x28, 0xBD, 0x6A}           , new byte[] {0x8E, 0x2F, 0xCC, 0x50}),
		 new QueryAndResponse (new byte[] {0x2D, 0x4A, 0x9A, 0x10}           , new byte[] {0xD7, 0xD7, 0xFB, 0x6C}),
		 new QueryAndResponse (new byte[] {0xB6, 0x14, 0xEC, 0xCD}           , new byte[] {0xC2, 0x9A, 0x8E, 0xD8}),
		 new QueryAndResponse (new byte[] {0x80, 0xAD, 0x9C, 0xD8}           , new byte[] {0xB8, 0xCC, 0x1F, 0xFC}),
		 new QueryAndResponse (new byte[] {0xB1, 0xAD, 0x3D, 0x5E}           , new byte[] {0x86, 0x4F, 0xDE, 0xE1}),
		 new QueryAndResponse (new byte[] {0x34, 0xC4, 0xA3, 0x6F}           , new byte[] {0xC2, 0x47, 0x72, 0xCC}),
		 new QueryAndResponse (new byte[] {0x97, 0x8C, 0xAB, 0x79}           , new byte[] {0x84, 0x8C, 0xE9, 0xCC}),
		 new QueryAndResponse (new byte[] {0xC0, 0x2F, 0x64, 0xFE}           , new byte[] {0x65, 0x84, 0xF6, 0x5D}),
		 new QueryAndResponse (new byte[] {0xB4, 0xFD, 0x10, 0xBC}           , new byte[] {0x2C, 0xCE, 0x13, 0x90}),
		 new QueryAndResponse (new byte[] {0x4B, 0x74, 0x51, 0x14}           , new byte[] {0x6D, 0x2E, 0x5E, 0xE8}),
		 new QueryAndResponse (new byte[] {0x10, 0x2B, 0x05, 0x75}           , new byte[] {0xA6, 0xBD, 0xF7, 0x39}),
		 new QueryAndResponse (new byte[] {0x85, 0xD8, 0xD8, 0xF8}           , new byte[] {0xCB, 0xD6, 0x97, 0x29}),
		 new QueryAndResponse (new byte[] {0x19, 0x83, 0x90, 0xB0}           , new byte[] {0x07, 0x5D, 0x58, 0xE0}),
		 new QueryAndResponse (new byte[] {0x52, 0xEE, 0x5A, 0x73}           , new byte[] {0x16, 0x6D, 0xB4, 0x6E}),
		 new QueryAndResponse (new byte[] {0xF0, 0xA3, 0xC2, 0x21}           , new byte[] {0xC6, 0xC2, 0x7E, 0x4A}),
		 new QueryAndResponse (new byte[] {0xDD, 0x4B, 0xAB, 0x0F}           , new byte[] {0x02, 0x99, 0x5D, 0x91}),
		 new QueryAndResponse (new byte[] {0x5D, 0x12, 0x72, 0x91}           , new byte[] {0x13, 0x97, 0xEC, 0xAC}),
		 new QueryAndResponse (new byte[] {0x11, 0x60, 0x29, 0x76}           , new byte[] {0xA6, 0x54, 0x0E, 0xB5}),
		 new QueryAndResponse (new byte[] {0xD7, 0x5D, 0x7D, 0x3C}           , new byte[] {0xD4, 0x87, 0xF4, 0x55}),
		 new QueryAndResponse (new byte[] {0x91, 0x3C, 0x8F, 0x72}           , new byte[] {0x14, 0x04, 0x7B, 0x72}),
		 new QueryAndResponse (new byte[] {0x01, 0xB4, 0xCC, 0x44}           , new byte[] {0x15, 0x9E, 0xAC, 0x4A}),
		 new QueryAndResponse (new byte[] {0x41, 0xBF, 0x35, 0xA4}           , new byte[] {0x02, 0x0B, 0xBA, 0xE0}),
		 new QueryAndResponse (new byte[] {0x70, 0xC5, 0xB7, 0x51}           , new byte[] {0x87, 0x87, 0x3D, 0x7E}),
		 new QueryAndResponse (new byte[] {0xD1, 0xBD, 0x57, 0x99}           , new byte[] {0x57, 0xE7, 0x7A, 0x2B}),
		 new QueryAndResponse (new byte[] {0x04, 0x05, 0x9F, 0xA2}           , new byte[] {0xF6, 0x29, 0x6A, 0x73}),
		 new QueryAndResponse (new byte[] {0x57, 0x6F, 0xE3, 0x4A}           , new byte[] {0xA3, 0x46, 0xB0, 0x10}),
		 new QueryAndResponse (new byte[] {0xE9, 0x64, 0x11, 0x4D}           , new byte[] {0x9D, 0x8B, 0x7E, 0xE5})
      };

		/// <summary>
		/// The developer id given to the constructor, used both to find the unit and to request its
		/// key info.
		/// </summary>
		private ushort _wDeveloperId;
		/// <summary>
		/// Cell addresses on the dongle; the constructor sets them and nothing changes them
		/// afterwards.
		/// </summary>
		private ushort _wCellAddress;
		private ushort _wQueryLengthAddress;
		private ushort _wModuleActivationAddress;
		private ushort _wVVersionNumMajorAddr;
		private ushort _wVVersionNumMinorAddr;
		private ushort _wAVersionNumMajorAddr;
		private ushort _wAVersionNumMinorAddr;
		private ushort _wMVersionNumMajorAddr;
		private ushort _wMVersionNumMinorAddr;
		private ushort _wDongleExpiryAddr;
		/// <summary>
		/// Query length in bytes, after halving the raw cell value. Zero means the cells have not
		/// been loaded yet, and in that state Query returns false and CheckResponse returns 0.
		/// </summary>
		private ushort _wQueryLength;
		/// <summary>
		/// The raw cells read by Find; each stays zero until a successful read.
		/// </summary>
		private ushort _wModuleActivationCode;
		private ushort _wAVersionNumMajor;
		private ushort _wAVersionNumMinor;
		private ushort _wVVersionNumMajor;
		private ushort _wVVersionNumMinor;
		private ushort _wMVersionNumMajor;
		private ushort _wMVersionNumMinor;
		private ushort _wDongleExpiryCell;
		private Superpro _superPro = new Superpro();
		/// <summary>
		/// Index into _queryAndResponse chosen by the last Query, or -1 before any Query.
		/// CheckResponse must not run with -1 while _wQueryLength is nonzero, because indexing the
		/// table at -1 throws.
		/// </summary>
		private int _nQueryIndex;
		private uint _serialNumber;
		private RandomNumberGenerator _randomGenerator;
		/// <summary>
		/// Reply buffer that each query call fills and CheckResponse reads; the same 41-byte array
		/// is reused on every call.
		/// </summary>
		private byte[] _vResponse;

		/// <summary>
		/// Shared instance, set by GetSentinel and cleared by ReleaseSentinel, with no locking
		/// around either.
		/// </summary>
		static private Sentinel s_sentinel = null;

		/// <summary>
		/// With bCreate false, returns the current instance, which may be null. With bCreate true,
		/// builds the instance on first use with a fixed developer id. If the constructor throws,
		/// the field stays null and a later call tries again.
		/// </summary>
		public static Sentinel GetSentinel(bool bCreate)
		{
			if (bCreate && s_sentinel == null)
			{
				s_sentinel = new Sentinel(38868);
			}
			return s_sentinel;
		}

		/// <summary>
		/// Disposes and clears the shared instance, so the next GetSentinel(true) builds and
		/// initialises a fresh one.
		/// </summary>
		public static void ReleaseSentinel()
		{
			if (s_sentinel != null)
			{
				s_sentinel.Dispose();
				s_sentinel = null;
			}
		}

		#region "Constructor"

		/// <summary>
		/// Stores the developer id and fixed cell addresses, zeroes the cached cell values, then
		/// formats the API packet and initialises the driver. A nonzero status from either call is
		/// a failure.
		/// </summary>
		public Sentinel(ushort nDeveloperId)
		{
			_wDeveloperId = nDeveloperId;
			_wCellAddress = 0x10;
			_wQueryLengthAddress = 0x3C;
			_wModuleActivationAddress = 0x2A;
			_wVVersionNumMajorAddr = 0x08;
			_wVVersionNumMinorAddr = 0x09;
			_wAVersionNumMajorAddr = 0x0A;
			_wAVersionNumMinorAddr = 0x0B;
			_wMVersionNumMajorAddr = 0x0C;
			_wMVersionNumMinorAddr = 0x0D;
			_wDongleExpiryAddr = 0x18;

			// Reply buffer for RNBOsproQuery; CheckResponse reads at most _wQueryLength bytes of
			// it.
			_vResponse = new byte[41];

			// Cryptographic generator used by Query to pick a table entry.
			_randomGenerator = RandomNumberGenerator.Create();
			_nQueryIndex = -1;
			_wQueryLength = _wModuleActivationCode = 0;
			_wVVersionNumMajor = 0;
			_wVVersionNumMinor = 0;
			_wAVersionNumMajor = 0;
			_wAVersionNumMinor = 0;
			_wMVersionNumMajor = 0;
			_wMVersionNumMinor = 0;
			_wDongleExpiryCell = 0;


			try
			{
				// Short-circuit evaluation means RNBOsproInitialize runs only after the packet is
				// formatted successfully.
				if ((_superPro.RNBOsproFormatPacket(Superpro.SPRO_APIPACKET_SIZE) != 0)
					|| (_superPro.RNBOsproInitialize() != 0))
				{
					throw new Exception("Unable to initialise Sentinel Pro driver.");
				}

				// The return status of this call is not inspected, so only format or initialise
				// failures stop construction.
				_superPro.RNBOsproSetContactServer ("no-net");
			}
			catch (Exception ex)
			{
				// The exception thrown just above is also caught here and wrapped. A failed
				// initialise therefore surfaces as "Error initialising Sentinel Pro driver: Unable
				// to initialise Sentinel Pro driver."
				throw new Exception(String.Format("Error initialising Sentinel Pro driver: {0}", ex.Message));
			}
		}

		~Sentinel()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);
		}
		
		/// <summary>
		/// Drops the reference to the Superpro wrapper regardless of the disposing flag. Afterwards
		/// RetrieveSerialNumber returns false, but Find and Query do not check for null, so they
		/// must not be called after disposal.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Release managed resources
			if (_superPro != null)
			{
				_superPro = null;
			}
		}

		/// <summary>
		/// Suppressing finalisation stops the finaliser from repeating this work.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region "Properties"

		/// <summary>
		/// The raw activation cell as Find read it, widened to int; 0 before a successful Find.
		/// </summary>
		public int ModuleActivationCode
		{
			get { return (int) _wModuleActivationCode; }
		}

		public Version VisorVN
		{
			get { return _visorVn; }
			// Assigns only when the new value compares unequal, so an equal Version keeps the
			// existing instance.
			set
			{
				if (!_visorVn.Equals(value))
				{
					_visorVn = value;
				}
			}
		}

		public Version AnalysorVN
		{
			get { return _analysorVn; }
			set
			{
				if (!_analysorVn.Equals(value))
				{
					_analysorVn = value;
				}
			}
		}

		public Version MaximisorVN
		{
			get { return _maximisorVn; }
			set
			{
				if (!_maximisorVn.Equals(value))
				{
					_maximisorVn = value;
				}
			}
		}

		/// <summary>
		/// Find sets this from DongleDateTimeAdapter.FromDongleCell; the setter stores any value
		/// unchecked.
		/// </summary>
		public DateTime DongleExpiry
		{
			get { return _dongleExpiry; }
			set { _dongleExpiry = value; }
		}
		/// <summary>
		/// Stays 0 until RetrieveSerialNumber succeeds.
		/// </summary>
		public uint SerialNumber
		{
			get { return _serialNumber; }
		}

		#endregion

		#region "Other Methods"

		/// <summary>
		/// Tries to locate the unit up to five times, stopping at the first status of 0. Returns
		/// false without touching the cached cells if all five attempts fail.
		/// </summary>
		public bool Find()
		{
			bool bRetVal = false;
			for (int attempt = 0; attempt < 5 && !bRetVal; ++attempt)
			{
				bRetVal = (_superPro.RNBOsproFindFirstUnit (_wDeveloperId) == 0);
			}
			if (!bRetVal)
			{
				return bRetVal;
			}

      	// Cells are read only while the query length is zero. If the length cell itself reads as
      	// zero, every later Find rereads all the cells. Read statuses are not checked.
      	if (_wQueryLength == 0)
		{
			_superPro.RNBOsproRead(_wQueryLengthAddress, ref (_wQueryLength));
			if (_wQueryLength != 0)
			{
				// Halves the stored length; for example, a cell value of 8 gives a query length of
				// 4 bytes.
				_wQueryLength = (ushort) ((int) _wQueryLength >> 1);
			}

			_superPro.RNBOsproRead(_wModuleActivationAddress, ref (_wModuleActivationCode));
			_superPro.RNBOsproRead(_wVVersionNumMajorAddr, ref(_wVVersionNumMajor));
			_superPro.RNBOsproRead(_wVVersionNumMinorAddr, ref(_wVVersionNumMinor));
			_superPro.RNBOsproRead(_wAVersionNumMajorAddr, ref(_wAVersionNumMajor));
			_superPro.RNBOsproRead(_wAVersionNumMinorAddr, ref(_wAVersionNumMinor));
			_superPro.RNBOsproRead(_wMVersionNumMajorAddr, ref(_wMVersionNumMajor));
			_superPro.RNBOsproRead(_wMVersionNumMinorAddr, ref(_wMVersionNumMinor));
			_superPro.RNBOsproRead(_wDongleExpiryAddr, ref(_wDongleExpiryCell));
			
			// Builds each Version from its major and minor cells; for example, cells 3 and 2 give
			// version 3.2.
			AnalysorVN = new Version(_wAVersionNumMajor, _wAVersionNumMinor);
			VisorVN = new Version(_wVVersionNumMajor, _wVVersionNumMinor);
			MaximisorVN = new Version(_wMVersionNumMajor, _wMVersionNumMinor);
			DongleExpiry = DongleDateTimeAdapter.FromDongleCell(_wDongleExpiryCell);
		}	  
	
		return bRetVal;
     }

     /// <summary>
     /// Sends one challenge to the dongle. It returns false immediately if Find has not loaded a
     /// nonzero query length. Otherwise it makes up to five attempts, each with a newly chosen
     /// table entry. On success, _nQueryIndex and _vResponse hold the data CheckResponse needs.
     /// </summary>
     public bool Query()
     {
		bool bRetVal = false;
		// Passed by reference to every attempt, so whatever the driver writes here carries into
		// the next attempt.
		uint dwDataIndex = 0;
		if (_wQueryLength != 0)
		{
	 		// Randomise the encryption algorithm used for each call
			for (int attempt = 0; attempt < 5 && !bRetVal; ++attempt)
			{
				byte[] randomBytes = new byte[4];
				_randomGenerator.GetBytes(randomBytes);
				// Clearing the sign bit keeps the modulo non-negative. For example, bytes FF FF FF
				// FF give -1, masking gives 2147483647, and modulo 100 gives index 47.
				int r = BitConverter.ToInt32(randomBytes, 0) & 0x7FFFFFFF;
				_nQueryIndex = r % _queryAndResponse.Length;
				// A status of 0 ends the loop. On a failed attempt, _nQueryIndex still holds that
				// attempt's choice.
				bRetVal = (_superPro.RNBOsproQuery (_wCellAddress, _queryAndResponse [_nQueryIndex].Query, _vResponse, ref dwDataIndex, _wQueryLength) == 0);
			}
		}

		return bRetVal;
    }

	/// <summary>
	/// Compares the first _wQueryLength reply bytes with the expected response for the last query.
	/// If all match, it returns their sum, for example 0x10+0x20+0x30+0x40 = 160; any mismatch
	/// returns 0. With a zero query length, the loop is skipped and the result is also 0.
	/// </summary>
	public int CheckResponse()
	{
		int nResponse = 0;

		bool bCorrect = true;
		if (_wQueryLength != 0)
		{
			byte[] vKnownResponse = _queryAndResponse [_nQueryIndex].Response;

			// Every byte is compared, with no early exit on the first mismatch, and the sum
			// accumulates alongside.
			for (int i = 0; i < _wQueryLength; ++i)
			{
				bCorrect &= (_vResponse [i] == vKnownResponse [i]);
				nResponse += _vResponse [i];
			}

		}

		if (!bCorrect)
		{
			return 0 ;
		}
		return nResponse ;
	}

	/// <summary>
	/// Reads the key's extended info and stores its serial number. It returns false after disposal
	/// or when the driver call reports a nonzero status, and in that case _serialNumber is left
	/// unchanged.
	/// </summary>
	public bool RetrieveSerialNumber ()
	{
		if (_superPro == null)
		{
			return false;
		}

		Superpro.NSPRO_MONITOR_INFO_EX keyInfoEx = new Superpro.NSPRO_MONITOR_INFO_EX ();
		// The buffer is sized from the structure's own size field, and the same size is passed to
		// the driver as the buffer length.
		byte[] infoBinary = new byte[keyInfoEx.size];

		if (_superPro.RNBOsproGetKeyInfoEx (_wDeveloperId,
		                                    1, // key class
		                                    0, // key index
		                                    infoBinary,
		                                    (ushort)keyInfoEx.size) != 0)
		{
			return false;
		}
		// Parses the raw buffer into keyInfoEx before the serial number is read from its monitor
		// info.
		keyInfoEx.GetKeyInfo (infoBinary);
		_serialNumber = keyInfoEx.sproKeyMonitorInfo.serialNum;
		return true;
	}

	#endregion
}
// Sentinel
}
